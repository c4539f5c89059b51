/*
 * Tutorial hint balloon placed next to the scene object named by hintButtonName. Init raises the
 * canvas sort order, plays a pop sound and announces the hint. When several side variants exist,
 * it keeps only the one that matches Side and moves itself to the button's hint point, offset by
 * its distance to that side's anchor. Close triggers the close animation and, for unforced closes,
 * raises the closing events and destroys the object one second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHintBalloon : DialogBalloon
{
    /// <summary>
    /// Looked up with GameObject.Find, so it must name a scene object that carries a
    /// TutorialGameButton.
    /// </summary>
    [HideInInspector] public string hintButtonName;

    [System.Serializable]
    public class TutorialSideInfo
    {
        public TutorialBalloonSide Side;
        public RectTransform AnchorRect;
        public GameObject Go;
        /// <summary>
        /// Scales the anchor distance per axis, e.g. (-1, 1) puts the balloon left of and above the
        /// hint point.
        /// </summary>
        public Vector2 Multiplier;
    }

    [SerializeField] protected List<TutorialSideInfo> sideInfo;
    [SerializeField] protected TextLineLimitFitter textLineLimitFitter;
    /// <summary>
    /// The side to keep; it must match an entry in sideInfo when sideInfo has more than one.
    /// </summary>
    internal TutorialBalloonSide Side;

    /// <summary>
    /// Does its setup synchronously, then returns the base Init enumerator for the caller to run.
    /// </summary>
    public override IEnumerator Init()
    {
        parentCanvas.sortingOrder++;
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.simpleGamePopsSFX, GameParameters.Instance.stationAMG);
        GameEventSystem.Events.tutorialBalloonOpened.Invoke();

        GameEventSystem.Events.tutorialHintBalloonOpened.Invoke(hintButtonName);
        // With one side entry or none, nothing is hidden or moved.
        if (sideInfo.Count > 1)
        {
            TutorialSideInfo info = null;
            foreach (var sideInfo in sideInfo)
            {
                if (sideInfo.Side == Side)
                {
                    info = sideInfo;
                }
                else
                {
                    sideInfo.Go.SetActive(false);
                }
            }

            if (info == null)
            {
                Debug.LogErrorFormat("Can't find this side {0}", Side);
            }

            // The distances are absolute, so the direction comes only from Multiplier. E.g.
            // balloon x 5, anchor x 3, hint x 10 and multiplier -1 give a new x of 8.
            var deltaX = Mathf.Abs(transform.position.x - info.AnchorRect.position.x);
            var deltaY = Mathf.Abs(transform.position.y - info.AnchorRect.position.y);

            var go = GameObject.Find(hintButtonName);
            if (go == null)
            {
                Debug.LogErrorFormat("Can't find button name = {0}", hintButtonName);
                return base.Init();
            }

            var tgb = go.GetComponent<TutorialGameButton>();
            Vector3 hintP = tgb.hintPoint.WorldPosition;
            transform.position = new Vector3(
                hintP.x + deltaX * info.Multiplier.x,
                hintP.y + deltaY * info.Multiplier.y,
                transform.position.z);

            // The kept side's graphic fades to full alpha over 0.5 s after a 0.5 s delay.
            LeanTween.alpha(info.Go.GetComponent<RectTransform>(), 1f, 0.5f).setDelay(0.5f);
        }

        // The animator is enabled only after any repositioning.
        BalloonAnimator.enabled = true;
        return base.Init();
    }

    public override void SetText(string textValue)
    {
        // Text goes through the line-limit fitter.
        textLineLimitFitter.SetText(textValue);
    }

    void OnDestroy()
    {
    }

    public override void Close(bool isForced = false)
    {
        // The base close runs even when the close is forced; only unforced closes raise the events
        // and schedule destruction.
        BalloonAnimator.SetTrigger("Close");
        base.Close(isForced);
        if (!isForced)
        {
            GameEventSystem.Events.tutorialBalloonClosed.Invoke();
            GameEventSystem.Events.overlayDialog.Invoke(true);
            if (this && gameObject)
            {
                // destroy only if we really want to close it
                // if someone call a close on a destroyed gameobject
                // he must destroy stuff
                Destroy(gameObject, 1f);
            }
        }
    }

    IEnumerator ScoreHearts()
    {
        for (int increment = 0; increment < GameParameters.Instance.HeartsForTutorialPopup; increment++)
        {
            VFXManager.Instance.PopHeartFromPositionToScore(false, transform.localPosition);
            ScoreSystem.Instance.IncreaseScore(GameParameters.Instance.ScorePerCleanStation);

            yield return new WaitForMilliseconds(GameParameters.Instance.oneHeartCheckoutDuration);
        }
    }
}
