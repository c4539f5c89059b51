using System.Collections;
using ELRENOR;
using UnityEngine;

/// <summary>
/// The character of one overlay dialog scene. It jumps from the screen edge into its place when
/// the dialog starts (the first character from the left, the others from the right) and plays
/// the animations the dialog steps give it.
/// </summary>
public class OverlayDialogCharacterScene : ELRENORMono
{
    public string Character;
    public Character Char;
    public FacialExpression.Settings DefaultFacialExpression;

    [SerializeField] private float shiftDistance = 10f;
    [SerializeField] private float shiftDuration = OverlayDialogPopup.OpenAnimationTime;

    private void OnEnable()
    {
        OverlayDialogManager.Instance.CurrentCharacters.Add(this);
    }

    private void OnDisable()
    {
        if (OverlayDialogManager.HasBeenInstantiated)
        {
            OverlayDialogManager.Instance.CurrentCharacters.Remove(this);
        }
    }

    public IEnumerator Shift(bool fromLeft)
    {
        Vector3 place = transformCached.position;
        Vector3 edge = place + (fromLeft ? Vector3.left : Vector3.right) * shiftDistance;

        for (float time = 0f; time < shiftDuration; time += Time.deltaTime)
        {
            transformCached.position = Vector3.Lerp(edge, place, time / shiftDuration);
            yield return null;
        }

        transformCached.position = place;
    }

    /// <summary>
    /// Stops the cinematic clips, so the character's Animator idles, and puts back the default face.
    /// </summary>
    public void ToIdle()
    {
        Char.ChangeCinematicAnimation(null, null);
        Char.SetCurrentFacialExpressionSettings(DefaultFacialExpression);
    }
}
