/*
 * Tracks the running score of the current level, along with the stored per-level results, stars
 * and diamonds. Init subscribes handlers to game events, and each handler turns its event into
 * points passed through IncreaseScore. IncreaseScore drops non-positive amounts and broadcasts
 * scoreChanged. Loading a level resets the score, the flags and the heart multiplier. The static
 * members store LevelResult objects in PlayerData under keys built from location and balancing
 * names. After each save, RecalculateTotalStars rebuilds the stored star and diamond totals from
 * every saved result.
 */
using System;
using System.Collections;

using UnityEngine;
using ELRENOR;

public class ScoreSystem : AutoSingleton<ScoreSystem>
{
    /// <summary>
    /// Base point values, copied from GameParameters by Reinitialize.
    /// </summary>
    protected int quickAssignPoints;
    protected int heartPoints;
    protected int currentScore;
    protected bool hasFoundMouse;
    protected bool hasCompletedObjective;

    /// <summary>
    /// Scales both heart-score awards. A bonus sets it, and every level load resets it to 1.
    /// </summary>
    internal float HeartScoresMultiplier = 1;
    /// <summary>
    /// Multiplier for minigame scores. At its default of 0, a finished minigame adds nothing.
    /// </summary>
    public static float MinigameBonusValue = 0;
    

#region Events handling

    /// <summary>
    /// Listeners are registered inside a context for this object, and OnDestroy later unregisters
    /// everything for the same object. levelLoaded gets two listeners: one resets the score state
    /// and the other resets the heart multiplier.
    /// </summary>
    public override IEnumerator Init()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.quickAssignHeartReachedScore.AddListener(OnQuickAssignStarReachedScore);
            GameEventSystem.Events.checkoutHeartReachedScore.AddListener(OnCheckoutStarReachedScore);      

            GameEventSystem.Events.checkoutComboEvent.AddListener(OnCheckoutCombo);
            GameEventSystem.Events.serviceChainCombo.AddListener(OnServiceChainCombo);
            GameEventSystem.Events.mouseFound.AddListener(OnGameMouseFound);
            GameEventSystem.Events.moleFound.AddListener(OnMoleFound);

            GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded);
            GameEventSystem.Events.objectiveEnded.AddListener(OnObjectiveEnded);
            GameEventSystem.Events.objectiveProgress.AddListener(OnObjectiveProgress);
            GameEventSystem.Events.miniGameFinished.AddListener(OnMinigameFinished);
            GameEventSystem.Events.levelLoaded.AddListener(ClearPointsMultiplier);
        }
        Reinitialize();
        return base.Init();
    }

    void ClearPointsMultiplier(LevelComposition levelComposition)
    {
        HeartScoresMultiplier = 1f;
    }

    void OnMinigameFinished(MiniGame minigame)
    {
        // The product is truncated, so a FinalScore of 9 with a bonus value of 0.1 gives 0, which
        // IncreaseScore then drops.
        IncreaseScore((int) (minigame.FinalScore * MinigameBonusValue));
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnLevelLoaded(LevelComposition arg0)
    {
        Reinitialize();
    }

    void OnObjectiveProgress(BaseObjective objective)
    {
        if (objective.scoreForProgress > 0)
        {
            IncreaseScore(objective.scoreForProgress);
        }
    }

    void OnObjectiveEnded(BaseObjective objective)
    {
        // The completion flag is set on success even when the objective awards no points.
        if (objective.IsSuccessfull)
        {
            if (objective.scoreForObjective > 0)
            {
                IncreaseScore(objective.scoreForObjective);
            }
            hasCompletedObjective = true;
        }
    }

    void OnGameMouseFound(FindTheMouseGame mouseGame)
    {
        IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse);
        hasFoundMouse = true;
    }

    void OnMoleFound(Transform mole)
    {
        // Reuses the mouse score value but leaves hasFoundMouse unchanged.
        IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse);
    }
    
    [CheatFunction(CheatCategory.InGame, false)]
    static void IncreaseScoreBy100()
    {
        // Ignored while a cinematic is playing.
        if (CineDirectorController.CinePlaying)
            return;

        Instance.IncreaseScore(100);
    }

    [CheatFunction(CheatCategory.InGame)]
    static void IncreaseScoreBy(int scoreIncrease)
    {
        Instance.IncreaseScore(scoreIncrease);
    }

    [CheatFunction(CheatCategory.InGame)]
    static void CompleteObjective()
    {
        Instance.hasCompletedObjective = true;
    }

