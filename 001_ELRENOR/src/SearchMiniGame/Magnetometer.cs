/*
 * Turns the mouse into a metal detector for the search mini-game. Each frame, Detect moves the
 * object to the cursor, finds the nearest searchable object, fades every object's indicator by its
 * distance, picks an activation sprite and sets the pitch and volume of the detector sound from
 * that distance. An object counts as found only after it has stayed the nearest one, at activation
 * level 0, for longer than the preset's detection time. Init must run before Detect because it
 * supplies the distance and duration that Detect divides by and compares against. TurnOn and
 * TurnOff start and stop the detector sound.
 */
using ELRENOR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SearchMiniGame
{
    public class Magnetometer : ELRENORMono
    {
        /// <summary>
        /// Pitch when the nearest object is at distance 0; Detect lerps toward pitchAtDistance1,
        /// reached at detectionDistance or beyond.
        /// </summary>
        public float pitchAtDistance0;
        public float pitchAtDistance1 = 1;

        /// <summary>
        /// Indicator alpha at distance 0; it lerps toward alphaAtDistance1 over detectionDistance *
        /// alphaDistanceDetectionFactor.
        /// </summary>
        public float alphaAtDistance0 = 1;
        public float alphaAtDistance1;
        /// <summary>
        /// The alpha value of target indicators will switch from alphaAtDistance0 to alphaAtDistance1 when the 
        /// target's distance to the mouse is larger than detectionDistance*alphaDistanceDetectionFactor
        /// </summary>
        public float alphaDistanceDetectionFactor = 5f;

        public float volumeAtDistance0 = 1;
        public float volumeAtDistance1 = 0.1f;

        /// <summary>
        /// SearchMiniGameWindow compares this with the customer's order service to choose which
        /// magnetometer to enable.
        /// </summary>
        public Service service;

        /// <summary>
        /// One sprite per activation level. The array length is the number of levels, and index 0
        /// is the closest level.
        /// </summary>
        public Sprite[] activationSprites;

        public Image activationImage;

        public Transform detectionPoint;

        public SFX detectorSound;

        /// <summary>
        /// Starts at -1 so that the first assignment of 0 in OnEnable is not skipped by the
        /// equality check and the image is set.
        /// </summary>
        private int _activation = -1;

        public int activation
        {
            get
            {
                return _activation;
            }
            private set
            {
                // Clamped to 0..activationLevelsCount. The top value means no sprite, so any
                // larger input, such as 1000, also hides the image.
                value = Mathf.Clamp(value, 0, activationLevelsCount);
                if (_activation == value)
                {
                    return;
                }
                _activation = value;
                if (_activation >= activationLevelsCount) //no more circle -> no more display
                {
                    activationImage.enabled = false;
                    return;
                }
                activationImage.enabled = true;
                activationImage.sprite = activationSprites[_activation];
            }
        }

        public SearchableObject nearest
        {
            get; private set;
        }

        public float durationNextToNearest
        {
            get; private set;
        }

        public float nearestDistance
        {
            get; private set;
        }

        private float detectionDistance;
        private float detectionDuration;
        private int activationLevelsCount;

        private Animator myAnimator;

        private void OnEnable()
        {
            // Must be set before activation is assigned, because the setter clamps against it.
            activationLevelsCount = activationSprites.Length;
            activation = 0;
            myAnimator = GetComponent<Animator>();
        }

        public void TurnOn()
        {
            SFXSingletonPlayer.StaticPlay(detectorSound, ScriptableObjectSingleton<GameParameters>.Instance.miniGameAMG);
        }

        public void TurnOff()
        {
            SFXSingletonPlayer.Instance.Stop(detectorSound);
        }

        public SearchableObject Detect(List<SearchableObject> toFind)
        {
            //move the magnetometer to the mouse position
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = mousePos;

            //find the nearest object and update alpha of other objects
            SearchableObject nearestObject = null;
            // Holds squared distances during the loop, so float.MaxValue makes the first object
            // always win.
            nearestDistance = float.MaxValue;
            Vector3 detectionPointPosition = detectionPoint.position; //detection must be made from the detection point

            foreach (SearchableObject go in toFind)
            {
                // The Vector2 cast drops z, so distance is measured in the plane only.
                Vector2 directionToGo = (Vector2)(go.transform.position - detectionPointPosition);
                // Squared distance; it is compared with nearest and
                // rooted once after the loop.
                float distanceToGo = directionToGo.sqrMagnitude;

                if (distanceToGo < nearestDistance)
                {
                    nearestDistance = distanceToGo;
                    nearestObject = go;
                }
                // Example: with detectionDistance 1 and factor 5, an object 2.5 away gives 0.5, so
                // its alpha is halfway between the two alpha settings.
                var clampedIndicatorDistance = Mathf.Clamp01(Mathf.Sqrt(distanceToGo) / (detectionDistance * alphaDistanceDetectionFactor));
                var alpha = Mathf.Lerp(alphaAtDistance0, alphaAtDistance1, clampedIndicatorDistance);
                go.indicator.SetAlpha(alpha);
            }
            nearestDistance = Mathf.Sqrt(nearestDistance);
            // Example: with 4 sprites and detectionDistance 1, a distance of 0.3 gives floor(1.2)
            // = 1. Only distances under 0.25 reach level 0, and 1 or more hides the image.
            activation = Mathf.FloorToInt(activationLevelsCount * nearestDistance / detectionDistance);

            var distance = Mathf.Clamp01(nearestDistance / detectionDistance);
            var sfxSinglePlayer = SFXSingletonPlayer.Instance;
            sfxSinglePlayer.SetPitch(detectorSound, Mathf.Lerp(pitchAtDistance0, pitchAtDistance1, distance));
            sfxSinglePlayer.SetVolume(detectorSound, Mathf.Lerp(volumeAtDistance0, volumeAtDistance1, distance));

            // Only happens when toFind is empty; the huge value is clamped to the hidden level.
            if (nearestObject == null)
            {
                activation = 1000; //0 is a valid index, so display nothing
                return null;
            }
            // The timer grows only while the same object stays nearest at level 0. Moving out of
            // level 0 resets it, and a new nearest object resets it too.
            if (nearestObject == nearest)
            {
                if (activation == 0)
                {
                    durationNextToNearest += Time.deltaTime;
                    if (durationNextToNearest > detectionDuration)
                    {
                        if (myAnimator)
                        {
                            myAnimator.SetTrigger("Found");
                        }
                        // Keeps returning the object on every later call while these conditions
                        // hold, so the caller must remove it from toFind.
                        return nearest;
                    }
                }
                else
                {
                    durationNextToNearest = 0;
                }
            }
            else
            {
                nearest = nearestObject;
                durationNextToNearest = 0;
            }

            return null;
        }

        internal void Init(SearchMiniGamePreset selectedGame)
        {
            nearest = null;
            durationNextToNearest = 0;
            detectionDistance = selectedGame.detectionDistance;
            // Preset milliseconds to seconds; for example, 500 becomes 0.5, which is compared with
            // accumulated Time.deltaTime.
            detectionDuration = (float)selectedGame.detectionDuration / 1000f;
        }
    }
}
