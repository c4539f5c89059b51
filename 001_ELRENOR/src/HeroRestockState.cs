/*
 * Restocking work for the hero. If nothing needs restocking, it returns at once without animating.
 * Otherwise it starts the timed animation and, unless the button blocks it, calls restock.Execute
 * after each animation duration while items still need it, or just once when the restock doesn't
 * loop. The animation is stopped at the end in both cases.
 */
using System.Collections;
using UnityEngine;

public class HeroRestockState : WorkState<RestockButton>
{

    public HeroRestockState()
    {
    }

    protected override IEnumerator WaitForEndOfWork()
    {
        RestockButton restockButton = myParam.button;

        if (!restockButton.restock.AnyItemNeedsRestocking())
            yield break;

        // One wait object is reused across passes.
        var waitDurationForOneExecute = new WaitForDurationInLevel(myParam.timedAnimation.duration);
        var character = _context.Character;
        myParam.timedAnimation.StartPlayOn(character);

        if (!restockButton.BlockHeroRestockStateCall)
        {
            while (restockButton.restock.AnyItemNeedsRestocking())
            {
                yield return waitDurationForOneExecute;

                restockButton.restock.Execute();

                if (!restockButton.restock.loop)
                    break;

                // Set re-arms that wait object with the animation duration, read again on each
                // pass.
                waitDurationForOneExecute.Set(myParam.timedAnimation.duration);
            }
        }

        yield return myParam.timedAnimation.Stop(character);
    }
}
