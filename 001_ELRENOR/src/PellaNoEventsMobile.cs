/*
 * Handles each promotion hook by building the matching PromotionEvent and asking Promotion.enforce
 * to show it. When none is found, the callback runs right away. When one is found, this class
 * doesn't call the callback, since enforce receives PellaNoIAP's closed callback instead. Any
 * exception while building or enforcing is logged and the callback is run, so the caller doesn't
 * stall.
 */
using System;
using obrario;
using UnityEngine;

public class PellaNoEventsMobile : IPellaNoEventHandler
{
    public void OnGameEndPostCredits(Action callback)
    {
        try
        {
            PromotionEvent promotionEvent = PromotionEvent.GameEndPostCredits();
            Enforce(promotionEvent, callback);
        }
        catch(Exception e)
        {
            Debug.LogException(e);

            TryCallback(callback);
        }
    }

    public void OnGameEndPreCredits(Action callback)
    {
        try
        {
            PromotionEvent promotionEvent = PromotionEvent.GameEndPreCredits();
            Enforce(promotionEvent, callback);
        }
        catch(Exception e)
        {
            Debug.LogException(e);

            TryCallback(callback);
        }
    }

    public void OnLevelFinished(LevelFinishedEventData data, Action callback)
    {
        try
        {
            PromotionEvent promotionEvent;
            // Won and lost levels map to different promotion events.
            if (data.won)
            {
                promotionEvent = PromotionEvent.LevelEndWon(data.level);
            }
            else
            {
                promotionEvent = PromotionEvent.LevelEndLost(data.level);
            }

            Enforce(promotionEvent, callback);

            // Completion is tracked for won and lost levels alike, with stars and whether the
            // mouse was collected.
            AppEventTracker.trackEvent(AppEvent.LevelCompleted(data.level, data.stars, data.isMouseCollected));
        }
        catch(Exception e)
        {
            Debug.LogException(e);

            TryCallback(callback);
        }
    }

    public void OnMainMenu(Action callback)
    {
        try
        {
            PromotionEvent promotionEvent = PromotionEvent.MainMenu();
            Enforce(promotionEvent, callback);
        }
        catch(Exception e)
        {
            Debug.LogException(e);

            TryCallback(callback);
        }
    }

    private void Enforce(PromotionEvent promotionEvent, Action callback)
    {
        bool found = Promotion.enforce(promotionEvent, PellaNo.PellaNoIAP._promotionClosedCallback, IntPtr.Zero);

        if (!found)
        {
            TryCallback(callback);
        }
    }

    /// <summary>
    /// Callback exceptions are logged, not propagated.
    /// </summary>
    private void TryCallback(Action callback)
    {
        try
        {
            callback();
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
