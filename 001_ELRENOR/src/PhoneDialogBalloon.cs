/*
 * Dialog balloon with extra UI for a character portrait, name and time label. Its setters write
 * straight into those elements and do not refit the balloon.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;

public class PhoneDialogBalloon : DialogBalloon
{
    //------------------VARIABLES-------------------

    [SerializeField] private Image characterImage;
    [SerializeField] private TextMeshProUGUI characterNameText;
    [SerializeField] private TextMeshProUGUI hourText;
    [SerializeField] private float pointerRealHeight;
    //------------------GENERIC METHODS-------------------

    public void SetCharacterSpriteAndName(Sprite sprite, string name)
    {
        characterImage.sprite = sprite;
        characterNameText.text = name;
    }

    public void SetTimeText(string text)
    {
        hourText.text = text;
    }
}
