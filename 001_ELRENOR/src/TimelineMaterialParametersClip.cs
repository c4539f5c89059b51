/*
 * Creates the playable for a material-parameter clip from its template. The mixer on
 * TimelineMaterialParametersTrack reads that template's parameter list.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// A class to handle timeline clips that modify material parameters
/// </summary>
[System.Serializable]
public class TimelineMaterialParametersClip : PlayableAsset, ITimelineClipAsset
{
    /// <summary>
    /// A new clip starts with one float parameter, _Alpha, set to 0.
    /// </summary>
    public TimelineMaterialParametersBehaviour template = new TimelineMaterialParametersBehaviour()
    {
        parameters = new ELRENOR.MaterialParameter[1]
        {
            new ELRENOR.MaterialParameter() { name = "_Alpha", parameterType = ELRENOR.MaterialParameter.EPameterType.Float, floatValue = 0f }
        }
    };

    #region ITimelineClipAsset implementation

    public ClipCaps clipCaps
    {
        // Blending gives overlapping clips fractional weights for the mixer to combine. ClipIn
        // allows a start offset.
        get { return ClipCaps.Blending | ClipCaps.ClipIn; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<TimelineMaterialParametersBehaviour>.Create (graph, template);
        return playable;
    }
    #endregion 
}
