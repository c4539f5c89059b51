/*
 * Base for character states. It resets timeInState on begin, adds elapsed time in milliseconds on
 * each update, and skips updates during level cinematics unless updateInStory is true.
 */
using UnityEngine;
using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;

public abstract class CharacterState : SKMonoState<CharacterBehaviour>
{
    protected float timeInState;

    public abstract void OnSelected();

    public abstract void OnDeselected();

    protected CharacterState()
    { }

    protected virtual bool updateInStory {
        get {
            return false;
        }
    }

    public override void begin()
    {
        timeInState = 0;
        base.begin();
    }

    protected override bool ShouldUpdate()
    {
        return base.ShouldUpdate() && ( updateInStory || !Singleton<LevelScheduler>.Instance.IsPlayingCinematic() );
    }

    public override void update(float deltaTime)
    {
        // With deltaTime in seconds, a frame of 0.016 adds 16.
        timeInState += deltaTime * 1000;
    }
}
