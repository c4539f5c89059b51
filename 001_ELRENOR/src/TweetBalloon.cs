/*
 * Dialog balloon with an inspector-set text offset; it fits itself to its text 0.05 s after being
 * enabled and is placed over characters.
 */
using UnityEngine;

public class TweetBalloon : DialogBalloon
{
    [SerializeField] Vector2 textOffset;

    protected override Vector2 TextOffset()
    {
        return textOffset;
    }

    protected override void OnEnable()
    {
        Invoke(nameof(FitToText), 0.05f);
        zPosition = zPositionEnum.overCharacter;
    }
}
