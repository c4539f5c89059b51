/*
 * Shows a localized location name, then closes itself on a timer. After stayTime it triggers the
 * rotate animation if an animator is set, waits timeBeforeClose, fades the camera and waits the
 * loader's fade time. It then runs the close callback and force-closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Playables;

public class NewLocationPopup : PopupBaseWindow
{
    [SerializeField] private TextMeshProUGUI unlockedText;
    [SerializeField] private Animator unlockedAnimator;
    [SerializeField] private TextMeshProUGUI locationNameText;
    [SerializeField] private float stayTime = 3f;
    [SerializeField] private float timeBeforeClose = 1f;

    private System.Action onClose;

    public void Init(Sprite locationSprite, string locationName, System.Action closeCallback)
    {
        locationNameText.text = Localization.Localize(locationName);
        // The callback is added with +=, so calling Init twice on the same popup stacks two
        // callbacks and starts a second close coroutine.
        onClose += closeCallback;
        StartCoroutine(CloseCoroutine());
    }

    private IEnumerator CloseCoroutine()
    {
        yield return new WaitForSeconds(stayTime);
        if (unlockedAnimator != null)
        {
            unlockedAnimator.SetTrigger("Rotate");
        }
        yield return new WaitForSeconds(timeBeforeClose);

        CameraGroup.Instance.FadeCamera(true, 0.5f);
        yield return new WaitForSeconds(InGameCinematicSceneLoader.FadeInTime);

        if (onClose != null)
        {
            onClose();
        }
        ForceClose();
    }
}
