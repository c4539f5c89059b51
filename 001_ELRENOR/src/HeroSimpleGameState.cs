/*
 * Keeps the hero animated while a simple game runs. The work coroutine starts the station's timed
 * animation and waits on a yield instruction that is released by the next simpleGameFinished
 * event. A gesture progress event whose hero animation has a clip swaps animations: the first
 * stops the timed animation and then starts the gesture's. Later events drive that playback with
 * the gesture's progress, unless the gesture is time-driven. On release, whichever animation is
 * current is stopped.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class HeroSimpleGameState : WorkState<Station>
{
	/// <summary>
	/// The instruction subscribes in its constructor and unsubscribes on the first finish, so it
	/// releases once and a new one is needed for each game.
	/// </summary>
	private class EndOfGameYieldInstruction : CustomYieldInstruction
	{
		private bool _keepWaiting;

		public EndOfGameYieldInstruction()
		{
			GameEventSystem.Events.simpleGameFinished.AddListener(OnSimpleGameFinished, this);
			_keepWaiting = true;
		}

		private void OnSimpleGameFinished(SimpleGame simpleGame)
		{
			GameEventSystem.Events.simpleGameFinished.RemoveListener(OnSimpleGameFinished);
            _keepWaiting = false;
        }

		public override bool keepWaiting
		{
            get { return _keepWaiting; }
		}
	}

	private EndOfGameYieldInstruction workYield;

	private TimedAnimation? gestureAnimation;
    private bool startedGesture = false;

	public HeroSimpleGameState()
	{
    }

    protected override IEnumerator WaitForEndOfWork()
    {
        var character = _context.Character;

		myParam.timedAnimation.StartPlayOn(character);

        yield return workYield;

		yield return gestureAnimation != null ? gestureAnimation.Value.Stop(character) : myParam.timedAnimation.Stop(character);
    }

    public override void begin()
    {
		// It is created before base.begin, so each entry waits on a new instruction that has not
		// yet been released.
		workYield = new EndOfGameYieldInstruction();
        GameEventSystem.Events.onGestureProgress.AddListener(OnGestureProgress, this);

        base.begin();

        gestureAnimation = null;
    }

    public override void end()
    {
        GameEventSystem.Events.onGestureProgress.RemoveListener(OnGestureProgress);
    }

    void OnGestureProgress(BaseGesture gesture)
    {
        if (!gesture.heroAnimation.HasClip())
            return;

        var character = _context.Character;
        // Only the first qualifying event swaps animations; later events reuse the stored gesture
        // animation.
        if (gestureAnimation == null)
        {
            startedGesture = false;
            gestureAnimation = gesture.heroAnimation;
            _context.StartCoroutine(
                myParam.timedAnimation.Stop(
                    character,
                    () => {
                        if(gestureAnimation != null) gestureAnimation.Value.StartPlayOn(character);
                        // A time-driven gesture plays on its own, so progress is not fed to it.
                        startedGesture = (gesture.animationProgressType != GestureParameters.AnimationProgressType.Time);
                    })
            );
        }
        // startedGesture turns true only inside the stop callback, so progress that arrives before
        // the timed animation has stopped is skipped.
        if (startedGesture)
        {
            gestureAnimation.Value.SetAdvance(character, gesture.AnimProgess);
        }
    }
}
