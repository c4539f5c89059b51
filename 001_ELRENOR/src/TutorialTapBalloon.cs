/*
 * Hint balloon dismissed by a single tap. Init wires the button to Clickpek, and a click requests
 * the hint's close, raises dialogSkipped and plays the click sound.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class TutorialTapBalloon : TutorialHintBalloon
{
    [SerializeField] private Button button;

    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", true)] [SerializeField]
    protected AudioMixerGroup audioMixerGroup;

    public override IEnumerator Init()
    {
        button.onClick.AddListener(Clickpek);
        return base.Init();
    }


    public void Clickpek()
    {
        GameEventSystem.Events.tutorialHintCloseRequest.Invoke();
        GameEventSystem.Events.dialogSkipped.Invoke();
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.tutorialBalloonClick, audioMixerGroup);
    }
}