#endregion

    /// <summary>
    /// Clears the per-level state and re-reads the point values from GameParameters, so changed
    /// parameters take effect on the next level load.
    /// </summary>
    public void Reinitialize()
    {
        quickAssignPoints = ScriptableObjectSingleton<GameParameters>.Instance.quickAssignPoints;
        heartPoints = ScriptableObjectSingleton<GameParameters>.Instance.heartPoints;
        hasFoundMouse = false;
        hasCompletedObjective = false;
        currentScore = 0;
    }

    public bool HasFoundMouse
    {
        get
        {
            return hasFoundMouse;
        }
    }

    public bool HasCompletedObjective
    {
        get
        {
            return hasCompletedObjective;
        }
    }

    void OnQuickAssignStarReachedScore(float multiplier)
    {
        // For example, 50 quick-assign points, a heart multiplier of 1.5 and an event multiplier
        // of 2 add 150. Any fractions are truncated.
        IncreaseScore((int) (quickAssignPoints * HeartScoresMultiplier * multiplier));
    }

    void OnCheckoutStarReachedScore(float multiplier)
    {
        IncreaseScore((int) (heartPoints * HeartScoresMultiplier * multiplier));
    }

    protected void OnCheckoutCombo(int comboValue)
    {
        IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForCheckoutCombo(comboValue));
    }

    protected void OnServiceChainCombo(int comboValue)
    {
        // Combos below 1 award nothing and never reach GameParameters.
        if (comboValue < 1)
            return;

        IncreaseScore(ScriptableObjectSingleton<GameParameters>.Instance.ScoreForServiceChainCombo(comboValue));
    }

    public void IncreaseScore(int value)
    {
        // Zero and negative amounts are dropped, so the score never decreases and no scoreChanged
        // event fires for them.
        if (value < 1)
            return;
        
        currentScore += value;
        GameEventSystem.Events.scoreChanged.Invoke(currentScore);
    }
    
    public int GetScore()
    {
        return currentScore;
    }

    /// <summary>
    /// Counts how many of the current level's starScore thresholds the score has reached, scanning
    /// in order and stopping at the first one not reached. With thresholds {100, 200, 300}, a score
    /// of 250 returns 2 and a score of 300 returns 3. An empty array returns 0. Stopping early
    /// relies on the thresholds being in ascending order.
    /// </summary>
    public int GetStarsReached()
    {
        var balancing = Singleton<LevelScheduler>.Instance.CurrentLevel;
        var stars = balancing.starScore.Length;
        for (int i = 0; i < stars; i++)
        {
            if (currentScore < balancing.starScore[i])
            {
                return i;
            }
        }
        return stars;
    }

    /// <summary>
    /// Stored per level through PlayerData.SaveObject and read back by a cast in
    /// GetLevelResultForKey.
    /// </summary>
    [Serializable]
    public class LevelResult
    {
        public int bestScore;
        public int starsReached;
        public int starsPreviouslyReached;
        public bool mouseFound;
        public bool mouseDisplayedOnMap;
        public bool objectiveCompleted;
        public bool objectiveDisplayedOnMap;
    }

    public static bool HasLevelResult(LevelBalancing balancing)
    {
        // Returns false rather than throwing when the balancing or its location is missing.
        if (!balancing || balancing.location == null) return false;
        var hasKey = PlayerData.HasKey(KeyForLocationAndBalancing(balancing.location, balancing));
        return hasKey;
    }
    

    public static LevelResult GetLevelResult(LevelBalancing balancing)
    {
        // Returns null when the balancing is missing.
        if (!balancing) return null;
        return GetLevelResultForKey(KeyForLocationAndBalancing(balancing.location, balancing));
    }

    public static void ClearLevelData(LevelBalancing balancing)
    {
        PlayerData.Delete(KeyForLocationAndBalancing(balancing.location, balancing));
    }

    public static string KeyForLocationAndBalancing(Location location, LevelBalancing balancing)
    {
        // Keys take the form "<location>_<balancing>_result", so two balancings with the same name
        // in the same location share one stored result.
        return location.name + "_" + balancing.name + "_result";
    }

    static LevelResult GetLevelResultForKey(string key)
    {
        return (LevelResult) PlayerData.LoadObject(key, null);
    }
    
    public static void SaveLevelResult(LevelBalancing balancing, LevelResult result)
    {
        var location = balancing.location;

        // A balancing that belongs to no location throws. Otherwise the totals are recomputed
        // after the save, so stars and diamonds always include the new result.
        if (!location)
        {
            throw new Exception("balancing " + balancing.name + " is in no location !");
        }
        
        SaveLevelResult(KeyForLocationAndBalancing(location, balancing), result);
        RecalculateTotalStars();
    }

    static void SaveLevelResult(string key, LevelResult result)
    {
        PlayerData.SaveObject(key, result);
    }

    public static int GetTotalStars()
    {
        return PlayerData.LoadInt("TotalStars");
    }
    
    public static int GetTotalDiamonds()
    {
        return PlayerData.LoadInt("TotalDiamonds");
    }

    [CheatFunction(CheatCategory.Data)]
    static void CheatAdd10Diamonds()
    {
        PlayerData.SaveInt("TotalDiamonds", GetTotalDiamonds() + 10);
        GameEventSystem.Events.diamondsCountChanged.Invoke();
    }
    
    public static int GetAvailableDiamonds()
    {
        // Computed each time and never stored: diamonds earned minus diamonds spent.
        return GetTotalDiamonds() - GetDiamondsSpent();
    }

    public static int GetDiamondsSpent()
    {
        return PlayerData.LoadInt("DiamondsSpent");
    }

    /// <summary>
    /// Adds to the cumulative spent counter and returns the new total; the earned total is left
    /// unchanged.
    /// </summary>
    public static int SpendDiamonds(int diamondsSpent)
    {
        var diamondsSpentOverall = GetDiamondsSpent();
        diamondsSpentOverall += diamondsSpent;

        PlayerData.SaveInt("DiamondsSpent", diamondsSpentOverall);
        GameEventSystem.Events.diamondsCountChanged.Invoke();
        return diamondsSpentOverall;
    }

    /// <summary>
    /// Rebuilds the totals from scratch. Challenge levels add their stars to the diamond total
    /// only. Other levels add their stars to the star total, plus one diamond when their objective
    /// was completed. For example, a normal level with 3 stars and a completed objective plus a
    /// challenge level with 2 stars give 3 stars and 3 diamonds. TotalDiamonds is overwritten here,
    /// so diamonds added by the cheat above are lost on the next recalculation.
    /// </summary>
    public static void RecalculateTotalStars()
    {
        var totalStars = 0;
        var totalDiamonds = 0;
        foreach (var location in ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations())
        {
            foreach (var level in location.levels)
            {
                var result = GetLevelResult(level.balancing);
                if (result != null)
                {
                    if (level.challengeLevel)
                    {
                        totalDiamonds += result.starsReached;
                        continue;
                    }
                    totalStars += result.starsReached;
                    if (result.objectiveCompleted)
                    {
                        totalDiamonds ++;
                    }
                }
            }
        }
        
        PlayerData.SaveInt("TotalStars", totalStars);
        
        // The diamond total is rewritten, and the event fired, only when the value changed.
        if (totalDiamonds != GetTotalDiamonds())
        {
            PlayerData.SaveInt("TotalDiamonds", totalDiamonds);
            GameEventSystem.Events.diamondsCountChanged.Invoke();
        }
    }

    public static string ScoreToString(int score)
    {
        // The "0,000" pattern would zero-pad small numbers, turning 5 into "0,005", so it is used
        // only above 999. There, 1234 becomes "1,234" using the current culture's group separator.
        return score > 999 ? score.ToString("0,000") : score.ToString();
    }
}
