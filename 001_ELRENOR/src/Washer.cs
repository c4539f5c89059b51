/*
 * Restock button with a cooldown. Finishing work starts a clock and disables clicks; when the
 * delay ends, clicks are re-enabled, two units are restocked and the first item button flashes. A
 * click while blocked counts as a hero mistake.
 */
using ELRENOR;
using UnityEngine;

public class Washer : RestockButton {
    [SerializeField] Transform canvas;
    [SerializeField] WorkClock_Gameplay workClockPrefab;
    [SerializeField] int delay;

    bool blocked;

    public override void OnClicked() {
        if (blocked) {
            GameEventSystem.Events.heroMistake.Invoke(this);
            ErrorBlink();
            return;
        }

        OnClickedSFX();
        GameEventSystem.Events.restockClicked.Invoke(this);
    }

    protected override void OnWorkFinished(GameButton theItemButton) {

        if (theItemButton != this) return;

        StartTimer();
        pointable.enabled = false;
        blocked = true;
    }

    void StartTimer() {

        var clock = Instantiate(workClockPrefab, canvas);
        clock.StartTime = LevelScheduler.levelTime;
        clock.EndTime = clock.StartTime + delay;
        clock.transform.localScale = new Vector2(2, 2);
        // delay/1000f keeps the fraction, so a delay of 2500 waits 2.5, where integer division
        // would give 2.
        CustomInvoke.Invoke(this, EndTimer, delay/1000f);
        blocked = true;
    }

    void EndTimer() {
        blocked = false;
        pointable.enabled = true;

        restock.quantity = 2;
        GameEventSystem.Events.restock.Invoke(restock);
        // Requires restock.itemButtons to hold at least one entry.
        restock.itemButtons[0].FlickBlink();

    }
}
