/*
 * Plays its SFX once, when the clip starts in play mode, on the timeline mixer group from
 * GameParameters. The playing flag blocks replays. For looping sounds, the first pause with zero
 * weight stops the sound, and the played flag keeps that stop from happening twice.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;

	[System.Serializable]
	public class TimeLineSFXBehaviour : PlayableBehaviour {

        public SFX sfx;
        private bool playing = false;
        private bool played = false;

		public override void OnBehaviourPlay (Playable playable, FrameData info)
		{
            if (!Application.isPlaying)
                return;

            if (playing)
                return;

            playing = true;
            SFXSingletonPlayer.StaticPlay(sfx,ScriptableObjectSingleton<GameParameters>.Instance.timelineSFXAMG);
        }

		public override void OnBehaviourPause (Playable playable, FrameData info)
		{
            if (!sfx.GetLoop())
                return;

            if (!playing)
                return;

            if (played)
                return;

            // A positive weight means the clip is still blending, so the loop keeps playing.
            if (info.weight > 0)
                return;

            played = true;
            SFXSingletonPlayer.StaticStop(sfx);
        }
	}
