using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// Data that can be played from gameplay: an objective summons it through
/// CineDirectorController.SummonEventPlayable, and its timeline then plays over the running level.
/// </summary>
public class PlayableScriptableObject : ScriptableObject
{
    [SerializeField]
    public TimelineAsset playable;

    /// <summary>
    /// With no timeline set nothing plays.
    /// </summary>
    public virtual void SummonPlayable()
    {
        if (playable)
        {
            CineDirectorController.Instance.SetupForPlayFromGamePlay(playable);
        }
    }
}
