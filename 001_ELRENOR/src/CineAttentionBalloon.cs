/*
 * Dialog balloon whose SetText and FitToText do nothing, so its text and size stay as authored.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using TMPro;

public class CineAttentionBalloon : DialogBalloon
{
    public override void SetText(string text)
    {
    }
    
    public override void FitToText()
    {
    }
}
