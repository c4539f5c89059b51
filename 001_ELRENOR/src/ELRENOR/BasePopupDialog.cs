/*
 * Builds a popup dialog with a localized title, a localized message and one button per choice
 * string. Init reuses the first button under buttonsParent as a template, clones it for the
 * remaining choices and wires each button to report its index to the caller's callback. A later
 * Init destroys the clones from the previous call and builds them again. Closing removes the
 * listeners from every button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    public class BasePopupDialog : PopupBaseWindow
    {
        [SerializeField]
        protected Transform buttonsParent = null;
        [SerializeField]
        protected GameObject title = null;
        [SerializeField]
        protected GameObject message = null;

        protected Button[] buttons;

        [LocalizedText]
        [SerializeField]
        public string ok = "Ok", no = "No", yes = "Yes", cancel = "Cancel";

        /// <summary>
        /// Indices are choice positions from the last Init, and buttons stays null until Init has
        /// run.
        /// </summary>
        public void SetButtonsInteractable(bool interactable, params int[] buttonIndices)
        {
            foreach (var index in buttonIndices)
            {
                buttons[index].interactable = interactable;
            }
        }

        protected virtual void SetText(GameObject o, string text)
        {
            var textComponent = o.GetComponentInChildren<Text>(true);
            textComponent.text = text;
        }

        public virtual void Init(Action<int> onClick, string titleLocalKey, string messageLocalKey, params string[] choices)
        {
            if (buttons != null)
            {
                // Index 0 is the template that lives in the prefab, so only clones from index 1
                // upward are destroyed and the template is reused.
                for (var i = 1; i < buttons.Length; i++) Destroy(buttons[i].gameObject);
            }
            buttons = new Button[choices.Length];

            var titleTranslation = Localization.Localize(titleLocalKey);
            var messageTranslation = Localization.Localize(messageLocalKey);

            SetText(title, titleTranslation);
            SetText(message, messageTranslation);

            // The first Button anywhere under the dialog, inactive ones included, is treated as
            // the close button, and each Init adds one more Close listener to it.
            var closeButton = GetComponentInChildren<Button>(true);
            if (closeButton)
            {
                closeButton.onClick.AddListener(() => { Close(); });
            }

            var button = buttonsParent.GetComponentInChildren<Button>(true).gameObject;
            InitButton(onClick, choices, button, 0);

            for (var i = 1; i < buttons.Length; i++)
            {
                var newButton = Instantiate(button, buttonsParent);
                InitButton(onClick, choices, newButton, i);
            }
        }

        protected virtual void InitButton(Action<int> onClick, string[] choices, GameObject buttongGameObject, int index)
        {
            var button = buttongGameObject.GetComponent<Button>();
            button.name = choices[index];

            var thisButtonIndex = index;
            // Each listener captures its own index, so clicking the third choice calls onClick(2).
            button.onClick.AddListener(() => onClick(thisButtonIndex));

            var translated = Localization.Localize(choices[index]);
            SetText(buttongGameObject, translated);

            buttons[index] = button;
        }

        public override void OnClosing()
        {
            foreach (var b in buttons) b.onClick.RemoveAllListeners();
            base.OnClosing();
        }
    }
}
