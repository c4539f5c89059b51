/*
 * When autoDisappear is set, Init schedules the Disappear trigger delayBeforeDisappearAnimation
 * milliseconds later (0.25 s by default); MakeDisappear fires it at once. The trigger hash is
 * computed once for the type.
 */
using System.Collections;
using UnityEngine;
using ELRENOR;
using UnityEngine.UI;
using TMPro;

public class VFXSimpleText : VFXUI
{
    public TextMeshProUGUI messageText;
    [SerializeField]
    public Animator myAnimator;

    protected static int disappearTriggerHash = Animator.StringToHash("Disappear");

    [Tooltip("in milliseconds")]
    public int delayBeforeDisappearAnimation = 250;

    public bool autoDisappear = true;

    public override IEnumerator Init()
    {
        if (autoDisappear)
            StartCoroutine(AutoDisappear());
        return base.Init();
    }

    protected IEnumerator AutoDisappear()
    {
        yield return new WaitForSeconds(delayBeforeDisappearAnimation / 1000f);

        MakeDisappear();
    }

    public void SetText(string text)
    {
        messageText.text = text;
    }

    public void MakeDisappear()
    {
        myAnimator.SetTrigger(disappearTriggerHash);
    }

}
