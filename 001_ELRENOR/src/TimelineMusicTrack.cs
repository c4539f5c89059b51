/*
 * Track for TimelineMusicClip clips, using the default TrackAsset mixer.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using ELRENOR;

[TrackColor(1.000f, 0.000f, 0.000f)]
[TrackClipType(typeof(TimelineMusicClip))]
public class TimelineMusicTrack : TrackAsset
{
}
