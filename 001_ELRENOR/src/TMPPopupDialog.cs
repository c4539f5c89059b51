/*
 * Writes popup text into the first TextMeshProUGUI under the given object, inactive children
 * included.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

public class TMPPopupDialog : BasePopupDialog
{
    protected override void SetText(GameObject o, string text)
    {
        TextMeshProUGUI txt = o.GetComponentInChildren<TextMeshProUGUI>(true);

        txt.SetText(text);

    }
}
