/*
 * Product button with a cooldown. After work finishes, it runs the base handling, shows a clock
 * and turns off clicks until the delay elapses; a click while blocked counts as a hero mistake.
 */
using ELRENOR;
using UnityEngine;

public class TimerProduct : ProductButton {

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

        // Unlike the blocked path, the base OnClicked is not called here; only the click sound and
        // the productClicked event fire.
        GameEventSystem.Events.productClicked.Invoke(this);
    }

    protected override void OnWorkFinished(GameButton theItemButton) {

        if (theItemButton != this) return;

        base.OnWorkFinished(this);
        StartTimer();

        pointable.enabled = false;
        blocked = true;
    }

    void StartTimer() {

        var clock = Instantiate(workClockPrefab, canvas);
        clock.StartTime = LevelScheduler.levelTime;
        clock.EndTime = clock.StartTime + delay;
        CustomInvoke.Invoke(this, EndTimer, delay/1000f);
        blocked = true;
    }

    void EndTimer() {
        blocked = false;
        pointable.enabled = true;
    }

}
