/*
 * Drives a click-to-continue prompt's animator from game events. It plays show when a dialog
 * appears, hide when a dialog is skipped and reset when a cinematic is skipped. While a dialog
 * waits, the screen follows the system sleep setting, and after a skip it is kept awake. Listeners
 * are added in Start and removed in OnDestroy.
 */
using static ELRENOR.GameEventSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ClickToContinue : MonoBehaviour
{
    Animator animator;
    static readonly int hideTrigger = Animator.StringToHash("hide");
    static readonly int showTrigger = Animator.StringToHash("show");
    static readonly int resetTrigger = Animator.StringToHash("reset");

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        using (this.Context()) {
            var E = Events;
            E.dialogSkipped.AddListener(OnDialogSkipped);
            E.cinematicSkipped.AddListener(OnCinematicSkipped);
            E.dialogShown.AddListener(OnDialogShown);
        }
    }

    void OnDialogShown()
    {
        if(gameObject.activeInHierarchy){
            // The other two triggers are reset first, so that a stale trigger left pending cannot
            // fire after show.
            animator.ResetTrigger(resetTrigger);
            animator.ResetTrigger(hideTrigger);
            animator.SetTrigger(showTrigger);
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void OnCinematicSkipped()
    {
        animator.ResetTrigger(showTrigger);
        animator.ResetTrigger(hideTrigger);
        animator.SetTrigger(resetTrigger);
    }

    void OnDialogSkipped()
    {
        if(gameObject.activeInHierarchy)
        {
            animator.ResetTrigger(resetTrigger);
            animator.ResetTrigger(showTrigger);
            animator.SetTrigger(hideTrigger);
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void OnDestroy()
    {
        this.UnregisterFromAllEvents();
    }
}
