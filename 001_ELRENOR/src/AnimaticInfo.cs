using System;

/// <summary>
/// What an animatic reports about itself when it has been played.
/// </summary>
[Serializable]
public class AnimaticInfo
{
    /// <summary>
    /// Reported as the animatic's name in animaticFinished.
    /// </summary>
    public string name;
}
