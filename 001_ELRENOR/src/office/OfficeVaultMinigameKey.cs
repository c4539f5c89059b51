/*
 * A vault keypad button. A click counts only when its keyNumber equals the window's currentNumber:
 * it then reports the key to the window and shows the pressed sprite for highlightDuration seconds
 * before restoring the normal sprite. Other clicks do nothing, so they play no key sound either.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace office
{
    public class OfficeVaultMinigameKey : MonoBehaviour
    {
        [SerializeField]
        int keyNumber;
        [SerializeField]
        private OfficeVaultMinigameWindow minigame;
        [SerializeField]
        private Image key;
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        private Sprite pressedSprite;
        [SerializeField]
        float highlightDuration = .5f;

        private Color defaultColor;

        private void Awake()
        {
            defaultColor = key.color;
        }
        

        public void OnClick()
        {
            if (keyNumber == minigame.currentNumber)
            {
                minigame.OnKeyInput(keyNumber);
                StartCoroutine(SpriteChangeCoroutine());
            }
            else
            {
            }
            
        }


        IEnumerator SpriteChangeCoroutine()
        {
            key.sprite = pressedSprite;

            yield return new WaitForSeconds(highlightDuration);

            key.sprite = normalSprite;
        }

        private void ColorButton(Color color)
        {
            key.color = color;

            // Restores the color captured in Awake after the window's keyColoringDelay.
            CustomInvoke.Invoke(this, ()=> key.color = defaultColor, minigame.keyColoringDelay);
        }
    }
}
