using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Achievements
{
    /// <summary>
    /// One achievement, reached after occurenceCount occurrences of what it counts. The base
    /// counts each raise of the EventHolder event named by eventName; a subclass that counts its
    /// own events overrides RegisterToEvent and UsesNonSpecificEvent. Progress is reported to every
    /// platform as a percentage, and the percentage saved by the local platform is where the count
    /// starts from.
    /// </summary>
    public class AchievementDefinition : ScriptableObject
    {
        public string titleLocaId;
        public string achievedDescription;
        public string unachievedDescription;
        public Sprite image;
        /// <summary>
        /// Name sent to analytics when the achievement is reached or its page is read.
        /// </summary>
        public string trackingId;
        public int occurenceCount = 1;

        [EventReference("UsesNonSpecificEvent")]
        public string eventName;

        int count;
        bool completed;

        public bool Completed
        {
            get { return completed; }
        }

        /// <summary>
        /// Starts counting from the saved progress of achievement; called again when the profile
        /// changes, so the listeners of the previous profile are removed first. A completed
        /// achievement listens to nothing.
        /// </summary>
        public void StartTracking(IAchievement achievement)
        {
            GameEventSystem.UnregisterFromAllEvents(this);

            completed = achievement.completed;
            count = (int)Math.Round(achievement.percentCompleted * occurenceCount / 100.0);

            if (completed)
            {
                return;
            }

            using (var c = GameEventSystem.Context(this))
            {
                RegisterToEvent(c);
            }
        }

        protected virtual void RegisterToEvent(EventHolder events)
        {
            var target = new EventTarget();
            target.eventName = eventName;
            target.response.AddListener(() => Progress(1));
            target.Register();
        }

        /// <summary>
        /// Whether the achievement counts the event named by eventName; the inspector shows that
        /// field only then.
        /// </summary>
        public virtual bool UsesNonSpecificEvent()
        {
            return true;
        }

        /// <summary>
        /// Adds amount occurrences, never past occurenceCount.
        /// </summary>
        public void Progress(int amount)
        {
            if (completed)
            {
                return;
            }

            count = Mathf.Min(count + amount, occurenceCount);
            Report();
        }

        public void AlmostUnlock()
        {
            if (completed)
            {
                return;
            }

            count = Mathf.Max(occurenceCount - 1, 0);
            Report();
        }

        public void CheatUnlock()
        {
            Progress(occurenceCount - count);
        }

        /// <summary>
        /// Reaching occurenceCount completes the achievement: it stops listening and raises
        /// onAchievement.
        /// </summary>
        void Report()
        {
            completed = count >= occurenceCount;
            AchievementsTracker.ReportProgress(this, count * 100.0 / occurenceCount, OnReported);

            if (completed)
            {
                GameEventSystem.UnregisterFromAllEvents(this);
                GameEventSystem.Events.onAchievement.Invoke(this);
            }
        }

        void OnReported(bool success, ISocialPlatform platform)
        {
            if (!success)
            {
                AchievementsTracker.Log("Progress of " + name + " was not reported on " + platform.GetType());
            }
        }

        public override string ToString()
        {
            return name + " : " + count + "/" + occurenceCount + (completed ? " completed" : string.Empty);
        }
    }
}
