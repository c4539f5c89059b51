using System;
using System.Collections.Generic;

/// <summary>
/// One step of an overlay dialog: the text shown until the player taps, and the animations the
/// characters play meanwhile.
/// </summary>
[Serializable]
public class CharacterDialogStep
{
    public string Text;
    public List<DialogAnimation> DialogAnimations = new List<DialogAnimation>();
}
