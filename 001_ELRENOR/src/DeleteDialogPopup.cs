/*
 * A two-choice variant of TMPPopupDialog. Init localizes the title and message keys, makes a child
 * Button close the dialog, and wires noButton to report index 0 and yesButton to report index 1
 * through onClick.
 */
using System;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeleteDialogPopup : TMPPopupDialog
{
    [SerializeField] private Button noButton;
    [SerializeField] private Button yesButton;

    public override void Init(Action<int> onClick, string titleLocalKey, string messageLocalKey, params string[] choices)
    {
        // Sized for exactly the two indices that InitButton fills.
        buttons = new Button[2];
        string localizedTitleMessage = Localization.Localize(titleLocalKey);
        string localizedMessage = Localization.Localize(messageLocalKey);

        SetText(title, localizedTitleMessage);
        SetText(message, localizedMessage);

        // The first Button found in this hierarchy, inactive ones included, gets a listener that
        // closes the dialog.
        Button closeButton = GetComponentInChildren<Button>(true);
        if (closeButton)
        {
            closeButton.onClick.AddListener(() => { Close(); });
        }

        InitButton(onClick, choices, noButton.gameObject, 0);
        InitButton(onClick, choices, yesButton.gameObject, 1);
    }

    protected override void InitButton(Action<int> onClick, string[] choices, GameObject buttongGameObject, int index)
    {
        Button button = buttongGameObject.GetComponent<Button>();

        int thisButtonIndex = index;
        // Each lambda keeps its own index, so a click on this button always reports the slot it
        // was stored in.
        button.onClick.AddListener(() => { onClick(thisButtonIndex); });

        buttons[index] = button;
    }
}
