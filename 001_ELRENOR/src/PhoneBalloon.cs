/*
 * A chat-style balloon for phone dialogs that sizes itself to its text and places a pointer along
 * its parent. SetText writes the text and starts FitToText, which waits a frame after a mesh
 * update, sets the balloon height from the text rect and recenters the pointer. SetPointer picks a
 * left, right or center pointer sprite from bubbleOffset, while RecenterOnPointer and SetOffset
 * move the pointer horizontally. Enabling the balloon raises dialogShown.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhoneBalloon : Balloon
{

	public enum eTypeOfDialog
	{
		normal,
		sendText,
		receiveText,
		subtitle
	}
    public Image pointerImage;
    /// <summary>
    /// Fraction of the parent's width where the pointer sits; it also decides which pointer sprite
    /// SetPointer uses.
    /// </summary>
    [Range(-1.5f, 1.5f)] public float bubbleOffset;

    [SerializeField] public TextMeshProUGUI captionText;
    [SerializeField] public TextMeshProUGUI dialogText;
    [SerializeField] public RectTransform textRect;
    [SerializeField] public RectTransform sizeFitter;
    [SerializeField] public RectTransform balloonRect;
    [SerializeField] public Vector2 balloonMargins;

    [SerializeField] public Color phoneSendBGColor;
    [SerializeField] public Color phoneSendTextColor;
    [SerializeField] public Color phoneReceiveBGColor;
    [SerializeField] public Color phoneReceiveTextColor;
    [SerializeField]
    public Animator thinkingDotsAnimator;

	public enum PhoneBalloonType
	{
		Sender 		= 0,
		Reciver 	= 1
	}    

	#region Privates
	private BalloonParameters.BalloonPointer _pointer = default;
    public Vector2 BalloonSize => balloonRect.sizeDelta;
	protected RectTransform _parentRect = default;
	#endregion

	#region Proprietes
	#endregion

	#region Unity Functions
	#endregion

	#region Inits
	public override IEnumerator Init() 
	{
		return base.Init();
    }

    //Recolor balloon for phone
    public void SetColorsForPhone(eTypeOfDialog dialogType = eTypeOfDialog.receiveText)
    {
       // Every Image and text under the balloon is recolored, including the pointer and the
       // caption.
       foreach (var img in gameObject.GetComponentsInChildren<Image>())
       {
           // Only receiveText uses the receive colors; sendText, normal and subtitle all take the
           // send colors.
           if(dialogType == eTypeOfDialog.receiveText)
           {
               img.color = phoneReceiveBGColor;
           }
           else if(dialogType == eTypeOfDialog.sendText)
           {
               img.color = phoneSendBGColor;
           }
           else
           {
               img.color = phoneSendBGColor;
           }
       }

        foreach (var img in gameObject.GetComponentsInChildren<TextMeshProUGUI>())
        {
            if(dialogType == eTypeOfDialog.receiveText)
            {
                img.color = phoneReceiveTextColor;
            }
            else if(dialogType == eTypeOfDialog.sendText)
            {
                img.color = phoneSendTextColor;
            }
            else
            {
                img.color = phoneSendTextColor;
            }
        }
    }
    #endregion
	#region Setters

	public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
	{
		//Do Nothing
	}
    public void SetText(string textValue)
    {
        dialogText.text = textValue;

        StartCoroutine(FitToText());
    }
    public void SetCaption(string textValue)
    {
        captionText.text = textValue;
    }

    public IEnumerator FitToText()
    {
        dialogText.ForceMeshUpdate();
        yield return null;
        float maxOrigin = 0;
        foreach (var info in dialogText.textInfo.characterInfo)
        {
            maxOrigin = Mathf.Max(info.origin, maxOrigin);
        }
        // Spaces are stripped first, so " ! " also gets the large font.
        if(dialogText.text.Replace(" ", string.Empty) == "!")
        {
            dialogText.fontSize = 100;
        }

        // Only the height changes: a text rect 120 high with a vertical margin of 40 makes the
        // balloon 160 high and keeps its width.
        balloonRect.sizeDelta = new Vector2(balloonRect.sizeDelta.x, textRect.sizeDelta.y + balloonMargins.y);

        RecenterOnPointer();
    }
    #endregion

    #region Getters
    public RectTransform ParentRect
	{
		get
		{
			// Looked up once and cached; the balloon needs a parent with a RectTransform.
			if ( _parentRect == null )
			{
				_parentRect = transform.parent.GetComponent<RectTransform>();
			}
			return _parentRect;
		}
	}
	#endregion

	#region Is



	#endregion

	#region Determiners
	#endregion 

	#region Describers
	public void SetPointer(BalloonParameters.BalloonPointer pointer)
	{
		_pointer = pointer;

		Sprite newSprite;

        // Uses the center-offset range, not the pointer-offset range used for positioning. An
        // offset below its start takes the right sprite, one above its end takes the left sprite,
        // and anything else takes the center sprite.
        if(bubbleOffset < BalloonManager.Instance.Parameters.minMaxCenterPointerOffset.rangeStart)
        {
            newSprite = pointer.rightSprite;
        }
        else if (bubbleOffset > BalloonManager.Instance.Parameters.minMaxCenterPointerOffset.rangeEnd)
        {
            newSprite = pointer.leftSprite;
        }
        else
        {
            newSprite =  pointer.centerSprite;
		}

        pointerImage.sprite = newSprite;
        // SetNativeSize resizes the pointer image to the chosen sprite's pixel size.
        pointerImage.SetNativeSize();
	}

	public BalloonParameters.BalloonPointer GetPointer()
	{
		return _pointer;
	}

	#endregion

	#region Actions

	private void RecenterOnPointer()
	{
        // The offset is clamped to minMaxPointerOffset and scaled by the parent width: a parent
        // 800 wide with an offset of 0.25 inside the range puts the pointer at x 200, leaving y
        // unchanged.
        pointerImage.rectTransform.anchoredPosition = new Vector2(ParentRect.sizeDelta.x * Mathf.Clamp(bubbleOffset, BalloonManager.Instance.Parameters.minMaxPointerOffset.rangeStart, BalloonManager.Instance.Parameters.minMaxPointerOffset.rangeEnd), pointerImage.rectTransform.anchoredPosition.y);
    }
    void OnEnable()
    {
        Invoke("FitToText", 0.1f);
        ELRENOR.GameEventSystem.Events.dialogShown.Invoke();
    }

    public void SetOffset(float offset)
    {
        // Only repositions the pointer; its sprite changes only when SetPointer runs again.
        bubbleOffset = offset;

        RecenterOnPointer();
    }
    #endregion
}
