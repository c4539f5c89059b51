/*
 * Counts the distance the hero walks. It adds the straight-line displacement between each start
 * and each stop of movement, scaled by distanceFactor. When a level clears, it reports the
 * accumulated total as progress and starts again from zero.
 */
using ELRENOR;
using UnityEngine;

namespace Achievements
{
    class WalkAchievement : AchievementDefinition
    {
        private Vector3 startPosition;

        private double sessionProgress;
        
        [SerializeField]
        private float distanceFactor = 1f;

        protected override void RegisterToEvent(EventHolder events)
        {
            events.heroStartsMoving.AddListener(OnStartMoving);
            events.heroStoppedMoving.AddListener(OnStopMoving);
            events.onClearLevel.AddListener(OnClearLevel);
            sessionProgress = 0;
        }

        private void OnClearLevel()
        {
            // Truncated to int, so a total of 7.9 reports 7, and the fraction is lost when the
            // total resets.
            Progress((int) sessionProgress);
            sessionProgress = 0;
        }
        
        private void OnStartMoving(ICharacterDestination dontCare)
        {
            startPosition = Hero.Instance.transform.position;
        }
        
        private void OnStopMoving(ICharacterDestination dontCare)
        {
            // Only straight-line displacement counts, so a curved walk adds less than its path
            // length. Example: start (0,0,0), stop (3,4,0), factor 1 adds 5.
            sessionProgress += distanceFactor*(Hero.Instance.transform.position - startPosition).magnitude;
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }
    }
}
