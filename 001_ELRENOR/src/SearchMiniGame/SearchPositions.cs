/*
 * Holds the candidate hiding areas for one body type as child rects and hands out random world
 * points inside them. Each area is used once before any area repeats. The pool is rebuilt each
 * time the object is enabled, which the window does when it selects this set.
 */
using ELRENOR;
using ELRENOR.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SearchMiniGame
{
    public class SearchPositions : ELRENORMono
    {
        [SerializeField] private CharacterBodyType bodyType;

        public CharacterBodyType BodyType
        {
            get { return bodyType; }
        }


        private RectTransform[] positions;
        List<RectTransform> availablePositions;

        private void OnEnable()
        {
            // Unity's GetComponentsInChildren includes this object's own RectTransform and only
            // active children.
            positions = GetComponentsInChildren<RectTransform>();
            availablePositions = positions.ToList();
        }

        /// <summary>
        /// positions are in order : head, neck, shoulder, arms, waist, legs, feet
        /// </summary>
        /// <returns></returns>
        public Vector3 GetRandomPosition()
        {
            RectTransform selectedPanel;
            // Areas are drawn without replacement first. Once all are used, any area may be picked
            // again.
            if (availablePositions.Any())
            {
                int r = UnityEngine.Random.Range(0, availablePositions.Count);
                selectedPanel = availablePositions[r];
                availablePositions.RemoveAt(r);
            }
            else
            {
                selectedPanel = positions.GetElementAtRandomIndex();
            }

            var rect = selectedPanel.rect;
            // A uniform random point inside the rect, in the rect's local space, then converted to
            // world space.
            var localPosition = new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, UnityEngine.Random.value), Mathf.Lerp(rect.yMin, rect.yMax, UnityEngine.Random.value));
            return selectedPanel.TransformPoint(localPosition);
        }

        public void OnDrawGizmosSelected()
        {
            // Refreshes the array with inactive children included, so every area is outlined in
            // the editor.
            positions = GetComponentsInChildren<RectTransform>(true);
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i].rect.Draw(Color.green, positions[i]);
            }
        }
    }
}
