/*
 * Clip asset for material property tracks. By default a clip drives one float parameter, "_Alpha",
 * at 0. Each playable is created from the template, and the clip supports clip-in and blending.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimelineMaterialPropertyBlockClip : PlayableAsset, ITimelineClipAsset {

	public TimelineMaterialPropertyBlockBehaviour template = new TimelineMaterialPropertyBlockBehaviour {
		parameters = new ELRENOR.MaterialParameter[] {
			new ELRENOR.MaterialParameter {
				name = "_Alpha",
				parameterType = ELRENOR.MaterialParameter.EPameterType.Float,
				floatValue = 0
			}
		}
	};

	public ClipCaps clipCaps {
		get { return ClipCaps.ClipIn | ClipCaps.Blending; }
	}

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) {
		return ScriptPlayable<TimelineMaterialPropertyBlockBehaviour>.Create (graph, template);
	}
}
