using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One overlay dialog: the characters taking part, each in its own scene that OverlayDialogPopup
/// loads additively, the background put on the blur, and the steps played in order.
/// </summary>
public class OverlayDialog : ScriptableObject
{
    public Sprite Background;
    public List<OverlayDialog.DialogCharacter> Characters = new List<OverlayDialog.DialogCharacter>();
    public List<CharacterDialogStep> DialogTimeline = new List<CharacterDialogStep>();

    /// <summary>
    /// Character is the name shown on the character's name panel and the one the steps' animations
    /// and the scene's OverlayDialogCharacterScene are matched by.
    /// </summary>
    [Serializable]
    public class DialogCharacter
    {
        public string Character;
        public ScenePath Scene;
    }
}
