/*
 * Popup that blocks pointer input. After it opens it sets PointerManager's temporary block, and
 * after it closes it clears that block, whenever a PointerManager instance exists. Opening also
 * calls PopupManager.SetUnblocableWindowsOnTop once the blocker is on the stack. The background
 * image can be shown, hidden or tinted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{
    public class UI_Blocker : PopupBaseWindow
    {
        [SerializeField]
        Image backgroundImage = null;

        public override void Open()
        {
            base.Open();
            PopupManager.SetUnblocableWindowsOnTop();
        }

        public override void OnOpened()
        {
            base.OnOpened();

            if (PointerManager.Instance)
            {
                PointerManager.Instance.SetBlockTo(PointerManager.BlockType.TEMPORARY_BLOCK, true);
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();

            if (PointerManager.Instance)
            {
                PointerManager.Instance.SetBlockTo(PointerManager.BlockType.TEMPORARY_BLOCK, false);
            }
        }

        public void SetBlocker(bool block)
        {
            backgroundImage.enabled = block;
        }

        public void SetColor(Color color)
        {
            if (backgroundImage)
            {
                backgroundImage.color = color;
            }
        }
    }
}
