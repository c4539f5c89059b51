/*
 * Text balloon that sizes itself to its text and places a pointer sprite beneath it. SetText
 * writes the text and calls FitToText, which measures the laid-out characters, resizes the balloon
 * rect and then calls RecenterOnPointer. RecenterOnPointer positions the pointer and sets pivots
 * from bubbleOffset. SetPointer picks the left, right or center sprite using the same offset and
 * the shared BalloonParameters ranges. Enabling the balloon schedules another fit after a short
 * delay and raises dialogShown when pausesGame is set.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using DG.Tweening;

public class DialogBalloon : Balloon
{
    //------------------VARIABLES-------------------
    
    #region public Variables

    public enum eTypeOfDialog
    {
        balloon,
        subtitle
    }
    
    [SerializeField] public Image pointerImage;
    [Range(-1.5f, 1.5f)] public float bubbleOffset = 0f;
    [HideInInspector] public bool isCoinRewarded = false;
    [SerializeField] public TextMeshProUGUI dialogText;
    [SerializeField] public RectTransform textRect;
    [SerializeField] public RectTransform sizeFitter;
    [SerializeField] public RectTransform balloonRect;
    [SerializeField] public Vector2 balloonMargins;
    [HideInInspector] public bool pausesGame = true;
    
    #endregion
    
    //-----------------------USER METHODS---------------------
    

    public override IEnumerator Init()
    {
        if (sizeFitter)
        {
            // Widens the fitter to the configured maxWidth before any text is measured.
            sizeFitter.sizeDelta = new Vector2(BalloonManager.Instance.Parameters.maxWidth, sizeFitter.rect.height);
        }
        
        return base.Init();
    }

    public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
    {
        // must have nothing
    }
    
    
    internal float BubbleYOffset = 0;


    public virtual void SetText(string textValue)
    {
        dialogText.text = textValue;
        FitToText();
    }

    public virtual void FitToText()
    {
        dialogText.ForceMeshUpdate();
        float x = 0;

        // x becomes the rightmost bottom-right corner among all laid-out characters.
        foreach (var caracter in dialogText.textInfo.characterInfo)
        {
            x = Mathf.Max(caracter.bottomRight.x, x);
        }

        // Example: a fitter width of 300 and a rightmost x of 50 give w = 150 + 50 = 200. With a
        // text rect width of 300, offet is 100, so the fitter moves 50 along x.
        float w = sizeFitter.sizeDelta.x / 2f + x;
        w = Mathf.Min(w, textRect.sizeDelta.x);
        float offet = textRect.sizeDelta.x - w;
        // Text that is only "!" once spaces are removed gets font size 100 and a fixed width of
        // 120. The fitter offset was already computed from the earlier w.
        if (dialogText.text != null && dialogText.text.Replace(" ", string.Empty) == "!")
        {
            dialogText.fontSize = 100;
            w = 120f;
        }

        sizeFitter.anchoredPosition =
            new Vector2(offet / 2f, sizeFitter.anchoredPosition.y) + TextOffset();
        balloonRect.sizeDelta = new Vector2(w , textRect.sizeDelta.y) + balloonMargins;

        RecenterOnPointer();
    }

    public void Flip()
    {
        // Mirrors the whole canvas vertically, then mirrors the text back so it still reads
        // upright. Needs parentCanvas to be set.
        parentCanvas.transform.localScale = new Vector3(parentCanvas.transform.localScale.x,-parentCanvas.transform.localScale.y,parentCanvas.transform.localScale.z);
        textRect.localScale = new Vector3(textRect.localScale.x,-textRect.localScale.y,textRect.localScale.z);

    }

    protected virtual Vector2 TextOffset()
    {
        return Vector2.zero;
    }

    #region Pointer
    
    private RectTransform _parentRect;

    public RectTransform ParentRect
    {
        get
        {
            if (_parentRect == null)
                _parentRect = parentCanvas ? parentCanvas.GetComponent<RectTransform>() : null;

            return _parentRect;
        }
    }
    
    private BalloonParameters.BalloonPointer _pointer;


    public void SetPointer(BalloonParameters.BalloonPointer pointer)
    {
        if (!pointerImage)
            return;
        
        _pointer = pointer;

        Sprite imageToUse;
        
        // An offset below the center range uses the right sprite, above it the left sprite, and
        // inside it the center sprite.
        if (bubbleOffset < BalloonManager.Instance.Parameters.minMaxCenterPointerOffset.rangeStart)
        {
            imageToUse = pointer.rightSprite;
        }
        else if (bubbleOffset > BalloonManager.Instance.Parameters.minMaxCenterPointerOffset.rangeEnd)
        {
            imageToUse = pointer.leftSprite;
        }
        else
        {
            imageToUse = pointer.centerSprite;
        }
        
        pointerImage.sprite = imageToUse;
        pointerImage.SetNativeSize();
    }
    
    public BalloonParameters.BalloonPointer GetPointer()
    {
        return _pointer;
    }

    protected virtual float GetPointerHeight()
    {
        return _pointer.spriteHeight;
    }

    

    protected bool offsetSetup = false;
    protected Vector2 originalPosition;

    private void RecenterOnPointer()
    {
        var bubbleRect = GetComponent<RectTransform>();
        
        if (pointerImage && ParentRect!= null)
        {
            // Pointer x is the parent width times bubbleOffset, clamped to minMaxPointerOffset.
            pointerImage.rectTransform.anchoredPosition = new Vector2(
                ParentRect.sizeDelta.x * Mathf.Clamp(bubbleOffset,
                    BalloonManager.Instance.Parameters.minMaxPointerOffset.rangeStart,
                    BalloonManager.Instance.Parameters.minMaxPointerOffset.rangeEnd),
                pointerImage.rectTransform.anchoredPosition.y);
            
            float pointerHeigth =  GetPointerHeight();
            
            float halfBubbleAndPointerHeight = pointerHeigth + balloonRect.sizeDelta.y / 2f;
            float pointerBalloonPivotY = 0.5f -  halfBubbleAndPointerHeight / ParentRect.sizeDelta.y;

            ParentRect.pivot = new Vector2(bubbleOffset + 0.5f, pointerBalloonPivotY);
            // This assignment replaces the one above, so the parent pivot ends at bottom center.
            ParentRect.pivot = new Vector2(0.5f, 0);

            bubbleRect.sizeDelta = new Vector2(balloonRect.sizeDelta.x,balloonRect.sizeDelta.y + pointerHeigth);
            // The pivot follows the pointer. A pointer at x 50 on a width of 200 gives a pivot x
            // of 0.75.
            bubbleRect.pivot = new Vector2(0.5f + (pointerImage.rectTransform.anchoredPosition.x / bubbleRect.sizeDelta.x), 0);
        }
        else if (!offsetSetup)
        {
            originalPosition = bubbleRect.position;
            offsetSetup = true;
        }
    }

    public void SETBALLOONPOSITION()
    {
        // An offset of zero leaves the position alone. Otherwise y is set to originalPosition.y
        // plus the offset, and originalPosition is only recorded on the no-pointer path.
        if(BubbleYOffset == 0) return;
        var bubbleRect = GetComponent<RectTransform>();
        bubbleRect.position = new Vector3(bubbleRect.position.x, originalPosition.y+ BubbleYOffset, bubbleRect.position.z);
    }
 
    #endregion

    protected virtual void OnEnable()
    {
        // Calls FitToText by name 0.05 seconds after enabling, so it measures the text again after
        // the first layout.
        Invoke("FitToText",0.05f);
        if (pausesGame)
        {
            GameEventSystem.Events.dialogShown.Invoke();
        }
    }

    public void SetOffset(float offset)
    {
        bubbleOffset = offset;
        RecenterOnPointer();
    }
}
