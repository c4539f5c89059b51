/*
 * Singleton settings asset for the splash sequence: a background drawn as either a sprite or a
 * flat color, whether tapping skips, and an ordered list of splashes, each with sprite, duration,
 * zoom, layout and background color.
 */
using UnityEngine;
using System.Collections.Generic;
using ELRENOR;

[System.Serializable]
public class SplashScreenParameters : ScriptableObjectSingleton<SplashScreenParameters>
{
    public enum eSplashScreenBackgroundType
    {
        sprite,
        color
    }

    public eSplashScreenBackgroundType backgroundType;
    public Color backgroundColor;
    public Sprite backgroundSprite;

    public bool canTapToSkip;

    public List<Splash> splashs;

    public enum eSplashScreenImageMode
    {
        fullscreen,
        centered
    }

    [System.Serializable]
    public class Splash
    {
        public Sprite sprite;
        public float duration;
        public float zoom;
        public eSplashScreenImageMode imageMode;
        public Color backgroundColor;
    }
}
