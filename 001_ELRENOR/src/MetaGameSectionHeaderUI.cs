/*
 * Switches a section header between its selected and default look. The background image gets one
 * serialized colour, and the title image and title text share another.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MetaGameSectionHeaderUI : ELRENORMono
{
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private Image titleImage;

    [SerializeField]
    private Color selectedBackgroundColor;

    [SerializeField]
    private Color defaultBackgroundColor;

    [SerializeField]
    private Color selectedTitleColor;

    [SerializeField]
    private Color defaultTitleColor;

    /// <summary>
    /// true applies the selected colours and false the default ones; the same call is used for both
    /// directions.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selected)
        {
            backgroundImage.color = selectedBackgroundColor;
            titleImage.color = selectedTitleColor;
            titleText.color = selectedTitleColor;
        }
        else
        {
            backgroundImage.color = defaultBackgroundColor;
            titleImage.color = defaultTitleColor;
            titleText.color = defaultTitleColor;
        }
    }
}
