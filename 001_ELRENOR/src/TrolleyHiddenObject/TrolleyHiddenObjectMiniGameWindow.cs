/*
 * Builds one trolley hidden-object round. It picks one merchandise type as the asked item and
 * shows it in the balloon. It then splits the preset's total count of decoys among other types,
 * places every item in a distinct random spawn place and wires each item's delayed click. A
 * correct click fires the victory trigger and closes the balloon; a wrong click costs time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;

namespace TrolleyHiddenObject
{
    public class TrolleyHiddenObjectMiniGameWindow : MiniGameWindow
    {
        [SerializeField] private Transform spawnPlaceParents;
        [SerializeField] private Merchandise[] merchandisePrefabs;
        [SerializeField] private Transform customerPosition;
        [SerializeField] private TimedAnimation customerAnimation;
        [SerializeField] private SpriteBalloon balloon;
        private TrolleyHiddenObjectPreset selectedGame;
        private Customer customerClone;
        private List<Merchandise> proposedMerchandises;

        public override Type PresetType
        {
            get
            {
                return typeof(TrolleyHiddenObjectPreset);
            }
        }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = this.BaseInit<TrolleyHiddenObjectPreset, TrolleyHiddenObjectState, TrolleyHiddenObjectMiniGameWindow>(owner, customer);

            var available = merchandisePrefabs.ToList();
            // At least one type must stay available after the asked type is removed, so typeCount
            // is capped at the type count minus one.
            if (selectedGame.typeCount >= available.Count)
            {
                Debug.LogWarning("Not enough object types (" + available.Count + " < " + (selectedGame.typeCount + 1) + ")");
               selectedGame.typeCount = available.Count-1;
            }
            var askedMerchandiseIndex = UnityEngine.Random.Range(0, available.Count);
            var askedMerchandise = available[askedMerchandiseIndex];
            // Removing the asked type here keeps decoys from ever sharing its type.
            available.RemoveAt(askedMerchandiseIndex);

            balloon.ChangeBalloonDisplayedSprite(askedMerchandise.GetComponent<UnityEngine.UI.Button>().image.sprite);
            proposedMerchandises = new List<Merchandise>(selectedGame.typeCount);

            ClearSpawnPlaces();


            // Every item needs its own place, and the asked item adds one more, so totalCount is
            // capped at the place count minus one.
            if (selectedGame.totalCount >= spawnPlaceParents.childCount)
            {
                Debug.LogWarning(
                    string.Format("Not enough spawn places ({0} < {1})", spawnPlaceParents.childCount,
                    selectedGame.totalCount + 1));
                selectedGame.totalCount = spawnPlaceParents.childCount - 1;
            }
            var totalRemaining = selectedGame.totalCount;
            var typeRemaining = selectedGame.typeCount;
            var typeTierCount = selectedGame.typeCount;
            while (--typeTierCount >= 0)
            {
                // Example: a total of 20 over 3 types gives 20/3 = 6, then 14/2 = 7, then the last
                // tier takes the remaining 7, so 6 + 7 + 7 = 20. Integer division leftovers always
                // go to the last tier.
                var averageTierCount = totalRemaining / typeRemaining;
                var merchandisePrefabIndex = UnityEngine.Random.Range(0, available.Count);
                var merchandisePrefab = available[merchandisePrefabIndex];
                available.RemoveAt(merchandisePrefabIndex);
                // typeTierCount 0 is the last iteration, which takes everything left so the sum
                // matches totalCount.
                var currentTierCount = typeTierCount == 0 ? totalRemaining : averageTierCount;
                var i = currentTierCount;
                while (--i >= 0)
                {
                    proposedMerchandises.Add(merchandisePrefab);
                }
                totalRemaining -= averageTierCount;
                typeRemaining--;
            }
            proposedMerchandises.Add(askedMerchandise);
            var childCount = spawnPlaceParents.childCount;
            for (int i = 0, count = proposedMerchandises.Count; i < count; i++)
            {
                // Starts from a random place and steps forward, wrapping around, to the first
                // empty one. The cap above leaves enough places for every item.
                var spawnPlaceIndex = UnityEngine.Random.Range(0, spawnPlaceParents.childCount);
                var spawnPlaceParent = spawnPlaceParents.GetChild(spawnPlaceIndex);
                for (var j = 0; j < childCount; j++)
                {
                    if (spawnPlaceParent.childCount > 0)
                    {
                        spawnPlaceIndex = (spawnPlaceIndex + 1) % childCount;
                        spawnPlaceParent = spawnPlaceParents.GetChild(spawnPlaceIndex);
                    }
                    else
                    {
                        break;
                    }
                }

                var newMerchandise = Instantiate(proposedMerchandises[i], spawnPlaceParent, false);
                // The comparison must come before the list entry is overwritten with the instance
                // two lines below.
                newMerchandise.IsAsked = proposedMerchandises[i] == askedMerchandise;
                newMerchandise.transform.Reset();

                if (newMerchandise.IsAsked)
                {
                    newMerchandise.delayedClick.AddListener(CorrectClicked);
                }
                else
                {
                    newMerchandise.delayedClick.AddListener(ErrorClicked);
                }
                proposedMerchandises[i] = newMerchandise;
            }

            // instantiate customer
            customerClone = CloneCustomer(customer, ref customerAnimation);
            customerClone.transform.SetParent(customerPosition, false);
        }

        private void ErrorClicked()
        {
            // The preset value, limited to the 0..1 range, is passed on for each wrong click.
            LooseTime(selectedGame.timeLostPerMistake);
        }

        private void CorrectClicked()
        {
            gameplayAnimator.SetTrigger("victory");
            balloon.Close(false);
        }

        private void ClearSpawnPlaces()
        {
            foreach (Transform parent in spawnPlaceParents)
            {
                parent.DestroyAllChildren();
            }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The balloon is shown only once the window is open; CorrectClicked closes it.
            balloon.gameObject.SetActive(true);
        }
    }
}
