/*
 * Hint balloon that pages through several texts. Each click shows the next queued text, and a
 * click with none left requests the close. Init repeats the parent's side selection and placement
 * but not its sort-order bump or pop sound. Before that, Init drops the first queued text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class TutorialMultiTextBalloon : TutorialHintBalloon
{

    /// <summary>
    /// Queue of pages. Init removes the first entry, and every SetText call removes the front
    /// entry, not only calls made on a click.
    /// </summary>
    [HideInInspector] public List<string> mutliHintBalloonTexts;
    [SerializeField] private Button clickButton;

    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", true)]
    [SerializeField] AudioMixerGroup audioMixerGroup;

    public override IEnumerator Init()
    {
        clickButton.onClick.AddListener(Clickpek);
        // An empty list skips the events and placement and goes straight to the base Init.
        if (mutliHintBalloonTexts.Count < 1)
        {
            Debug.LogErrorFormat("Multi balloon getting 0 strings");
            return base.Init();
        }

        // Dropping the first page means the first click shows the second one.
        mutliHintBalloonTexts.RemoveAt(0);
        GameEventSystem.Events.tutorialBalloonOpened.Invoke();

        GameEventSystem.Events.tutorialHintBalloonOpened.Invoke(hintButtonName);
        // Same side selection and placement as the parent's Init: keep the matching side, then
        // offset from the button's hint point by the anchor distance times Multiplier.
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

            var deltaX = Mathf.Abs(transform.position.x - info.AnchorRect.position.x);
            var deltaY = Mathf.Abs(transform.position.y - info.AnchorRect.position.y);

            var go = GameObject.Find(hintButtonName);
            if (go == null)
            {
                Debug.LogErrorFormat("Can't find button name = {0}", hintButtonName);
                return base.Init();
            }

            var tgb = go.GetComponent<TutorialGameButton>();
            var hintP = tgb.hintPoint.WorldPosition;
            transform.position = new Vector3(
                hintP.x + deltaX * info.Multiplier.x,
                hintP.y + deltaY * info.Multiplier.y,
                transform.position.z);

            LeanTween.alpha(info.Go.GetComponent<RectTransform>(), 1f, 0.5f).setDelay(0.5f);
        }

        BalloonAnimator.enabled = true;
        return base.Init();
    }

    /// <summary>
    /// E.g. pages [A, B, C]: Init drops A, the first click shows B and removes it, the second shows
    /// C, and the third requests the close and raises dialogSkipped.
    /// </summary>
    public void Clickpek()
    {
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.tutorialBalloonClick, audioMixerGroup);
        if (mutliHintBalloonTexts.Count > 0)
        {
            SetText(mutliHintBalloonTexts[0]);
        }
        else
        {
            GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
            GameEventSystem.Events.dialogSkipped.Invoke();
        }
    }

    public override void SetText(string textValue)
    {
        // Shows the text, then consumes the front page; this matches the queue only when the text
        // passed in is that front page, as Clickpek does.
        textLineLimitFitter.SetText(textValue);
        if (mutliHintBalloonTexts.Count > 0)
        {
            mutliHintBalloonTexts.RemoveAt(0);
        }
    }

    public override void Close(bool isForced = false)
    {
        // As in the parent, only unforced closes raise the events and destroy the object after one
        // second.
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
}
