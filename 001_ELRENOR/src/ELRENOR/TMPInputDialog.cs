/*
 * Text-input variant of the popup dialog, using TextMeshPro for its labels and a TMP input field.
 * Init builds the buttons the way the base does, sets the placeholder and registers a single
 * end-edit listener. That listener reports submitIndex for non-empty text or -1 for empty text.
 * While the dialog is open, cheat keys are switched off and then restored on close, and
 * value-changed validators are cleared on close.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELRENOR
{
    public class TMPInputDialog : BasePopupDialog
    {
        [SerializeField]
        private GameObject placeHolder = null;
        [SerializeField]
        private TMP_InputField field = null;
        [LocalizedText]
        [SerializeField]
        private string placeHolderText = null;
        public int submitIndex;

        private UnityAction<string> endEditListener;

        protected override void SetText(GameObject o, string text)
        {
            var textComponent = o.GetComponentInChildren<TextMeshProUGUI>(true);
            // Localizes whatever it receives, so the placeholder key is translated here. Strings
            // coming from base Init have already been localized once before they arrive.
            textComponent.SetText(Localization.Localize(text));
        }

        public override void Init(Action<int> onClick, string titleLocalKey, string messageLocalKey, params string[] choices)
        {
            base.Init(onClick, titleLocalKey, messageLocalKey, choices);
            SetPlaceHolderText(placeHolderText);

            var onFieldClicked = new UnityAction<string>(s =>
            {
                // End-edit also fires when the field loses focus, and the Enter/Return check
                // limits reporting to keyboard submits.
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                    onClick.Invoke(string.IsNullOrEmpty(s) ? -1 : submitIndex);
            });

            // Removing the previous Init's listener keeps exactly one end-edit handler across
            // repeated Init calls.
            if (endEditListener != null)
                field.onEndEdit.RemoveListener(endEditListener);
            endEditListener = onFieldClicked;
            field.onEndEdit.AddListener(onFieldClicked);
        }

        public void Init(Action<int> onClick, string titleLocalKey, string messageLocalKey, int characterLimit, params string[] choices)
        {
            Init(onClick, titleLocalKey, messageLocalKey, choices);
            // Applied after Init, this overrides the field's serialized character limit.
            field.characterLimit = characterLimit;
        }

        /// <summary>
        /// Validators accumulate until OnClosed removes all value-changed listeners.
        /// </summary>
        public void SetValidation(UnityAction<string> callback)
        {
            field.onValueChanged.AddListener(callback);
        }

        public void SetInputTextColor(Color color)
        {
            field.textComponent.color = color;
        }

        bool cheatKeysActive;

        public override void OnOpening()
        {
            base.OnOpening();

            // The earlier global value is saved here so OnClosed can restore it once input ends.
            cheatKeysActive = BaseCheatManager.keysActive;
            BaseCheatManager.keysActive = false;

            field.ActivateInputField();
        }

        public override void OnClosed()
        {
            field.onValueChanged.RemoveAllListeners();
            base.OnClosed();

            BaseCheatManager.keysActive = cheatKeysActive;
        }

        public void SetPlaceHolderText(string text)
        {
            SetText(placeHolder, text);
        }

        public string Text
        {
            get { return field.text; }
            set { field.text = value; }
        }
    }
}
