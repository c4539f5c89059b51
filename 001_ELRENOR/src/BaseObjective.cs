/*
 * Tracks progress toward a level goal, drives an optional gauge and fires configured progress
 * events at set points. Initialize takes the description sprite from the current level's objective
 * settings. It replaces gauge with the window PopupManager returns, and, unless atLevelEnd is
 * DoNothing, subscribes to levelFinished so that End runs with Succeed mapped to success.
 * Subclasses report progress through SetProgress, which updates the gauge, plays a sound, raises
 * objectiveProgress and then dispatches progress events, either as thresholds crossed (Ratio) or
 * in rotation (Sequential). End records the outcome, drops the level-end listener and notifies the
 * event system and the gauge.
 */
using System;
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseObjective : GameButton
{
    public enum ProgressType
    {
        Ratio,
        Sequential,
    }

    public enum AtLevelEnd
    {
        DoNothing,
        Succeed,
        Fail
    }

    /// <summary>
    /// Index of the next event to fire in Sequential mode. Initialize does not reset it, so the
    /// rotation carries on where it stopped.
    /// </summary>
    private int curSequencialEvent;

    /// <summary>
    /// Legacy flag kept only so OnValidate can carry it into atLevelEnd. When it is true,
    /// atLevelEnd is forced to Fail.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("failAtLevelEnd")] [HideInInspector] [SerializeField]
    bool obsolete_failAtLevelEnd;

    [Header("Base Objective")][Space(5)]
    [SerializeField] protected ObjectiveGauge gauge;
    [SerializeField] public int scoreForObjective = 50;
    [SerializeField] public Sprite descriptionSprite;
    [SerializeField] public int smcScoreForObjective = 0;
    [SerializeField] public int scoreForProgress = 0;
    [SerializeField] public int heartForProgress = 0;
    [SerializeField] [Space(6)] public int showEndMessageDelay = 850;
    [SerializeField] public bool showProgress = true;
    [SerializeField] protected bool playSoundOnProgress = true;
    [SerializeField] public bool useCustomMessagePosition = false;
    [SerializeField] public float gaugeWorldZPosition = 0;
    /// <summary>
    /// Decides what End receives when levelFinished fires. With DoNothing, no listener is
    /// registered at all.
    /// </summary>
    [SerializeField] AtLevelEnd atLevelEnd;
    [SerializeField] public string overrideXValueParser;
    public bool UsingCustomMessagePosition()
    {
        return useCustomMessagePosition;
    }

    [SerializeField] public TimedAnimation workAnimation;
    [AnchorRef("UsingCustomMessagePosition", iconName = "score")]
    public AnchorReference customMessagePosition;
    
    
    [Space(6)]
    public ProgressType progressType;
    public ProgressEvent[] progressEvents;

    /// <summary>
    /// Progress from the previous SetProgress call, so Ratio mode can detect thresholds crossed
    /// between two calls. Initialize resets it to 0.
    /// </summary>
    protected float previousProgress;

    /// <summary>
    /// Set in OnEnable, so it holds the most recently enabled objective. OnDisable does not clear
    /// it.
    /// </summary>
    public static BaseObjective CurrentObjective;

    public abstract int MaxCount { get; }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Removes every subscription keyed on this object, including the levelFinished listener
        // added in Initialize.
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BaseObjective.CurrentObjective = this;
    }

    public virtual IEnumerator Work(CharacterBehaviour characterBehaviour)
    {
        yield break;
    }

    /// <summary>
    /// Uses the anchor's world position when the custom flag is set, otherwise this object's own
    /// position.
    /// </summary>
    public virtual Vector3 MessagePosition => useCustomMessagePosition? customMessagePosition.WorldPosition : transformCached.position;

    protected override void OnClickedSFX()
    {

    }

    /// <summary>
    /// Only ever moves the legacy flag into atLevelEnd. A false flag leaves whatever was chosen in
    /// the inspector.
    /// </summary>
    void OnValidate()
    {
        if (obsolete_failAtLevelEnd)
            atLevelEnd = AtLevelEnd.Fail;
    }

    public bool IsSuccessfull { get; private set; }
    public bool IsFinished     { get;private set; }

    protected virtual void Initialize()
    {
        // When the level has no settings or they give no sprite, the serialized descriptionSprite
        // is kept.
        var torch = Singleton<LevelScheduler>.Instance.CurrentLevel.ObjectiveSettings;
        var sprite = torch ? (torch as BaseObjectiveSettings).DescriptionSprite : null;
        if (sprite != null)
            descriptionSprite = sprite;

        IsFinished = false;
        if (gauge)
        {
            // From here on, gauge refers to the window PopupManager returned, and that window is
            // bound to this objective.
            gauge           = PopupManager.PopWindow(gauge, false, false, string.Empty , false);
            gauge.Init(this);
        }
        
        if (atLevelEnd != AtLevelEnd.DoNothing)
        {
            // Passes this as the key that OnDisable later hands to UnregisterFromAllEvents.
            GameEventSystem.Events.levelFinished.AddListener(ExecuteAtLevelEnd, this);
        }

        previousProgress = 0;
    }

    void ExecuteAtLevelEnd()
    {
        // Only reached for Succeed or Fail, because DoNothing never subscribes.
        End(atLevelEnd == AtLevelEnd.Succeed);
    }

    /// <summary>
    /// Order matters: objectiveProgress listeners run before the progress events, while
    /// previousProgress still holds the old value.
    /// </summary>
    public virtual void SetProgress(float progress)
    {
        SetGaugeProgess(progress);
        PlaySFXProgress(progress);
        GameEventSystem.Events.objectiveProgress.Invoke(this);
        InvokeProgressEvents(progress);
    }

    protected virtual void SetGaugeProgess(float progress)
    {
        if (gauge)
        {
            gauge.SetProgress(progress);
        }
    }

    protected virtual void PlaySFXProgress(float progress)
    {
        // Zero or negative progress, or a disabled flag, plays nothing.
        if (!playSoundOnProgress || progress <= 0)
        {
            return;
        }
        var parametersSettings = ScriptableObjectSingleton<GameParameters>.Instance;
        SFXSingletonPlayer.StaticPlay(parametersSettings.objectiveProgressSFX, parametersSettings.objectiveAMG);
    }

    protected virtual void InvokeProgressEvents(float progress)
    {
        if (progressEvents == null)
        {
            return;
        }

        switch (this.progressType)
        {
            case ProgressType.Ratio:
                RatioProgressEvents(progress);
                break;
            case ProgressType.Sequential:
                SequencialProgressEvents();
                break;
            default:
                // Reached only for a value outside the two declared modes.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Ignores the progress value and fires one event per call in array order. With three events,
    /// successive calls fire 0, 1, 2, 0, 1…
    /// </summary>
    private void SequencialProgressEvents()
    {
        if (progressEvents.Length == 0)
        {
            return;
        }
        // restart sequence rotation when exceeding count.
        curSequencialEvent %= progressEvents.Length;
        progressEvents[curSequencialEvent].OnReachedPercentage.Invoke();
        curSequencialEvent++;
    }

    private void RatioProgressEvents(float progress)
    {
        // Walks from last to first, so when several thresholds are crossed in one call they fire
        // in reverse array order.
        int i = progressEvents.Length;
        while (--i >= 0)
        {
            float evtLimit = progressEvents[i].percentage;
            float dl = evtLimit - previousProgress;
            float dp = evtLimit - progress;
            // Example with limit 0.5: a move from 0.4 to 0.6 gives dl 0.1 and dp -0.1, so the
            // product is negative and the event fires. A move from 0.6 back to 0.4 also fires.
            // Landing exactly on 0.5 fires through the next branch; the following call starts with
            // dl 0, so it does not fire again.
            if (dl * dp < 0) // between current and previous => OK
            {
                progressEvents[i].OnReachedPercentage.Invoke();
            }
            else if (dp == 0 && progress != 0) // Current progress hit this limit exactly, prevent launching it for 0 progress. 
            {
                progressEvents[i].OnReachedPercentage.Invoke();
            }
        }

        // Stored only after every event has been checked against the old value.
        previousProgress = progress;
    }

    /// <summary>
    /// False when there is no scheduler, or while a minigame or gameplay event is running.
    /// </summary>
    protected virtual bool ShouldUpdate()
    {
        var scheduler = Singleton<LevelScheduler>.Instance;
        return scheduler != null && !scheduler.IsInMinigame() && !scheduler.IsPlayingGameplayEvent();
    }

    protected virtual void PauseObjective()
    {

    }

    protected virtual void ResumeObjective()
    {

    }
    
    /// <summary>
    /// On success, the completion sound and OnSmcScoreObjectiveCompletion come before
    /// objectiveEnded, and the gauge is told last.
    /// </summary>
    public virtual void End(bool success)
    {
        if (atLevelEnd != AtLevelEnd.DoNothing)
        {
            // After this, a later level finish cannot call End a second time through
            // ExecuteAtLevelEnd.
            GameEventSystem.Events.levelFinished.RemoveListener(ExecuteAtLevelEnd);
        }

        IsSuccessfull = success;
        IsFinished = true;
        if (success)
        {
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.objectiveCompletedSFX, ScriptableObjectSingleton<GameParameters>.Instance.objectiveAMG);
            GameEventSystem.Events.OnSmcScoreObjectiveCompletion.Invoke(this);
        }
        GameEventSystem.Events.objectiveEnded.Invoke(this);
        if (gauge)
        {
            gauge.End(success);
        }
    }

    public virtual void SummonPlayable(int index)
    {
        CineDirectorController.Instance.SummonEventPlayable(index);
    }
	
    /// <summary>
    /// One threshold in 0..1 compared against progress in Ratio mode. Sequential mode uses only the
    /// array order.
    /// </summary>
    [System.Serializable]
    public class ProgressEvent
    {
        [Tooltip("When the objective reaches this percentage, all functions associated will be called."), Range(0, 1)]
        public float percentage;
        [Tooltip("Functions to call when the percentage is reached.")]
        public UnityEvent OnReachedPercentage;
        [Tooltip("Optional")]
        public string name = "Progress Event";
    }
}
