/*
 * An item button that feeds a compound assembler. A click is ignored while the button is locked;
 * otherwise it locks the button for 0.3 seconds through a coroutine, runs the base click handling
 * and then raises ingredientClicked. The hero may work on it only when the item is available and
 * the parent assembler accepts this ingredient. Consuming the item also plays the work-finished
 * sound on the station mixer group.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;


/// <summary>
/// An ItemButton which contributes to build a Compound.
/// </summary>
public class IngredientButton : ItemButton
{
    public CompoundAssembler parentAssembler;

    public bool Locked;

    public override void OnClicked()
    {
        if (Locked)
            return;
            
        StartCoroutine(LockButton());

        base.OnClicked();

        GameEventSystem.Events.ingredientClicked.Invoke(this);
    }

    IEnumerator LockButton()
    {
        Locked = true;
        yield return new WaitForSeconds(0.3f);
        Locked = false;
    }

    //State System interface
    public override BaseParam[] CreateStateParams()
    {
        var res = new BaseParam[1]
        {
            new WorkStateParam<IngredientButton>(this)
            {
                timedAnimation = workAnimation
            }
        };

        return res;
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        if (!IsAvailable())
        {
            return false;
        }

        return parentAssembler.HeroWantsToWorkOnIngredient(this);
    }

    public override void ConsumeItem()
    {
        base.ConsumeItem();
        SFXSingletonPlayer.StaticPlay(onWorkFinishedSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
    }
}
