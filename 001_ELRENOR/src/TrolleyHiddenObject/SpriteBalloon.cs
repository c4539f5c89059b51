/*
 * A balloon that shows a sprite by setting it on one Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrolleyHiddenObject
{
    public class SpriteBalloon : Balloon
    {
        [SerializeField] private Image image;

        public override void ChangeBalloonDisplayedSprite(Sprite newSprite)
        {
            image.sprite = newSprite;
        }
    }
}
