/*
 * A Timeline clip asset that passes its options list to the pause-animation behaviour it creates.
 * On the first CreatePlayable call, the clip also builds the behaviour's clip list from the legacy
 * fields. The list takes AnimationToPlay first, then each extraAnimations entry. It then sets
 * hasMigrated on the template, so later calls skip this step. The mixer on
 * PauseAnimationSetterTrack reads clips and options from whichever input it chooses.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Playables;
using UnityEngine.Timeline;

	[System.Serializable]
	public class PauseAnimationSetterClip : PlayableAsset, ITimelineClipAsset
	{
		[HideInInspector]
		public AnimationClip AnimationToPlay;
		[HideInInspector]
		public AnimationClip[] extraAnimations;

		public List<CineAnimClipInfo> options;
		public PauseAnimationSetterBehaviour template = new PauseAnimationSetterBehaviour ();

		public ClipCaps clipCaps
		{
			// Blending lets overlapping clips give the mixer fractional input weights.
			get { return ClipCaps.Blending; }
		}

		public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
		{
			template.options = options;
			var playable = ScriptPlayable<PauseAnimationSetterBehaviour>.Create (graph, template);
			var behaviour = playable.GetBehaviour ();
			behaviour.options = options;

			// Runs once per template: for example, one AnimationToPlay and two extras give clips
			// [main, extra0, extra1].
			if (!template.hasMigrated)
			{
				int totalClips = 0;
				if (AnimationToPlay != null)
					totalClips++;

				if (extraAnimations != null && extraAnimations.Length > 0)
					totalClips += extraAnimations.Length;

				template.clips = new List<AnimationClip> ();

				if (AnimationToPlay != null)
					template.clips.Add (AnimationToPlay);

				if (extraAnimations != null && extraAnimations.Length > 0)
					template.clips.AddRange (extraAnimations);

				behaviour.options = options;
				behaviour.clips = template.clips;
				template.hasMigrated = true;
			}

			return playable;
		}

		public override double duration
		{
			// A fixed default length of 0.2 seconds for newly placed clips.
			get { return 0.2f; }
		}
	}
