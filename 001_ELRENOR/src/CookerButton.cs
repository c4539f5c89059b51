using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

/// <summary>
/// A ButtonWithResult the hero works on to start a cooking item: when the work finishes, the item
/// flies from this button to a SelfCookingItemButton that cooks it.
/// </summary>
public class CookerButton : ItemButtonWithResult
{
    public CookingItem cookingItem;

    public override ServiceResult result
    {
        get { return cookingItem; }
    }

    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.cookerClicked.Invoke(this);
    }

    public override BaseParam[] CreateStateParams()
    {
        var res = new BaseParam[1]
        {
            new WorkStateParam<CookerButton>(this)
            {
                timedAnimation = workAnimation
            }
        };

        return res;
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this || !IsAvailable())
        {
            return;
        }

        SFXSingletonPlayer.StaticPlay(onWorkFinishedSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        // The cooking stations start the item's flight from its parent button.
        cookingItem.parentButton = this;
        cookingItem.Execute();
        ConsumeItem();
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return IsAvailable();
    }

    public override void SanityCheck()
    {
        base.SanityCheck();
        if (cookingItem == null)
        {
            Debug.LogError($"CookerButton {name} has no cooking item");
        }
    }
}
