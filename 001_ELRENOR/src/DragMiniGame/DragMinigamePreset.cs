using System;

namespace DragMiniGame
{
    public class DragMinigamePreset : MiniGamePreset
    {
        [Serializable]
        public class Item
        {
            public DragDraggable prefab;
        }

        /// <summary>
        /// One draggable per item, each with its own receiver; there must be a spawn and a final slot
        /// for each.
        /// </summary>
        public Item[] items;
        public bool randomizeSpawnPosition;
        public bool randomizeFinalPosition;
        /// <summary>
        /// How near to its receiver, in world units, a draggable must be dropped to be taken.
        /// </summary>
        public float dropDistance = 1f;
    }
}
