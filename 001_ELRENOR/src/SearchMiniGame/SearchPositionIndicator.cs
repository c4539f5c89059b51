/*
 * Gives a search target's on-screen marker one alpha control: a CanvasGroup, added in Awake if
 * missing, fades the marker and all its children together.
 */
using ELRENOR;
using UnityEngine;

namespace SearchMiniGame
{
    public class SearchPositionIndicator : ELRENORMono
    {
        private CanvasGroup group;

        private void Awake()
        {
            group = gameObject.EnsureExists<CanvasGroup>();
        }

        public void SetAlpha(float alpha)
        {
            group.alpha = alpha;
        }
    }
}
