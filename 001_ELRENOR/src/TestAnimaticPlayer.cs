using System;
using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// Plays the animatics (videos) of the story through a SplashScreenPlayer and reports them with
/// animaticStart, animaticEnd and animaticFinished.
/// </summary>
public class TestAnimaticPlayer : MonoBehaviour
{
    public class AnimaticEventData
    {
        public bool Skipped;
        public string Name;
    }

    [SerializeField]
    private SplashScreenPlayer player;

    public void PlayAnimatic(string animaticPath, Action onEnd, bool skipAllowed, AnimaticInfo animaticInfo)
    {
        StartCoroutine(PlayAnimatics(animaticPath, onEnd, skipAllowed, animaticInfo));
    }

    /// <summary>
    /// Ends once the animatic has played or been skipped, after calling onEnd.
    /// </summary>
    public IEnumerator PlayAnimatics(string animaticPath, Action onEnd, bool skipAllowed, AnimaticInfo animaticInfo)
    {
        bool finished = false;

        GameEventSystem.Events.animaticStart.Invoke();

        player.splashes = new[] { animaticPath };
        player.PlaySplashScreens(() => finished = true, skipAllowed);

        while (!finished)
        {
            yield return null;
        }

        GameEventSystem.Events.animaticEnd.Invoke();
        // When skipping is offered the player raises animaticFinished itself.
        if (!skipAllowed)
        {
            string animaticName = animaticInfo != null && !string.IsNullOrEmpty(animaticInfo.name) ? animaticInfo.name : animaticPath;
            GameEventSystem.Events.animaticFinished.Invoke(new AnimaticEventData { Skipped = false, Name = animaticName });
        }

        if (onEnd != null)
        {
            onEnd();
        }
    }
}
