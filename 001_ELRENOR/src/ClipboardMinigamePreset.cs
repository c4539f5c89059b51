/*
 * Preset data for the clipboard mini-game: one PaperInfo per sheet, giving the number of check
 * nodes on that sheet.
 */
using System;
using System.Collections.Generic;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class ClipboardMinigamePreset : MiniGamePreset
{
    public List<PaperInfo> Papers;

    [Serializable]
    public class PaperInfo
    {
        public int NodeCount;
    }
}
