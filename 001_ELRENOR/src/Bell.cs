/*
 * Restock station driven by minigames. A click blocks the bell and raises the restock-click
 * events. When OnWorkFinished is called for this button, it launches the next minigame from
 * resultGames in rotation. If that same minigame reports a positive score, the score becomes the
 * restock quantity, the restock event is raised, and the bell locks for a timed delay shown by a
 * work clock. A zero score unlocks it at once. The blocked flag and the pointable component stop
 * reuse until EndTimer or the failure branch clears them.
 */
using ELRENOR;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Bell : RestockButton
{
    [System.Serializable]
    public class BellTimingData
    {
        public int BellTimerDuration;
        public LevelBalancing Balancing;
    }

    /// <summary>
    /// Multiplier on the lock time, used only when above 0; at the default 0 the full delay
    /// applies. Example: 0.75 turns 8000 into FloorToInt(6000) = 6000.
    /// </summary>
    public static float UpgradeModifier = 0;
    /// <summary>
    /// Restock of the most recently enabled Bell, kept static so TrayRestock can raise a restock
    /// without a Bell reference.
    /// </summary>
    public static Restock restockButton;
    [AnchorRef(iconName = "balloon")] public AnchorReference balloonPoint;
    [SerializeField] private List<StartGame> resultGames;
    [SerializeField] private Transform canvas;
    [SerializeField] private WorkClock_Gameplay workClockPrefab;
    [SerializeField] private int bellLockDelay;
    [SerializeField] private KeyProduct key;
    [SerializeField] private KeyProduct vipKey;
    /// <summary>
    /// Per-level overrides for bellLockDelay, matched against the current level balancing in
    /// StartTimer.
    /// </summary>
    [SerializeField] private BellTimingData[] timingData;

    private ObjectiveBallon currentBalloon;
    private bool blocked;
    private int currentResultGameIndex;
    private string minigamePlayed;
    private int restockValue;

    protected override void OnEnable()
    {
        base.OnEnable();
        using(GameEventSystem.Context(this))
        {
            GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished);
        }
        restockButton = restock;
    }

    public override void OnClicked()
    {
        // With both key products already at max, both blink and the click is refused before any
        // other check.
        if (key.CurrentQuantity == key.maxQuantity && vipKey.CurrentQuantity == vipKey.maxQuantity)
        {
            key.FlickBlink();
            vipKey.FlickBlink();
            return;
        }
        if (blocked || Hero.Instance.Buzy)
        {
            ErrorBlink();
            return;
        }
        OnClickedSFX();
        GameEventSystem.Events.gameButtonClicked.Invoke(this);
        GameEventSystem.Events.restockClicked.Invoke(this);
        // Stays blocked through the minigame and the lock; only EndTimer or a failed minigame
        // clear it.
        blocked = true;
        pointable.enabled = false;
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this)
        {
            return;
        }
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BellClickSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        // Round robin over resultGames: with 3 games the index runs 0, 1, 2, 0, and so on. The
        // list must not be empty, since a modulo by zero throws.
        StartGame game = resultGames[currentResultGameIndex % resultGames.Count];
        StartGameWithClient startGame = new StartGameWithClient { gameToStart = game };
        // The prefab name is stored so OnMinigameFinished can tell this bell's minigame from
        // others that finish.
        minigamePlayed = game.gamePrefab.name;
        startGame.Execute(false, false);
        currentResultGameIndex++;
    }

    private void StartTimer()
    {
        LevelBalancing currentBalancing = LevelScheduler.Instance.CurrentLevel;

        if (timingData.Any(x => x.Balancing == currentBalancing))
        {
            // Only the first matching entry counts. It overwrites bellLockDelay, so the value
            // stays in effect for later levels that have no entry.
            int delay = timingData.First(x => x.Balancing == currentBalancing).BellTimerDuration;
            bellLockDelay = delay;
        }

        int lockTime = 0;
        if (UpgradeModifier > 0)
        {
            lockTime = Mathf.FloorToInt(bellLockDelay * UpgradeModifier);
        }
        else
        {
            lockTime = bellLockDelay;
        }

        WorkClock_Gameplay clock = Instantiate(workClockPrefab, canvas);
        clock.StartTime = LevelScheduler.levelTime;
        // The clock end is offset by lockTime directly, while the delayed EndTimer call gets
        // lockTime / 1000; for example, 6000 becomes 6.
        clock.EndTime = clock.StartTime + lockTime;
        CustomInvoke.Invoke(this, EndTimer, lockTime / 1000f);
        blocked = true;
        HideHint = true;
    }

    private void EndTimer()
    {
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.BellReadySFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
        blocked = false;
        pointable.enabled = true;
        HideHint = false;
    }

    private void OnMinigameFinished(MiniGame minigame)
    {
        // Finished minigames are matched by name against the one this bell launched; all others
        // are ignored.
        if (minigamePlayed == minigame.name)
        {
            if (minigame.SucceedEventScore > 0)
            {
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.RestockSFX, ScriptableObjectSingleton<GameParameters>.Instance.stationAMG);
                StartTimer();
                // The score becomes the restock amount and is reset to 0 on the minigame object
                // after the event is raised.
                restock.quantity = minigame.SucceedEventScore;
                GameEventSystem.Events.restock.Invoke(restock);
                minigame.SucceedEventScore = 0;
                GameEventSystem.Events.roomCleanedAchievement.Invoke();
            }
            else
            {
                pointable.enabled = true;
                blocked = false;
            }
        }
    }

    /// <summary>
    /// Raises a one-unit restock through the stored static restock. Does nothing if no Bell has
    /// stored one yet.
    /// </summary>
    public static void TrayRestock()
    {
        if (restockButton == null)
        {
            return;
        }
        restockButton.quantity = 1;
        GameEventSystem.Events.restock.Invoke(restockButton);
    }
}
