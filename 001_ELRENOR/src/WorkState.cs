/*
 * Drives the hero working on a game button. begin plays the work sound and, if the button accepts
 * the hero, runs DoTheWork. DoTheWork raises workStarting, waits for the param's timed animation,
 * then raises workFinished and reports the action as finished. On a refusal, IsAbleToWorkOnButton
 * either waits for a customer, stops the hero's state, or reports a mistake. While the hero is
 * waiting, update retries once the station becomes occupied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class WorkState<T> : CharacterState where T : GameButton
{
    protected WorkStateParam<T> myParam;

    protected Hero _hero;

    protected bool waitForCustomer = false;
    protected Station workStation = null;

    public override void begin()
    {
        base.begin();

        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        SFXSingletonPlayer.StaticPlay(gp.HeroWorkSFX, gp.compoundAMG);

        myParam = baseParam as WorkStateParam<T>;
        _hero = _context as Hero;

        //look if we could work, else the button should interrupt the hero's action (track mouse drag)
        //else the hero's action could be locked (track keyboard)
        waitForCustomer = false;
        workStation = null;

        if (IsAbleToWorkOnButton(myParam.button))
        {
            StartCoroutine(DoTheWork());
        }
    }

    public override void OnDeselected()
    {

    }

    public override void OnSelected()
    {

    }

    protected virtual IEnumerator WaitForEndOfWork()
    {
        yield return myParam.timedAnimation.PlayOn(_context.Character);
    }

    public override void update(float deltaTime)
    {
        if (waitForCustomer)
        {
            // The retry happens only once the station becomes occupied. waitForCustomer is cleared
            // first, so a second refusal is judged again from scratch.
            if (workStation.IsOccupied())
            {
                waitForCustomer = false;
                if (IsAbleToWorkOnButton(myParam.button))
                {
                    StartCoroutine(DoTheWork());
                }
            }
        }
    }

    protected bool IsAbleToWorkOnButton(GameButton button)
    {
        bool AbleToWork = button.CanHeroWorkOnButton(_hero);

        // workStation is set here, before the checks, so that update can poll it later. It is null
        // for buttons that are not a Station.
        workStation = myParam.button as Station;
        CheckoutStation c_station = myParam.button as CheckoutStation;

        if (!AbleToWork )
        {
            // At a checkout, the hero waits if a customer is waiting to check out and stops
            // otherwise. A reserved station also waits, while restock, cooker and self-cooking
            // buttons stop quietly. Any other refusal counts as a hero mistake.
            if(c_station != null && c_station.ACustomerIsWaitingToCheckout())
            {
                waitForCustomer = true;
            }else if(c_station != null)
            {
                _hero.StopCurrentState();
            }else if(workStation != null && workStation.IsReserved())
            {
                waitForCustomer = true;
            }else if(myParam.button is RestockButton || myParam.button is CookerButton || myParam.button is SelfCookingItemButton)
            {
                _hero.StopCurrentState();
            }else
            {
                GameEventSystem.Events.heroMistake.Invoke(button);
            }
        }

        return AbleToWork;
    }

    IEnumerator DoTheWork()
    {
        GameEventSystem.Events.workStarting.Invoke(myParam.button);

        yield return WaitForEndOfWork();

        FinishedWorking();
    }

    void FinishedWorking()
    {
        GameEventSystem.Events.workFinished.Invoke(myParam.button);
       
        StopWorking();

    }

    void StopWorking()
    {
        _context.OnActionFinished();
    }

}
