/*
 * Tests the shared game events and their listeners. EventReceiver binds targets to events by name
 * and answers only while enabled; listeners registered with an owner are removed by
 * UnregisterFromAllEvents for that owner, while unowned ones stay; some components unregister
 * themselves when disabled; PerformanceManager is checked to hear onClearLevel; WaitForEvent lets
 * a coroutine wait for an event, including one raised before the wait is yielded.
 */
using System.Collections;
using System.Reflection;
using ELRENOR;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EventSystemTests : GameTest
    {
        /// <summary>
        /// Builds a target that names its event by string, with a response that calls onRaised.
        /// </summary>
        static EventTarget Target(string eventName, System.Action onRaised)
        {
            var target = new EventTarget { eventName = eventName };
            target.response.AddListener(() => onRaised());
            return target;
        }

        [Fact]
        public void EventReceiversAnswerTheSharedEventsWhileEnabled()
        {
            int stops = 0, scores = 0, errors = 0;
            Application.logMessageReceived += (c, s, t) => { if (t == LogType.Error) errors++; };
            EventReceiver first = null;
            Host.Build(() =>
            {
                foreach (var name in new[] { "a", "b" })
                {
                    var receiver = new GameObject(name).AddComponent<EventReceiver>();
                    // The private targets array is set by reflection: three targets per receiver,
                    // one naming an event that does not exist.
                    typeof(EventReceiver).GetField("targets", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(receiver,
                        new[] { Target("cameraStopShake", () => stops++), Target("scoreChanged", () => scores++), Target("noSuchEvent", () => { }) });
                    first = first ?? receiver;
                }
            });
            // Each of the two receivers logs one error for "noSuchEvent" and still binds its other
            // two targets.
            Assert.Equal(2, errors);

            GameEventSystem.Events.cameraStopShake.Invoke();
            GameEventSystem.Events.scoreChanged.Invoke(5);
            // Both receivers answer both events: 2 stops and 2 scores.
            Assert.Equal((2, 2), (stops, scores));

            // While the first receiver is disabled only the second answers cameraStopShake (3);
            // once re-enabled both answer scoreChanged (2 + 2 = 4).
            first.gameObject.SetActive(false);
            GameEventSystem.Events.cameraStopShake.Invoke();
            first.gameObject.SetActive(true);
            GameEventSystem.Events.scoreChanged.Invoke(6);
            Assert.Equal((3, 4), (stops, scores));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ListenersAddedInAContextGoWithTheirOwner()
        {
            SubtitleManager subtitles = null;
            GameObject window = null;
            Host.Build(() =>
            {
                var go = new GameObject("Subtitles");
                window = new GameObject("Window");
                subtitles = go.AddComponent<SubtitleManager>();
                // Both private fields are set by reflection: the window object and the text
                // component on it.
                typeof(SubtitleManager).GetField("subtitleWindow", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(subtitles, window);
                typeof(SubtitleManager).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(subtitles, window.AddComponent<TextMeshProUGUI>());
            });
            int outside = 0;
            // Added with no owner, so UnregisterFromAllEvents(subtitles) leaves it; it hears both
            // cinematicSkipped raises, giving 2.
            GameEventSystem.Events.cinematicSkipped.AddListener(() => outside++);

            subtitles.OpenWithText("Hello", false);
            // Both dialogSkipped and cinematicSkipped close open subtitles while the manager's
            // listeners are registered.
            GameEventSystem.Events.dialogSkipped.Invoke();
            Assert.False(subtitles.IsOpened());
            subtitles.OpenWithText("Hello", false);
            GameEventSystem.Events.cinematicSkipped.Invoke();
            Assert.False(subtitles.IsOpened());

            // After the manager's listeners are removed, neither event closes the subtitles.
            GameEventSystem.UnregisterFromAllEvents(subtitles);
            subtitles.OpenWithText("Hello", false);
            GameEventSystem.Events.dialogSkipped.Invoke();
            GameEventSystem.Events.cinematicSkipped.Invoke();
            Assert.True(subtitles.IsOpened());
            Assert.Equal(2, outside);
        }

        [Fact]
        public void AnObjectUnregistersItselfWhenDisabled()
        {
            Host.RegisterResource("Parameters/GameParameters", Host.CreateAsset<GameParameters>());
            GlassSlipperEventActivator activator = null;
            ChallengeBase objective = null;
            Host.Build(() =>
            {
                new GameObject("Music").AddComponent<MusicManager>();
                activator = new GameObject("Slipper").AddComponent<GlassSlipperEventActivator>();
                objective = new GameObject("Objective").AddComponent<ChallengeBase>();
                // The field is looked up on GameButton and set on the objective, so ChallengeBase
                // must derive from GameButton; it gets an empty upgrade list.
                typeof(GameButton).GetField("availableUpgrades", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(objective, new System.Collections.Generic.List<ShopUpgrade>());
            });
            int slippers = 0;
            GameEventSystem.Events.glassSlipperAchievement.AddListener(() => slippers++);

            // Only a won end raises glassSlipperAchievement: End(false) adds nothing and End(true)
            // adds one.
            objective.End(false);
            objective.End(true);
            Assert.Equal(1, slippers);

            // The disabled activator no longer hears the win; once re-enabled it raises the
            // achievement again, giving 2.
            activator.gameObject.SetActive(false);
            objective.End(true);
            Assert.Equal(1, slippers);

            activator.gameObject.SetActive(true);
            objective.End(true);
            Assert.Equal(2, slippers);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ListenersGivenTheContextAsHolderHearTheSharedEvents()
        {
            PerformanceManager.UserSetQuality(true);
            Host.Build(() => new GameObject("Performance").AddComponent<PerformanceManager>());
            // The first probe ends within 11 seconds.
            PerformanceManager.RetryAutoQuality();
            Host.RunSeconds(11);
            Assert.False(PerformanceManager.IsProbing);

            PerformanceManager.RetryAutoQuality();
            Host.RunSeconds(5);
            // Raised 5 seconds into the second probe, onClearLevel keeps it running 20 seconds
            // later, so the manager's listener heard the shared event.
            GameEventSystem.Events.onClearLevel.Invoke();
            Host.RunSeconds(20);
            Assert.True(PerformanceManager.IsProbing);
            Assert.Empty(Host.Exceptions);
        }

        IEnumerator WaitTwice(WaitForEvent<GameEvent> wait, System.Action<int> step)
        {
            // Disposing the wait at the end releases it even when the coroutine stops early.
            using (wait)
            {
                yield return wait;
                step(1);
                // Without the reset the second yield would end at once, since the event was
                // already seen.
                wait.ResetEvent();
                yield return wait;
                step(2);
            }
        }

        [Fact]
        public void CoroutinesWaitForAnEvent()
        {
            var stationFixed = GameEventSystem.Events.stationFixed;
            EventReceiver host = null;
            Host.Build(() => host = new GameObject("Host").AddComponent<EventReceiver>());

            int reached = 0;
            var wait = new WaitForEvent<GameEvent>(stationFixed, host);
            host.StartCoroutine(WaitTwice(wait, s => reached = s));
            // Three frames without the event leave the coroutine waiting.
            Host.Run(3);
            Assert.Equal(0, reached);
            // Two raises before the next frame count as one: the reset after step 1 comes after
            // both, so the second wait still blocks.
            stationFixed.Invoke();
            stationFixed.Invoke();
            Host.Run(2);
            Assert.Equal(1, reached);
            // Cancelling ends the second wait without the event; the next frame reaches step 2.
            wait.CancelWait();
            Host.Step();
            Assert.Equal(2, reached);

            // raised before the coroutine yields it, then the owner's listeners are dropped
            var early = new WaitForEvent<IntEvent, int>(GameEventSystem.Events.scoreChanged, host);
            // Raising before any coroutine yields the wait still ends it, so keepWaiting is
            // already false.
            GameEventSystem.Events.scoreChanged.Invoke(1);
            Assert.False(early.keepWaiting);
            early.ResetEvent();
            // The wait's listener was registered with host as owner, so after this the next raise
            // is not heard and keepWaiting stays true.
            GameEventSystem.UnregisterFromAllEvents(host);
            GameEventSystem.Events.scoreChanged.Invoke(2);
            Assert.True(early.keepWaiting);
        }
    }
}
