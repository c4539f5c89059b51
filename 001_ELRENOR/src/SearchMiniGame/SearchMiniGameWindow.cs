/*
 * Sets up and tears down the search mini-game window. InitMiniGameWindow clones the customer under
 * the CustomerPosition matching its body type and activates the SearchPositions set for that body
 * type. It then clones objectCount searchable objects at random points in that set and lays out
 * one found-receptacle slot per object. Finally it picks and initialises a magnetometer and fires
 * the animator's "Start" trigger. States read ToFind, magnetoMeter and GetFoundPosition from here.
 * OnClosing reverses the setup: it restores the cursor and camera, destroys the customer clone and
 * moves the magnetometer back under the window.
 */
using ELRENOR.Core;
using ELRENOR;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace SearchMiniGame
{
    public class SearchMiniGameWindow : MiniGameWindow
    {
        /// <summary>
        /// Prototypes that are cloned into the scene; each round draws from this pool.
        /// </summary>
        [SerializeField] SearchableObject[] searchableObjects;
        public GameObject metallicIndicator;
        [SerializeField] private float gapBetweenFound = 8;
        [SerializeField] private RectTransform foundReceptacle;
        [FormerlySerializedAs("cheatAnimationDevelopmentOnly")]
        [SerializeField]
        private TimedAnimation
            tPoseAnim;

        /// <summary>
        /// World position of each found slot, filled in InitMiniGameWindow and indexed by
        /// GetFoundPosition.
        /// </summary>
        private Vector3[] receptaclePositions;
        private Vector3 betweenFound;

        public SearchMiniGamePreset selectedGame { get; private set; }
        public List<SearchableObject> ToFind { get; private set; }
        public Magnetometer magnetoMeter { get; private set; }
        public Customer searchedCustomer { get; private set; }
        private SearchPositions selectedPositions;
        private SearchPositions[] searchPositions;
        [SerializeField] private AnimationCurve easeCurve;
        private Camera renderCamera;
        protected override void Awake()
        {
            base.Awake();
            renderCamera = GetComponentInChildren<Camera>();
        }

        public override Type PresetType
        {
            get
            {
                return typeof(SearchMiniGamePreset);
            }
        }

        public override void InitMiniGameWindow(MiniGame owner, Customer customerFromGame)
        {
            renderCamera.enabled = true;
            searchedCustomer = CloneCustomer(customerFromGame, ref tPoseAnim);
            searchedCustomer.name = "Searched Customer";
            var t = searchedCustomer.transform;

            // The break only leaves the body-type loop, so if several CustomerPositions match, the
            // clone ends up under the last one.
            foreach (var existingPosition in GetComponentsInChildren<CustomerPosition>())
            {
                for (int i = 0; i < existingPosition.bodyTypes.Length; i++)
                {
                    if (existingPosition.bodyTypes[i] != searchedCustomer.Character.BodyType)
                        continue;
                    // Matching the layer lets that position's camera setup render the clone.
                    searchedCustomer.gameObject.layer = existingPosition.gameObject.layer;

                    t.SetParent(existingPosition.transform, false);
                    break;
                }
            }

            selectedGame = this.BaseInit<SearchMiniGamePreset, SearchMiniGameState, SearchMiniGameWindow>(owner, customerFromGame);

            searchPositions = GetComponentsInChildren<SearchPositions>(true);
            selectedPositions = null;
            // All non-matching sets are deactivated; if several sets match, the last one is kept.
            for (int i = 0; i < searchPositions.Length; i++)
            {
                var active = searchPositions[i].BodyType == searchedCustomer.Character.BodyType;
                if (active)
                {
                    selectedPositions = searchPositions[i];
                }
                else
                {
                    searchPositions[i].gameObject.SetActive(false);
                }
            }

            // Falls back to the first set after logging, so at least one SearchPositions child is
            // required.
            if (!selectedPositions)
            {
                var typeName = searchedCustomer.Character.BodyType ? searchedCustomer.Character.BodyType.name : "none";
                Debug.LogError("No positions found for body type " + typeName);
                selectedPositions = searchPositions[0];
            }
            selectedPositions.gameObject.SetActive(true);

            ToFind = new List<SearchableObject>(selectedGame.objectCount);
            List<SearchableObject> available = searchableObjects.ToList();
            foundReceptacle.DestroyAllChildren();
            // Slots sit one receptacle width plus the gap apart. Example: width 40 and gap 8 put
            // slots at offsets 0, 48 and 96.
            betweenFound = new Vector3(gapBetweenFound + foundReceptacle.rect.width, 0, 0);
            receptaclePositions = new Vector3[selectedGame.objectCount];
            // Slot 0 is the original receptacle; only slots from 1 up are copies.
            receptaclePositions[0] = foundReceptacle.position;
            for (int i = 0; i < selectedGame.objectCount; i++)
            {
                // Each clone gets a fresh random point from the selected set.
                ToFind.Add(GetRandomObject(available).Clone(selectedPositions, easeCurve, this));
                if (i == 0)
                {
                    continue;
                }
                RectTransform receptaclePlace = Instantiate(foundReceptacle, foundReceptacle.transform.parent, false);
                receptaclePlace.transform.localPosition = foundReceptacle.localPosition + i * betweenFound;
                // Moves each copy to the original's sibling index, ahead of the original in the
                // hierarchy.
                receptaclePlace.transform.SetSiblingIndex(foundReceptacle.GetSiblingIndex());
                receptaclePositions[i] = receptaclePlace.transform.position;
            }
            var magnetos = GetComponentsInChildren<Magnetometer>(true);
            // With a customer, Enumerable.First picks the magnetometer whose service matches the
            // order and throws if none does. Without a customer, the choice is random.
            magnetoMeter = customerFromGame != null
                ? magnetos.First(mfs => mfs.service == customerFromGame.currentOrder.service)
                : magnetos.GetElementAtRandomIndex();
            magnetoMeter.gameObject.SetActive(true);
            magnetoMeter.Init(selectedGame);
            // Moved out of the window with its world position kept; OnClosing puts it back.
            magnetoMeter.transform.SetParent(transform.parent, true);

            gameplayAnimator.SetTrigger("Start");
        }

        public override void OnGameFinished()
        {
            // Stops the detector sound before the shared finish logic runs.
            magnetoMeter.TurnOff();
            base.OnGameFinished();
        }

        public Vector3 GetFoundPosition(int i)
        {
            return receptaclePositions.Modulo(i);
        }

        /// <summary>
        /// Draws without replacement while prototypes remain. After that, any prototype can repeat,
        /// so objectCount may exceed the pool size.
        /// </summary>
        private SearchableObject GetRandomObject(List<SearchableObject> available)
        {
            if (available == null || available.Count <= 0)
            {
                return searchableObjects.GetElementAtRandomIndex();
            }

            var randomIndex = UnityEngine.Random.Range(0, available.Count);
            var searchableObject = available[randomIndex];
            available.RemoveAt(randomIndex);
            return searchableObject;
        }

        public override void OnClosing()
        {
            Cursor.visible = true;
            renderCamera.enabled = false;
            base.OnClosing();
            // The clone was created in InitMiniGameWindow, so each open and close pair creates and
            // destroys exactly one.
            Destroy(searchedCustomer.gameObject);

            if (magnetoMeter)
            {
                magnetoMeter.transform.SetParent(transform, true);
                magnetoMeter.gameObject.SetActive(false);
            }
        }
    }
}
