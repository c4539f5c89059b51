/*
 * Shows one heart of a mood gauge with three stacked images: a background, a base sprite, and a
 * filled image whose fillAmount shows partial fill. Selecting a heart scales all three images up
 * and swaps the base sprite, and deselecting it stops any blinking. Fill changes the fill level
 * unless the heart is golden. A blink coroutine swaps between two sprites for a configured total
 * time. Other helpers reorder sibling order so selected hearts draw above unselected ones, or move
 * the images under this object's parent while keeping their on-screen offset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ELRENOR;

public class HeartUI : ELRENORMono
{
    public Sprite bgHeartSprite;
    public Sprite regularHeart;
    public Sprite goldHeart;
    public Sprite emptyHeart;
    public Sprite blink_1;
    public Sprite blink_2;
    
    [Tooltip("Size of the heart currently dropping.")]
    public float selectedHeartScale = 2f;

    [Space(6f)]
    [SerializeField] protected Image filledHeart;
    [SerializeField] protected Image baseHeart;
    [SerializeField] protected Image bgHeart;
    protected float currentFillAmount;
    public bool currentlySelected;

    Coroutine blinkCoroutine;
    bool isBlinking;
    bool golden;

    int index;
    int totalHearts;
    RectTransform _rectTransform;

    void OnEnable()
    {
        // -1 lies outside the 0 to 1 fill range, so Fill's equality check does not match it.
        currentFillAmount = -1f;
        currentlySelected = false;
        filledHeart.enabled = currentlySelected;
        baseHeart.enabled = !currentlySelected;

        _rectTransform = GetComponent<RectTransform>();
    }

    public void FadeOut(float duration = 0.5f) {
        baseHeart.DOFade(0f, duration);
        filledHeart.DOFade(0f, duration);
        bgHeart.DOFade(0f, duration);
    }
    public void SetIndex(int p_index, int p_totalHearts) {
        index = p_index;
        totalHearts = p_totalHearts;
	}
	
    public void ChangeTransformParent()
    {

        StartCoroutine(Reposition(filledHeart));
        StartCoroutine(Reposition(baseHeart));
        StartCoroutine(Reposition(bgHeart));
    }


    public void DestroyAttachedSprites()
    {
        Destroy(filledHeart.gameObject);
        Destroy(baseHeart.gameObject);
        Destroy(bgHeart.gameObject);
    }

    /// <summary>
    /// SetParent keeps the world position during the reparent. One frame later the anchored
    /// position is set to the image's offset inside the heart plus the heart's own offset. For
    /// example, an image at (0, 5) inside a heart at (100, 0) ends at (100, 5).
    /// </summary>
    IEnumerator Reposition(Image theImage)
    {
        Vector2 originalPosition = theImage.rectTransform.anchoredPosition;
        theImage.transform.SetParent(transform.parent);
        
        yield return new WaitForEndOfFrame();
        theImage.rectTransform.anchoredPosition = originalPosition + _rectTransform.anchoredPosition;
    }

    /// <summary>
    /// Golden hearts ignore fill changes. Zero swaps only the base sprite to empty and leaves
    /// fillAmount as it was. Exactly 1 fills the image and shows the regular base sprite, or the
    /// empty sprite while selected. Values in between change only fillAmount.
    /// </summary>
    public void Fill(float percentage)
    {

        if (currentFillAmount == percentage || golden)
        {
            return;
        }
        if (percentage.IsZero())
        {
            baseHeart.sprite = emptyHeart;
        } else if (percentage == 1f)
        {
            filledHeart.fillAmount = 1f;

            if(!currentlySelected)
                baseHeart.sprite = regularHeart;
            else
                baseHeart.sprite = emptyHeart;
        }
        else
        {
            filledHeart.fillAmount = percentage;
        }

    }

    /// <summary>
    /// Returns false and does nothing when the state is unchanged. Selecting sets the base sprite
    /// to gold or empty and shows the filled image unless the heart is golden. Deselecting stops
    /// blinking and hides the filled image.
    /// </summary>
    public bool SetSelected(bool selected)
    {
        if (currentlySelected == selected)
            return false;
        
        currentlySelected = selected;

        SetScaleUp(selected);
        
        if(currentlySelected)
            baseHeart.sprite = golden ? goldHeart : emptyHeart;
        
        else
        {
            StopBlinking();
        }
        
        filledHeart.enabled = currentlySelected && !golden;
        
        return true;
    }

    /// <summary>
    /// Each call moves its image to index 0. Because filled goes last, the order becomes filled
    /// then base, and base draws over filled.
    /// </summary>
    public void MoveHeartAtBottomIfUnselected()
    {
        if (!currentlySelected)
        {
            baseHeart.transform.SetAsFirstSibling();
            filledHeart.transform.SetAsFirstSibling();
        }
    }

    public void MoveBGAtBottomIfUnselected()
    {
        if (!currentlySelected)
        {
            bgHeart.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// The final order is bg, base, filled, so the filled image draws on top.
    /// </summary>
    public void MoveHeartAtTopIfSelected()
    {
        if (currentlySelected)
        {
            bgHeart.transform.SetAsLastSibling();
            baseHeart.transform.SetAsLastSibling();
            filledHeart.transform.SetAsLastSibling();
        }

    }

    public void SetScaleUp(bool selected)
    {
        bgHeart.transform.localScale = selected ? Vector3.one * selectedHeartScale : Vector3.one;
        baseHeart.transform.localScale = selected ? Vector3.one * selectedHeartScale : Vector3.one;
        filledHeart.transform.localScale = selected ? Vector3.one * selectedHeartScale : Vector3.one;
    }

    public void StartBlinking()
    {
        if (!isBlinking)
        {
            blinkCoroutine = StartCoroutine(Blink());
            isBlinking = true;
        }
    }

    /// <summary>
    /// The loop adds two flashes per cycle until the total is reached. With a flash of 100 and a
    /// total of 500, it runs cycles at 0, 200 and 400, which takes 600 in all. It ends on blink_2
    /// with isBlinking still true, so StartBlinking does nothing until StopBlinking runs.
    /// </summary>
    IEnumerator Blink()
    {
        baseHeart.enabled = true;
        
        int totalWait = 0;

        int blinkTime = ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkFlashDuration;
        int totalDuration = ScriptableObjectSingleton<GameParameters>.Instance.heartBlinkTimeDuration;
        
        while (totalWait < totalDuration)
        {
            baseHeart.sprite = blink_1;
            yield return new WaitForDurationInLevel(blinkTime);
            baseHeart.sprite = blink_2;
            yield return new WaitForDurationInLevel(blinkTime);
            totalWait += blinkTime * 2;
        }
    }

    public void StopBlinking()
    {
        if (isBlinking)
        {
            StopCoroutine(blinkCoroutine);
            // On stop the base sprite becomes bgHeartSprite, not the regular or empty heart.
            baseHeart.sprite = bgHeartSprite;
            isBlinking = false;
        }
    }
    
    public bool IsSelected()
    {
        return currentlySelected && !golden;
    }

    public void SetVisible(bool visible)
    {
        filledHeart.enabled = visible;
        baseHeart.enabled = visible;
        bgHeart.enabled = visible;
    }

    /// <summary>
    /// Once golden, Fill returns early and IsSelected reports false even while the heart is
    /// selected.
    /// </summary>
    public void SetGolden(bool p_golden)
    {
        golden = p_golden;
        baseHeart.sprite = golden ? goldHeart : regularHeart;
    }

    public Rect GetSizeRect()
    {
        return filledHeart.rectTransform.rect;
    }
}
