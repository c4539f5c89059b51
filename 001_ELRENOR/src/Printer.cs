/*
 * Product button that shows a countdown clock and blocks clicks once work on it finishes. When the
 * delay ends, it drops its loot, consumes an item and raises productButtonConsumed.
 */
using ELRENOR;
using UnityEngine;

public class Printer : ProductButton {

    bool blocked;

    [SerializeField] Transform canvas;
    [SerializeField] WorkClock_Gameplay workClockPrefab;
    [SerializeField] int delay;

    public override void OnClicked() {
        if (blocked) {
            return;
        }

        base.OnClicked();
    }

    protected override void OnWorkFinished(GameButton theItemButton) {

        if (theItemButton != this) return;

        StartTimer();
    }

    void StartTimer() {

        var clock = Instantiate(workClockPrefab, canvas);
        clock.StartTime = LevelScheduler.levelTime;
        clock.EndTime = clock.StartTime + delay;
        clock.transform.localScale = new Vector2(2, 2);
        // The clock gets the raw delay, while the callback gets delay/1000f: 1500 yields 1.5,
        // where integer division would give 1.
        CustomInvoke.Invoke(this, EndTimer, delay/1000f);
        blocked = true;
    }

    void EndTimer() {
        blocked = false;

        loot.parentButton = this;
        loot.origin = LootObject.eLootOrigin.productButton;
        loot.Execute();

        ConsumeItem();
        GameEventSystem.Events.productButtonConsumed.Invoke(this);
    }
}
