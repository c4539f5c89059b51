/*
 * Track whose clips set material properties on a bound GameObject. Bind is called by
 * DirectorController.RebindTracks for custom tracks and sets the director's binding for this track
 * to the given object. The mixer is a TimelineMaterialPropertyBlockMixerBehaviour with one input
 * per clip.
 */
using UnityEngine;
using TrackColorAttribute = UnityEngine.Timeline.TrackColorAttribute;
using TrackClipTypeAttribute = UnityEngine.Timeline.TrackClipTypeAttribute;
using TrackBindingTypeAttribute = UnityEngine.Timeline.TrackBindingTypeAttribute;
using UnityEngine.Playables;

[TrackColor (1, 0, 0)]
[TrackClipType (typeof (TimelineMaterialPropertyBlockClip))]
[TrackBindingType (typeof (GameObject))]
public class TimelineMaterialPropertyBlockTrack : CustomTrack {
	public override void Bind(GameObject objectToBind, PlayableDirector director) {
		director.SetGenericBinding (this, objectToBind);
	}

	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) {
		return ScriptPlayable<TimelineMaterialPropertyBlockMixerBehaviour>.Create (graph, inputCount);
	}
}
