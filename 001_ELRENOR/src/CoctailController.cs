/*
 * Manages a fixed row of bar slots that each move through three states: empty, holding a glass,
 * and holding a mixing cocktail. SpawnGlass puts an inactive glass prefab into a slot and marks it
 * Available. SpawnCoctails takes the first Available slot of the requested type and claims it at
 * once; after an optional delay it replaces the slot's contents with the cocktail prefab and links
 * that UnfinishedCoctail back to the slot. The query methods read the same Available, HaveGlass
 * and Coctail fields to find slots, while RemoveCoctail and the glass and cocktail objects clear
 * them again. FlyAnimation shows a decoration sprite flying to a point and then removes it.
 */
using DG.Tweening;
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CoctailController : Singleton<CoctailController>
{
    /// <summary>
    /// A slot's state is read from three fields. An empty slot is not Available and has no Coctail
    /// and no glass. A placed glass is Available with HaveGlass set. A spawned cocktail clears
    /// Available, while HaveGlass stays set until the cocktail object is destroyed.
    /// </summary>
    [Serializable]
    public class CoctailSlot
    {
        public CoctailType Type;
        public Transform SlotTransform;
        public GameObject ObjectSpawned;
        public bool Available;
        public UnfinishedCoctail Coctail;
        public bool HaveGlass;
    }

    [Serializable]
    public class CoctailData
    {
        public CoctailType Type;
        public GameObject CoctailPrefab;
        public GameObject GlassPrefab;
    }

    public enum CoctailType
    {
        GreenLime,
        RedIce,
        SingleColorGlass1,
        SingleColorGlass2,
        Empty,
    }

    /// <summary>
    /// Dose of a cocktail ingredient. BarCustomCheckoutState names it; no dose is told apart yet.
    /// </summary>
    public enum Dose
    {
    }

    [Serializable]
    public class CocktailHintData
    {
        public Product AskedProduct;
        public GameButton[] GameButtons;
        public List<Product> PossibleTrayProducts;
        public GameButton[] TrayProductsHintButton;
    }

    public TimedAnimation blueBottleBonusTimedAnimation;
    public TimedAnimation secondRequestTimedAnimation;
    public int CoctailsDestroyDelay = 0;

    /// <summary>
    /// Scale factors read by UnfinishedCoctail.Awake when a cocktail spawns: the first scales its
    /// mixing time and the second its ready window. A mixing time of 2000 times 0.5 becomes 1000,
    /// and the int cast drops any fraction.
    /// </summary>
    public static float BarCocktailPreparationTimeMult = 1f;
    public static float BarCocktailDecayTimeMult = 1f;

    public static List<Product> CurrentAskingProducts = new List<Product>();
    public CocktailHintData[] HintData;

    [SerializeField]
    CoctailSlot[] coctailSlots;

    [SerializeField]
    CoctailData[] coctailsData;

    [SerializeField]
    GameObject decoFlyingPrefab;

    public Product[] TwoDecoCocktails;

    [SerializeField]
    [AnchorRef(iconName = "cocktail hero point")]
    private AnchorReference cocktailHeroPoint;

    public void SpawnCoctails(CoctailType type, bool isDelayedVisuals = false)
    {
        // Only a slot already holding a glass of exactly this type qualifies. If there is none,
        // the hero makes a fake mistake and nothing spawns.
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available && x.Type == type);
        if(slot == null)
        { 
            Hero.Instance.FakeMistake();
            return;
        }

        // The slot is claimed before the delayed spawn, so a second call made during the delay
        // cannot pick the same slot.
        slot.Available = false;

        // With delayed visuals the cocktail appears only after lootToTrayTravelDuration; otherwise
        // it appears at once.
        var delay = isDelayedVisuals ? GameParameters.Instance.lootToTrayTravelDuration : 0;

        CustomInvoke.Invoke(this, () =>
        {
            // The glass object placed by SpawnGlass is destroyed and replaced by the cocktail
            // prefab.
            if (slot.ObjectSpawned)
            {
                Destroy(slot.ObjectSpawned);
            }
            GameObject coctailPrefab = coctailsData.First(x => x.Type == type).CoctailPrefab;
            slot.ObjectSpawned = Instantiate(coctailPrefab, slot.SlotTransform);
            slot.Type = type;
            // The back-link lets the cocktail free this slot through RemoveCoctail and clear
            // HaveGlass when it is destroyed.
            slot.Coctail = slot.ObjectSpawned.GetComponent<UnfinishedCoctail>();
            slot.Coctail.Slot = slot;
            slot.Coctail.heroPoints = cocktailHeroPoint;
        }, delay);

    }

    public CoctailSlot GetAvailableSlotForSingleColor()
    {
        // Unlike SpawnCoctails, this ignores the slot type and takes the first Available slot in
        // array order.
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available);
        if(slot == null)
        {
            Hero.Instance.FakeMistake();
            return null;
        }

        return slot;
    }

    public bool IsAvailableSlotForSingleColor()
    {
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available);
        if(slot == null)
        {
            return false;
        }
        return true;
    }

    public void SpawnGlass(CoctailSlot slot, CoctailType type)
    {
        // Marks the slot as holding a glass that a cocktail of this type can later be spawned
        // into; the glass object starts inactive.
        slot.Available = true;
        GameObject coctailPrefab = coctailsData.First(x => x.Type == type).GlassPrefab;
        slot.ObjectSpawned = Instantiate(coctailPrefab, slot.SlotTransform);
        slot.ObjectSpawned.SetActive(false);
        slot.Type = type;
        slot.HaveGlass = true;
    }

    public void RemoveCoctail(CoctailSlot slot)
    {
        // Available stays false here. HaveGlass is cleared by the cocktail's OnDestroy, after
        // which the slot counts as empty for GetSlotForGlass.
        Destroy(slot.ObjectSpawned);
        slot.ObjectSpawned = null;
        slot.Coctail = null;
    }

    public bool IsAvailableSlots(CoctailType type)
    {
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available && x.Type == type);
        if (slot == null)
        {
            return false;
        }

        return true;
    }

    public CoctailSlot GetSlotForGlass()
    {
        // Matches an empty slot: not claimed, with no cocktail and no glass.
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => !x.Available && !x.Coctail && !x.HaveGlass);
        return slot;
    }

    public CoctailSlot GetSlotForGlassReserved()
    {
        // Matches slots that are flagged Available but have no glass or cocktail yet.
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available && !x.Coctail && !x.HaveGlass);
        return slot;
    }

    public bool IsAnyGlass()
    {
        // Unity's bool conversion on Coctail also treats a destroyed component as absent.
        var any = this.coctailSlots.Any(x => x.Available && !x.Coctail);
        return any;
    }

    public CoctailSlot GetSlotByGlass(GameObject objSpawned)
    {
        // Glass uses this to find its own slot; it only matches while that slot is still
        // Available.
        CoctailSlot slot = this.coctailSlots.FirstOrDefault(x => x.Available && x.ObjectSpawned == objSpawned);
        return slot;
    }

    public GameButton GetAnyGlass()
    {
        // Takes the first slot flagged HaveGlass, in array order.
        var glass = this.coctailSlots.FirstOrDefault(x => x.HaveGlass).ObjectSpawned.GetComponent<GameButton>();
        return glass;
    }

    public bool CheckGlassesFull()
    {
        return coctailSlots.All(x => x.HaveGlass);
    }

    public UnfinishedCoctail ContainsProducts(List<Product> productList)
    {
        // An empty list can match nothing, so null is returned.
        if (productList.Count < 1)
        {
            return null;
        }

        for (int i = 0; i < this.coctailSlots.Length; i++)
        {
            // Spoiled cocktails are skipped. The first slot in array order whose cocktail's
            // product is in the list wins.
            if (this.coctailSlots[i].Coctail != null && this.coctailSlots[i].Coctail.CurrentState != UnfinishedCoctail.UnfinishedCoctailData.State.Spoiled)
            {
                if (productList.Any(o => o == this.coctailSlots[i].Coctail.loot.product))
                {
                    return this.coctailSlots[i].Coctail;
                }
            }
        }

        return null;
    }

    public void FlyAnimation(Vector3 destination, Sprite sprite, GameButton decoButton, float bounceFactor, SFX arriveSFX, bool fadeOutOnArrival = false)
    {
        // The copy is parented to the controller and starts at the decoration button. Its size is
        // scaled by 1.5, so 40 by 40 becomes 60 by 60.
        GameObject animatedItem = Instantiate(this.decoFlyingPrefab, this.transform);
        animatedItem.transform.position = decoButton.transform.position;
        RectTransform rect = animatedItem.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x * 1.5f, rect.sizeDelta.y * 1.5f);
        animatedItem.GetComponentInChildren<SpriteRenderer>().sprite = sprite;

        StartCoroutine(FakeItemFlyToTray(animatedItem.transform, destination, bounceFactor, arriveSFX, fadeOutOnArrival));
    }

    IEnumerator FakeItemFlyToTray(Transform tr, Vector3 destination, float bounceFactor, SFX arriveSFX, bool fadeOutOnArrival = false)
    {
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.flyingProductSFX, GameParameters.Instance.trayAMG);
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveTransform(tr, tr.position, destination, GameParameters.Instance.lootToCocktailTravelDuration, bounceFactor);
        // Waits the same travel duration that was given to the move, so the arrival sound plays as
        // the movement ends.
        yield return new WaitForMilliseconds(GameParameters.Instance.lootToCocktailTravelDuration);
        SFXSingletonPlayer.StaticPlay(arriveSFX, GameParameters.Instance.stationAMG);
        // The fade and the remaining lifetime share this 0.2 seconds, so the sprite reaches full
        // transparency as it is destroyed.
        var timeBeforeDestroy = 0.2f;
        if (fadeOutOnArrival)
        {
            var bounceSR = tr.GetComponentInChildren<SpriteRenderer>();
            LeanTween.alpha(bounceSR.gameObject, 0, timeBeforeDestroy);
        }
        yield return new WaitForSeconds(timeBeforeDestroy);
        Destroy(tr.gameObject);
    }
}
