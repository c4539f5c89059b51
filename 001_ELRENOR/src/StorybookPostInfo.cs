using System;
using ELRENOR;

/// <summary>
/// A Storybook post: the hero's status text for the reputation tier at SmcIndex. The post is
/// unlocked once that tier is completed.
/// </summary>
[Serializable]
public class StorybookPostInfo
{
    public int SmcIndex;
    public string EllaPostLocKey;
    public string LocalizedEllaPost => Localization.Localize(EllaPostLocKey);

    public bool Unlocked { get; set; }
}
