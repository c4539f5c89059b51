/*
 * Window for the luggage size mini game. It instantiates the customer's luggage, or cheatLuggage
 * when there is no customer, keeps buttonCount tap objects and sets a random starting angle. Each
 * tap removes its object and counts as a correct step. The rotation states set a target angle and
 * catch-up with SetRotationAngle, and FixedUpdate slerps the luggage toward it. OnClosed destroys
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.UI;

namespace LuggageSizeMiniGame
{
    public class LuggageSizeMiniGameWindow : MiniGameWindow
    {
        [SerializeField] private RectTransform luggageTransform;
        [SerializeField] private Image luggageOutline;
        public override Type PresetType { get { return typeof(LuggageSizeMiniGamePreset); }}
        private LuggageSizeMiniGamePreset selectedGame;
        
        private GameObject luggageInstance;
        [SerializeField] private Luggage cheatLuggage;
        private List<ObjectToTap> objectsToTap;
        /// <summary>
        /// Target rotation around z. FixedUpdate approaches it by wantedCatchup each step.
        /// </summary>
        private Quaternion wantedRotation;
        private float wantedCatchup;


        public override void OnClosed()
        {
            if (selectedGame != null)
            {
                selectedGame = null;
            }

            if (luggageInstance)
            {
                Destroy(luggageInstance);
                luggageInstance = null;
            }
            base.OnClosed();
        }

        public override void InitMiniGameWindow(MiniGame owner, Customer customer)
        {
            selectedGame = this.BaseInit<LuggageSizeMiniGamePreset, LuggageState, LuggageSizeMiniGameWindow>(owner, customer);
            
            // With a null or destroyed customer, the serialized cheat luggage is used instead.
            luggageInstance = customer ? customer.Luggage.InstantiateForMiniGame(luggageTransform, owner)
                                       : cheatLuggage.InstantiateForMiniGame(luggageTransform, owner);
            
            var objectManager = luggageInstance.GetComponent<ObjectToTapManager>();
            // The luggage prefab must carry an ObjectToTapManager. The returned list is the one
            // AnyObjectToTap checks.
            objectsToTap = objectManager.SetObjectCount(selectedGame.buttonCount);
            var rotationMinMax = selectedGame.rotationRanges.GetElementAtRandomIndex();
            // This local shadows the wantedRotation field, and SetRotationAngle writes the field.
            var wantedRotation = UnityEngine.Random.Range(rotationMinMax.rangeStart, rotationMinMax.rangeEnd);
            SetRotationAngle(wantedRotation,1);

            foreach (var objectToTap in objectsToTap)
            {
                objectToTap.onTap += OnTap;
                objectToTap.gameObject.SetActive(true);
            }
        }

        public bool AnyObjectToTap()
        {
            return objectsToTap.Any();
        }

        private void OnTap(ObjectToTap obj)
        {
            // Removing the object and unsubscribing means a second tap on the same object is not
            // counted again.
            objectsToTap.Remove(obj);
            obj.onTap -= OnTap;
            OnGameCorrect();
        }

        /// <summary>
        ///  Makes the wanted rotation to slerp smoothly.
        /// </summary>
        void FixedUpdate()
        {
            // A catch-up of 0.25 covers a quarter of the remaining rotation on each physics step.
            luggageTransform.localRotation =  Quaternion.Slerp(luggageTransform.localRotation, wantedRotation, wantedCatchup);
        }

        public void SetRotationAngle(float angle, float f)
        {
            wantedRotation.eulerAngles = new Vector3(0f, 0f, angle);
            wantedCatchup = f;

            // A catch-up of 0.999 or more applies the rotation at once instead of waiting for
            // FixedUpdate.
            if (wantedCatchup >= 0.999f)
            {
                luggageTransform.localRotation = wantedRotation;
            }
        }

        public Vector3 GetCenterOfRotation()
        {
            return luggageTransform.position;
        }

        public float GetRotationAngle()
        {
            // The euler z is in the range 0 to 360, which is why LuggageRotateCorrectly normalises
            // it.
            return luggageTransform.localRotation.eulerAngles.z;
         }

        public void UpdateOutline(float alpha)
        {
            if (luggageOutline)
            {
                // Only the alpha changes, and the colour is forced to white.
                luggageOutline.color = new Color(1f,1f,1f,alpha);
            }
        }
    }
    
}
