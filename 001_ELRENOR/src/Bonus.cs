/*
 * Defines upgrade bonuses as ScriptableObject assets. Each concrete subclass implements
 * ApplyToUpgradable and does one of two things: it writes its bonusValue into a static or
 * singleton setting, or it scales durations on Station parameters, hero services, cooker buttons
 * or cleaning stations found in the scene. The base class also holds display data and the From and
 * To strings that its progress properties parse. It also provides a helper that clones a station's
 * shared parameters asset before a bonus edits it. Several subclasses ignore the upgradable
 * argument and act globally. Those that need a specific type cast it and return silently when it
 * does not match.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

[Serializable]
public abstract class Bonus : ScriptableObject
{
    public Sprite bonusIconSmall, bonusIconBig;
    public string Name;
    [SerializeField]
    string nameLocalKey;
    /// <summary>
    /// From and To are numeric strings that may carry a percent sign. The three properties below
    /// strip the sign and parse the rest, so a string without a number makes float.Parse throw.
    /// </summary>
    public string From, To;
 
    /// <summary>
    /// Looks up the serialized nameLocalKey, not the Name field.
    /// </summary>
    public string LocalizedName
    {
        get
        {
            return Localization.Localize(nameLocalKey);
        }   
    }
    
    /// <summary>
    /// Ratio of From to To. For example, From "20%" and To "50%" give 0.4.
    /// </summary>
    public float CurrentVal
    {
        get
        {
            var prev = float.Parse(From.Replace("%", string.Empty));
            var max = float.Parse(To.Replace("%", string.Empty));
            return (prev / max);
        }
    }

    /// <summary>
    /// Inverse of CurrentVal, so the same "20%" and "50%" give 2.5. This is float division, so a
    /// From of "0" gives infinity rather than an exception, or NaN when To is also zero.
    /// </summary>
    public float IncreaseVal
    {
        get
        {
            var prevBonus = float.Parse(From.Replace("%", string.Empty));
            var max = float.Parse(To.Replace("%", string.Empty));
            return max / prevBonus;
        }
    }

    public float MaxVal
    {
        get
        {
            return float.Parse(To.Replace("%", string.Empty));
        }
    }

    /// <summary>
    /// Receives the object being upgraded, and each subclass decides whether to use it. Applying a
    /// multiplying bonus twice multiplies the current value again, so the effects compound.
    /// </summary>
    public abstract void ApplyToUpgradable(IUpgradable upgradable);

    /// <summary>
    /// Replaces the station's parameters with a runtime copy, so the edits made by the bonuses
    /// below land on the copy and not on the shared asset. Instantiate appends "(Clone)" to the
    /// name, so the original name is restored afterwards. A station with no parameters throws
    /// instead.
    /// </summary>
    protected void InstantiateStationParameters(Station station)
    {
        if (!station.parameters)
        {
            throw new Exception("Station '" + station + "' has no StationParameters to instantiate!");
        }
        var name = station.parameters.name;
        station.parameters = UnityEngine.Object.Instantiate(station.parameters);
        station.parameters.name = name;
    }
}

[Serializable]
public abstract class BonusWithValue<T> : Bonus
{
    /// <summary>
    /// Read by the subclasses as a multiplier, a divisor or a count; some subclasses do not read it
    /// at all.
    /// </summary>
    public T bonusValue;
}

public class BonusCustomerSpeed : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        Customer.speedBonus = bonusValue;
    }
}

public class BonusGlobalBeforeMoodDropTime : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Scales the wait before customer mood starts dropping on every Station in the scene. The
        // result is truncated to an int, so 7 with a bonusValue of 1.5 becomes 10.
        var stations = UnityEngine.Object.FindObjectsOfType<Station>();
        for (int i = stations.Length - 1; i >= 0 ; i--)
        {
            InstantiateStationParameters(stations[i]);
            stations[i].parameters.beforeCustomerMoodDroppingDuration = (int)(stations[i].parameters.beforeCustomerMoodDroppingDuration*bonusValue);
        }
    }
}

public class BonusGlobalMoodDropTime : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        var stations = UnityEngine.Object.FindObjectsOfType<Station>();
        for (int i = stations.Length - 1; i >= 0; i--)
        {
            InstantiateStationParameters(stations[i]);
            stations[i].parameters.customerMoodDroppingDuration = (int)(stations[i].parameters.customerMoodDroppingDuration * bonusValue);
        }
    }
}

public class BonusGlobalTreatmentSpeed : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {

        var stations = UnityEngine.Object.FindObjectsOfType<Station>();
        for (int i = stations.Length - 1; i >= 0; i--)
        {
            InstantiateStationParameters(stations[i]);
            // Each HeroService is cloned before its work animation is scaled, so the shared
            // service asset stays unchanged. Services of other types are skipped.
            for (int j = stations[i].parameters.services.Length - 1; j >= 0 ; j--)
            {
                var heroSrv = stations[i].parameters.services[j] as HeroService;

                if (heroSrv)
                {
                    var name = heroSrv.name;
                    stations[i].parameters.services[j] = UnityEngine.Object.Instantiate(heroSrv);
                    stations[i].parameters.services[j].name = name;
                    (stations[i].parameters.services[j] as HeroService).customerWorkAnimation.duration = (int)(heroSrv.customerWorkAnimation.duration * bonusValue);
                }
            }
        }
    }
}

public class BonusDeliveryGuy : BonusWithValue<int>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        DeliveryStation.UpgradeModificator = bonusValue;
    }
}

public class BonusCookerSpeed : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Acts only on a CookerButton. A bonusValue of 0.8 turns a duration of 10 into 8.
        var cookerBtn = upgradable as CookerButton;
        if (!cookerBtn)
        {
            return;
        }

        cookerBtn.workAnimation.duration = (int)(cookerBtn.workAnimation.duration*bonusValue);
    }
}

public class BonusCheckoutMoodDropTime : BonusMoodDropTime
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Passes the checkout station singleton to the base behaviour, whatever upgradable was
        // passed in.
        base.ApplyToUpgradable(CheckoutStation.Instance);
    }

}

public class BonusCheckoutInfiniteMoodDropTime : BonusInfiniteMoodDropTime
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        base.ApplyToUpgradable(CheckoutStation.Instance);
    }
}

public class BonusCharlieSpeed : BonusWithValue<float>
{
    

    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        Charlie.BonusSpedMultiplyer2 = bonusValue;
    }
}

public class BonusAdditionalScoreForHearts : BonusWithValue<float>
{

    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // ScoreSystem resets this multiplier to 1 on every level load, so the bonus only holds if
        // it is applied after that reset.
        ScoreSystem.Instance.HeartScoresMultiplier = bonusValue;
    }
}

public class BonusBarCleanTable : BonusWithValue<int>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Only sets a flag; bonusValue is not read.
        CleanTableStation.IsBarCleanTableBonus = true;
    }
}

public class BonusBarCleaningSpeed : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        var cleanStations = UnityEngine.Object.FindObjectsOfType<CleanTableStation>();

        for (int i = cleanStations.Length - 1; i >= 0; i--)
        {
            // Passes the reciprocal, so a bonusValue of 2 gives a modifier of 0.5, and a
            // bonusValue of 0 gives float infinity.
            cleanStations[i].SetDurationModifyer(1/bonusValue);
        }
    }
}

public class BonusFroggyDropTime : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        var froggyOffice = upgradable as FroggyOffice;
        if (!froggyOffice)
        {
            return;
        }

        froggyOffice.SetDropTimeModifyer(bonusValue);

    }
}
public class BonusFroggyPoints : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        var froggyOffice = upgradable as FroggyOffice;
        if (!froggyOffice)
        {
            return;
        }

        froggyOffice.SetPointsModifyer(bonusValue);

    }
}

public class BonusBarBlueBottle : BonusWithValue<int>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        BarCustomCheckoutState.BlueDrinkBonus = true;
    }
}

public class BonusBarCocktailTreatmentSpeed : BonusWithValue<float>
{
    [SerializeField] private List<BarCustomCheckout> cocktailServices;

    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Acts only when the upgradable is a Station.
        var station = upgradable as Station;
        if (!station)
        {
            return;
        }

        InstantiateStationParameters(station);

        for (int j = station.parameters.services.Length - 1; j >= 0 ; j--)
        {
            var barCOTetc = station.parameters.services[j] as BarCustomCheckout;

            // Only services listed in the serialized cocktailServices are cloned and sped up.
            // Their duration is divided, so 30 with a bonusValue of 1.5 becomes 20.
            if (barCOTetc && cocktailServices.Contains(barCOTetc))
            {
                var name = barCOTetc.name;
                station.parameters.services[j] = UnityEngine.Object.Instantiate(barCOTetc);
                station.parameters.services[j].name = name;
                (station.parameters.services[j] as BarCustomCheckout).customerWorkAnimation.duration = (int)(barCOTetc.customerWorkAnimation.duration / bonusValue);
            }
        }
    }
}

public class BonusBarCocktailPreparationTime: BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        // Stores the multiplier in a static field of CoctailController rather than on the
        // upgradable.
        CoctailController.BarCocktailPreparationTimeMult = bonusValue;
    }
}

public class BonusBarCocktailDecayTime: BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        CoctailController.BarCocktailDecayTimeMult = bonusValue;
    }
}
