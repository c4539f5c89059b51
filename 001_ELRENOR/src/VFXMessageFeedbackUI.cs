/*
 * A feedback popup with text, particles and icons that reveal one after another. Init records the
 * start time and arms Update, which fires the disappear trigger once after
 * delayBeforeDisappearAnimation milliseconds; a left mouse press at any time stops the reveal and
 * destroys the popup with its canvas.
 */
using System.Collections;
using UnityEngine;
using ELRENOR;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;

public class VFXMessageFeedbackUI : VFXUI
{
    [SerializeField]
    public TextMeshProUGUI messageText;
    [SerializeField]
    public Animator myAnimator;
    [SerializeField]
    public ParticleSystem particleSystem;
    [SerializeField]
    private HorizontalLayoutGroup iconsGroup;
    [SerializeField]
    private List<Image> icons;
    [SerializeField]
    private GameObject unlockVFX;

    private int disappearTriggerHash;
    private float startTime;
    private bool update;
    [SerializeField]
    private float iconUnlockDelayTime = 0.5f;

    [Tooltip("in milliseconds")]
    public int delayBeforeDisappearAnimation = 1000;

    private bool useUnlockVFX;

    public override IEnumerator Init()
    {
        startTime = Time.time;
        disappearTriggerHash = Animator.StringToHash("disappear");
        update = true;
        return base.Init();
    }

    public void PlayParticles(int particleCount)
    {
        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();
        var e = particleSystem.emission;
        // particleCount becomes a constant emission rate per second, not a burst count.
        e.rateOverTime = new ParticleSystem.MinMaxCurve(particleCount);
    }

    public void Initialize(Sprite[] iconsSprites, bool useUnlockVFX)
    {
        SetIcons(iconsSprites);
        // Stored after the reveal coroutine starts, which is still in time because the coroutine
        // first waits a frame before reading it.
        this.useUnlockVFX = useUnlockVFX;
    }

    public void SetIcons(Sprite[] iconsSprites)
    {
        if (iconsSprites == null || iconsSprites.Length == 0)
        {
            return;
        }
        for (int i = 0; i < iconsSprites.Length; i++)
        {
            // Sprites past the number of icon images are not shown.
            if (i < icons.Count)
            {
                icons[i].gameObject.SetActive(true);
                icons[i].sprite = iconsSprites[i];
            }
        }

        StartCoroutine(ShowIconsCoroutine(iconsSprites.Length));
    }

    private IEnumerator ShowIconsCoroutine(int count)
    {
        yield return null;

        // With exactly three icons the layout group is switched off so it stops placing them, and
        // the middle icon is raised 75 units by hand.
        if (count == 3)
        {
            iconsGroup.enabled = false;
            var icon = icons[1].GetComponent<RectTransform>();

            icon.anchoredPosition = new Vector2(icon.anchoredPosition.x, icon.anchoredPosition.y + 75);
        }

        for (int i = 0; i < count; i++)
        {
            // With the default 0.5 s delay, three icons start animating 0.5, 1.0 and 1.5 s after
            // that first frame.
            yield return new WaitForSeconds(iconUnlockDelayTime);
            icons[i].gameObject.GetComponent<Animator>().enabled = true;

            if (useUnlockVFX && unlockVFX != null)
            {
                var vfx = Instantiate(unlockVFX);
                vfx.transform.SetParent(icons[i].gameObject.transform, false);
                vfx.GetComponent<RectTransform>().localPosition = Vector3.zero;
                vfx.transform.localScale = Vector3.one;
            }
        }
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            StopAllCoroutines();
            DestroyVFXAndCanvas();
        }

        if (!update)
        {
            return;
        }
        // Example: at 1000 ms the trigger fires on the first Update at least 1 s after Init;
        // clearing update makes it fire once.
        if (Time.time - startTime < delayBeforeDisappearAnimation / 1000f)
        {
            return;
        }
        myAnimator.SetTrigger(disappearTriggerHash);

        update = false;
    }
}
