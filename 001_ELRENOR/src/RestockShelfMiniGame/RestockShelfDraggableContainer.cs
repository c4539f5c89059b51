/*
 * Lays out a drag preset. On the first call it caches the local positions of the spawn markers and
 * the final markers, plus the final rotations. Then it clears its children, optionally shuffles
 * the slots, and spawns one draggable per preset item. Each item's DragReceiver is moved out to
 * destinationTransform at the matching final slot. Item i uses spawn slot i and final slot i, so
 * both marker parents need at least as many children as the preset has items.
 */
using System;
using System.Linq;
using DragMiniGame;
using ELRENOR;
using UnityEngine;

namespace RestockShelfMiniGame
{
    internal class RestockShelfDraggableContainer : DragDraggableContainer
    {
        public override void Init(DragMinigamePreset preset)
        {
            // Cached only when the array is still null. A later Init reuses the arrays in the
            // order an earlier shuffle left them, and reshuffles from there.
            if (spawnPositions == null)
            {
                spawnPositions = new Vector3[spawnPositionsParent.childCount];
                for (int i = 0; i < spawnPositionsParent.childCount; i++)
                {
                    Transform t = spawnPositionsParent.GetChild(i);
                    spawnPositions[i] = t.localPosition;
                }
            }
            if (finalPositions == null)
            {
                finalPositions = new Vector3[finalPositionsParent.childCount];
                finalRotations = new Quaternion[finalPositionsParent.childCount];
                for (int i = 0; i < finalPositionsParent.childCount; i++)
                {
                    Transform t = finalPositionsParent.GetChild(i);
                    finalPositions[i] = t.localPosition;
                    finalRotations[i] = t.localRotation;
                }
            }
            base.transform.DestroyAllChildren();
            
            if (preset.randomizeSpawnPosition)
            {
                spawnPositions = spawnPositions.OrderBy(x => UnityEngine.Random.value).ToArray();
            }

            if (preset.randomizeFinalPosition)
            {
                // One shared permutation keeps each final position paired with its own rotation.
                int[] order = Enumerable.Range(0, finalPositions.Length).OrderBy(x => UnityEngine.Random.value).ToArray();
                finalPositions = order.Select(x => finalPositions[x]).ToArray();
                finalRotations = order.Select(x => finalRotations[x]).ToArray();
            }
            
            for (int i = 0; i < preset.items.Length; i++)
            {
                DragMinigamePreset.Item item = preset.items[i];
                DragDraggable c = Instantiate(item.prefab);
                // The receiver is found while it is still inside the new draggable. Then it is
                // reparented with its world position kept, and its local position is overwritten
                // with the final slot.
                GameObject destination = c.gameObject.GetComponentInChildren<DragReceiver>().gameObject;
                c.Init(destinationTransform,base.transform, spawnPositions[i], finalPositions[i], finalRotations[i]);
                destination.transform.SetParent(destinationTransform, true);
                destination.transform.localPosition = finalPositions[i];
                destination.GetComponent<DragReceiver>().Init(preset);
            }
        }
    }
}
