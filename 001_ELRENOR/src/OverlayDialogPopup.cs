/*
 * Runs a dialog overlay. Init fades the camera, adds a name tag and additively loads a scene for
 * each listed character, then queues the dialog's steps and starts the characters' entrance. If an
 * EnvironmentChecker exists, it also places a background blur under it. Steps play one at a time
 * from the front of the queue: each starts its character animations, shows its text and waits for
 * FastForward before the next. When the queue empties, or SkipDialog is called, ClosePopup unloads
 * the character scenes, plays the close animation and resumes either the given playable director
 * or the cinematic scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using System.Linq;
using TMPro;

public class OverlayDialogPopup : PopupBaseWindow
{
    // There are two parts: 
    // 1. Characters appear and disappear (jump from screen edge into place or out of it. OverlayDialogCharacterScene.) 
    // 2. All animation and talking happens (sprites animations are triggered here) 

    public const float OpenAnimationTime = 0.3f;
    [SerializeField] private GameObject blurPrefab;
    [SerializeField] private float blurZPosition = -24f;
    [SerializeField] private Animator overlayAnimator;
    [SerializeField] private RectTransform characterNameRect;
    [SerializeField] private TextMeshProUGUI textArea;
    [SerializeField] private List<OverlayDialogPopup.OverlayUICharacter> uiCharacters;

    private List<CharacterDialogStep> dialogTimeline = new List<CharacterDialogStep>();
    private List<OverlayDialogCharacterScene> currentCharacters = new List<OverlayDialogCharacterScene>();
    /// <summary>
    /// Set by FastForward and cleared by DialogStep once seen, so one call advances exactly one
    /// step.
    /// </summary>
    private bool fastForward;
    private PlayableDirector currentPlayableDirector;
    private GameObject blur;
    private OverlayDialog dialog;

    public IEnumerator Init(OverlayDialog overlayDialog, PlayableDirector director = null)
    {
        CameraGroup.Instance.FadeCamera(false, OpenAnimationTime);

        // Character i needs uiCharacters[i] as its name panel anchor, so a dialog with more
        // characters than anchors stops here before any scene loads.
        if (overlayDialog.Characters.Count > uiCharacters.Count)
        {
            Debug.LogErrorFormat("You set too many initial characters for dialog = {0}. Maximun characters = {1} ", overlayDialog.Characters.Count, uiCharacters.Count);
            yield break;
        }

        for (int i = 0; i < overlayDialog.Characters.Count; i++)
        {
            var characterName = Instantiate(characterNameRect, uiCharacters[i].NamePanelAnchor);
            characterName.transform.localPosition = Vector3.zero;
            characterName.GetComponentInChildren<TextMeshProUGUI>().text = overlayDialog.Characters[i].Character.ToString();

            AsyncOperation ao = overlayDialog.Characters[i].Scene.Load(LoadSceneMode.Additive);
            yield return ao;
        }

        this.dialog = overlayDialog;
        currentPlayableDirector = director;
        dialogTimeline.AddRange(overlayDialog.DialogTimeline);

        characterNameRect.gameObject.SetActive(false);

        // Taken from the manager after all the scenes have loaded; DialogStep looks characters up
        // in this list.
        currentCharacters = OverlayDialogManager.Instance.CurrentCharacters;
        StartCoroutine(CharactersAppear());

        var envCheck = FindObjectOfType<EnvironmentChecker>();
        if (envCheck != null)
        {
            blur = Instantiate(blurPrefab);

            // The dialog's background sprite goes to the blur's own renderer and to the first
            // renderer found under its first child.
            if (overlayDialog.Background != null)
            {
                SpriteRenderer first = blur.GetComponent<SpriteRenderer>();
                SpriteRenderer second = blur.transform.GetChild(0).GetComponentInChildren<SpriteRenderer> ();


                first.sprite = overlayDialog.Background;
                second.sprite = overlayDialog.Background;
            }

            var blurTransform = blur.GetComponent<Transform>();
            blurTransform.SetParent(envCheck.transform);
            blurTransform.position = envCheck.transform.position + new Vector3(0, 0, blurZPosition);
        }
       
    }

    private IEnumerator CharactersAppear()
    {
        for (int i = 0; i < currentCharacters.Count; i++)
        {
            var character = OverlayDialogManager.Instance.CurrentCharacters[i];
            StartCoroutine(character.Shift(i == 0));
            character.ToIdle();
        }

        // The first step starts as soon as the entrance coroutines are launched, without waiting
        // for them to finish.
        NextDialogStep();
        yield return new WaitForMilliseconds(500);
    }

    private void NextDialogStep()
    {
        if (dialogTimeline.Count < 1)
        {
            StartCoroutine(ClosePopup());
            return;
        }

        // Taking the first remaining step keeps the order in which the dialog lists its steps.
        var dialogStepToPlay = dialogTimeline.First();
        dialogTimeline.Remove(dialogStepToPlay);
        StartCoroutine(DialogStep(dialogStepToPlay));
    }

    private IEnumerator DialogStep(CharacterDialogStep dialogStep)
    {
        foreach (var animInfo in dialogStep.DialogAnimations)
        {
            // Animation entries for characters that are not in the current list are skipped.
            var currentChar = currentCharacters.Find(o => o.Character == animInfo.Character);
            if (currentChar == null)
                continue;
            StartCoroutine(PlayCharacterAnimation(currentChar, animInfo));
        }

        textArea.text = dialogStep.Text;

        // Clearing the flag right after the wait keeps one FastForward call from skipping more
        // than this step.
        yield return new WaitUntil(() => fastForward);
        fastForward = false;

        NextDialogStep();
    }

    private IEnumerator PlayCharacterAnimation(OverlayDialogCharacterScene character, DialogAnimation info)
    {
        if (info.Clips.Count == 0)
        {
            Debug.LogError("There is no clips in overlay dialog");
            character.ToIdle();
            yield return null;
        }

        character.Char.ChangeCinematicAnimation(info.Clips, info.AnimClipOptions);

        if (info.MouthMoves > 0)
        {
            character.Char.EnableMouthMovement(info.MouthMoves);
        }

        // Without expression settings, the character goes back to its default expression, so an
        // earlier step's expression does not carry over.
        if (info.FacialExpressions != null)
        {
            character.Char.BlendInFacialExpressionSettings(info.FacialExpressions.settings);
        }
        else
        {
            character.Char.SetCurrentFacialExpressionSettings(character.DefaultFacialExpression);
        }
    }

    public void FastForward()
    {
        fastForward = true;
    }

    public void SkipDialog()
    {
        StartCoroutine(ClosePopup());
    }

    private IEnumerator ClosePopup()
    {
        CameraGroup.Instance.FadeCamera(true, OpenAnimationTime);
        yield return new WaitForMilliseconds(0);

        // Unload requests for the character scenes are not awaited. The popup blocker is raised
        // before the close animation, which gets OpenAnimationTime seconds before Close.
        Destroy(blur);

        var scenes = dialog.Characters;
        foreach (var scene in scenes)
        {
            SceneManager.UnloadSceneAsync(scene.Scene.path);
        }

        PopupManager.SetBlocker(true);

        overlayAnimator.SetBool("Close", true);
        yield return new WaitForSeconds(OpenAnimationTime);

        CameraGroup.Instance.FadeCamera(false, OpenAnimationTime);
        Close();

        // With a director, the timeline resumes and the overlay dialog event fires with true;
        // otherwise the cinematic scene is unpaused. Both paths then fire the freeze event with
        // false.
        if (currentPlayableDirector != null)
        {
            currentPlayableDirector.Resume();
            GameEventSystem.Events.overlayDialog.Invoke(true);
        }
        else
        {
            InGameCinematicSceneLoader.Instance.PauseSceneWithoutShift(false);
        }
        GameEventSystem.Events.freezeSceneOnOverlayDialog.Invoke(false);
    }

    [Serializable]
    private class OverlayUICharacter
    {
        public RectTransform NamePanelAnchor;
    }
}
