/*
 * A VFXUI variant that only exposes one TextMeshPro label.
 */
using TMPro;
using UnityEngine;

public class GenericTextFeedbackUI : VFXUI
{
    [SerializeField]
    public TextMeshProUGUI text;
}
