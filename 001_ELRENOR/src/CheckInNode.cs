/*
 * A clickable check box on a mini-game form. Init shows the hint and wires the button. A click
 * marks the node checked, swaps the hint for the sign marks and reports the node to the owning
 * window's NodeClick. The ShiftCheckBox overloads and ShiftMarks move the box and the marks to
 * other layout positions or parents.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CheckInNode : MonoBehaviour
{
    public RectTransform Rect;

    public GameObject CheckBoxHint;

    public GameObject Sign;
    public GameObject TopSign;


	//! This name is depricated, use CheckInBoxRect
    [FormerlySerializedAs("Rect")]
    public RectTransform CheckInBoxRect;

    public Button Button;

    public bool LongSign;

    public RectTransform CheckBoxRect;

    /// <summary>
    /// Set only by OnClick and never cleared here; the windows read it to tell which nodes are
    /// done.
    /// </summary>
    internal bool Checked;

    private MiniGameWindow game;

    public void Init(MiniGameWindow minigame)
    {
        game = minigame;

        CheckBoxHint.SetActive(true);
        Sign.SetActive(false);
        this.TopSign.SetActive(false);
        // Each Init call adds one more listener, so a second Init would make one click run OnClick
        // twice.
        Button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        Checked = true;

        CheckBoxHint.SetActive(false);
        Sign.SetActive(true);
        TopSign.SetActive(true);

        game.NodeClick(this);
    }

    public void DisableSign()
    {
        Sign.SetActive(false);
    }

    public void ShiftCheckBox(float value)
    {
        // Only y moves and x is kept; for example, y 10 with value -5 becomes 5.
        CheckBoxRect.anchoredPosition = new Vector3(CheckBoxRect.anchoredPosition.x, CheckBoxRect.anchoredPosition.y + value);
    }

    public void ShiftCheckBox(RectTransform parent)
    {
        CheckBoxRect.SetParent(parent);
        // SetParent keeps the world position, so zeroing anchoredPosition is what snaps the box
        // onto the new parent's anchor.
        CheckBoxRect.anchoredPosition = Vector2.zero;
    }

    public void ShiftMarks(RectTransform parent)
    {
        var signRect = this.Sign.GetComponent<RectTransform>();
        signRect.SetParent(parent);
        this.CheckInBoxRect.SetParent(parent);

        // The sign sits 40 units right of the new parent's anchor, and the check-in box sits on
        // the anchor.
        signRect.anchoredPosition = new Vector2(40, 0);
        CheckInBoxRect.anchoredPosition = Vector2.zero;
    }
}
