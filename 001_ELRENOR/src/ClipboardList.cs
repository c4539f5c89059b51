/*
 * One paper sheet on the clipboard. Init shows only as many sign places as the page needs. FlyAway
 * plays the next-paper sound and enables the animator so the sheet's animation starts.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;

public class ClipboardList : MonoBehaviour
{

    [SerializeField]
    private Animator animator;
    public RectTransform Rect;

    public List<RectTransform> SignPlaces;

    public void Init(int signPlacesCount)
    {
        // An oversized count only logs an error; the loop still shows every place.
        if (signPlacesCount > SignPlaces.Count)
        {
            Debug.LogError("NodeCount for checklist is bigger than node places count!");
        }

        // For example, with 5 places and a count of 3, places 0 to 2 stay active and places 3 and
        // 4 are hidden.
        for (int i = 0; i < SignPlaces.Count; i++)
        {
            SignPlaces[i].gameObject.SetActive(i < signPlacesCount);
        }
    }

    public void FlyAway()
    {
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.OfficeNextPaperSFX,
                                      GameParameters.Instance.miniGameAMG);
        animator.enabled = true;
    }

}
