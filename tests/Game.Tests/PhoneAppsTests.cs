/*
 * Tests that the phone apps' managers unlock content in response to game events, and that the
 * home-screen app buttons reflect what has been unlocked. Each test builds a manager with
 * Manager<T>, which injects the manager's serialized list by reflection. It then fires
 * GameEventSystem events and checks the manager's state and the analytics strings the manager
 * reports. Last, it builds a fresh button with AppButton and reads its notification count.
 * Listeners are registered with this test instance as owner, and Dispose detaches them before the
 * base teardown runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using LanriTec;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Name = TwinkleCorrespondent.TwinkleCorrespondentName;

namespace Game.Tests
{
    public class PhoneAppsTests : GameTest
    {
        /// <summary>
        /// Receives the strings from the snapgramAnalytics and storybookAnalytics listeners added
        /// in the tests, so the tests can assert exactly which unlocks were reported and how many
        /// times.
        /// </summary>
        readonly List<string> analytics = new List<string>();

        public override void Dispose()
        {
            // Listeners were added with this instance as owner, so this call detaches them; it
            // runs before base.Dispose.
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        /// <summary>Sets a serialized field as the scene does.</summary>
        static void Set(object target, string field, object value)
        {
            // Looks up a private instance field declared on the runtime type by its exact name.
            // GetField does not return private fields declared on a base class, so a misspelled or
            // inherited field name yields null and SetValue then throws.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        static T Manager<T>(string field, object content) where T : MonoBehaviour
        {
            T manager = null;
            // The component is added and its field injected inside one Host.Build callback. The
            // lambda returns nothing, so the manager is passed out through the captured local.
            Host.Build(() =>
            {
                manager = new GameObject(typeof(T).Name).AddComponent<T>();
                Set(manager, field, content);
            });
            return manager;
        }

        /// <summary>The app's button on the phone's home screen, as the main screen loads it.</summary>
        static PhoneAppButton AppButton(PhonePopup.PhoneApp app)
        {
            PhoneAppButton appButton = null;
            Host.Build(() =>
            {
                // Builds the hierarchy the button reads: a badge holding a NotificationCounter
                // with its CanvasGroup and count text, a lock object, a particle prefab and an
                // animator.
                var go = new GameObject(app + "Button", typeof(RectTransform), typeof(Image));
                var badge = new GameObject("Badge").AddComponent<NotificationCounter>();
                badge.transform.SetParent(go.transform);
                Set(badge, "canvasGroup", badge.gameObject.AddComponent<CanvasGroup>());
                Set(badge, "countText", badge.gameObject.AddComponent<TextMeshProUGUI>());
                // The badge starts inactive, so any count seen later is set by the button after it
                // is built.
                badge.gameObject.SetActive(false);
                appButton = go.AddComponent<PhoneAppButton>();
                Set(appButton, "appType", app);
                Set(appButton, "button", go.AddComponent<Button>());
                Set(appButton, "notifObject", badge);
                Set(appButton, "lockObject", new GameObject("Lock"));
                Set(appButton, "smallParticleVFX", Host.CreatePrefab("Particle", typeof(RectTransform)));
                var animator = go.AddComponent<Animator>();
                var controller = new AnimatorController();
                // The Bool parameter "Jump" must exist on the controller; otherwise the later
                // GetBool("Jump") check has no parameter to read.
                controller.AddParameter("Jump", AnimatorControllerParameterType.Bool);
                animator.runtimeAnimatorController = controller;
                Set(appButton, "buttonAnimator", animator);
            });
            return appButton;
        }

        [Fact]
        public void AStoryUnlocksItsSnapgramPostWhichTheAppButtonCountsUntilRead()
        {
            // Three LevelBalancing assets numbered 1 to 3; only the first two get a post, so
            // levels[2] has no post to unlock.
            var levels = Enumerable.Range(1, 3).Select(n => Host.CreateAsset<LevelBalancing>(b => b.levelNumber = n)).ToArray();
            var manager = Manager<SnapgramManager>("posts", new List<SnapgramPostInfo> { new SnapgramPostInfo { Level = levels[0] }, new SnapgramPostInfo { Level = levels[1] } });
            GameEventSystem.Events.snapgramAnalytics.AddListener(analytics.Add, this);

            // levels[1] is unlocked twice and levels[2], which has no post, once. The assertions
            // expect only the second post to be unlocked and a single analytics entry, "2", its
            // level number; the repeat and the postless level report nothing.
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(levels[1]);
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(levels[1]);
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(levels[2]);
            Assert.Equal(new[] { false, true }, manager.GetAllPosts().Select(p => p.Unlocked));
            Assert.Equal(new[] { "2" }, analytics);

            // The button is built after the unlock, and it is expected to pick up the one unread
            // post as a count of 1.
            var button = AppButton(PhonePopup.PhoneApp.Snapgram);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Equal(1, button.NotificationCount);
            // Waiting just past three seconds is expected to set the Jump flag on the button's
            // animator.
            Host.RunSeconds(3.1f);
            Assert.True(button.GetComponent<Animator>().GetBool("Jump"));
            Assert.Empty(Host.Exceptions);

            // After DisableNotif, a freshly built button shows 0 while staying interactable, so
            // the read state outlives the button that cleared it.
            button.DisableNotif();
            button = AppButton(PhonePopup.PhoneApp.Snapgram);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Equal(0, button.NotificationCount);
        }

        static TwinkleChat Chat(string id, TwinkleCorrespondent hero, TwinkleCorrespondent other)
        {
            // One dialog per chat, so each chat links exactly two correspondents: the hero and the
            // other side.
            var dialog = new TwinkleChat.TwinkleDialog { OtherCorrespondent = other };
            return new TwinkleChat { Id = id, HeroCorrespondent = hero, Dialogs = new List<TwinkleChat.TwinkleDialog> { dialog } };
        }

        [Fact]
        public void TwinkleChatsUnlockByIdAndStayUnlockedAcrossRuns()
        {
            var people = new[] { Name.Ella, Name.Charlie, Name.Sandra }.Select(n => Host.CreateAsset<TwinkleCorrespondent>(c => c.Name = n)).ToArray();
            // Chat "a" is Ella with Charlie, and chat "b" is Charlie with Sandra; Charlie takes
            // part in both.
            var chats = new List<TwinkleChat> { Chat("a", people[0], people[1]), Chat("b", people[1], people[2]) };
            var manager = Manager<TwinkleManager>("chats", chats);

            // A repeated id and an unknown id are both expected to leave the state as a single
            // unlock of "b" would.
            GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke("b");
            GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke("b");
            GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke("unknown");
            // Chat "b" is listed both for its hero, Charlie, and for its other side, Sandra. Ella
            // gets nothing because "a" stays locked.
            Assert.Equal(new[] { chats[1] }, manager.GetUnlockedChats(Name.Charlie));
            Assert.Equal(new[] { chats[1] }, manager.GetUnlockedChats(Name.Sandra));
            Assert.Empty(manager.GetUnlockedChats(Name.Ella));
            // Only the hero of a newly unlocked chat has new chats: true for Charlie, false for
            // Sandra, even though she sees the chat.
            Assert.True(manager.HasNewChats(Name.Charlie));
            Assert.False(manager.HasNewChats(Name.Sandra));
            Assert.Equal(1, AppButton(PhonePopup.PhoneApp.Twinkle).NotificationCount);
            // The counter is cleared before the simulated restart, so the restored run should
            // start with no new chats.
            manager.ResetNewChatsCounter();

            // Quit followed by Host.Reset acts as a new run. The manager is rebuilt from the same
            // chat list, so the unlock of "b" can only come from stored state.
            Application.Quit();
            Host.Reset();
            manager = Manager<TwinkleManager>("chats", chats);
            Assert.Single(manager.GetUnlockedChats(Name.Charlie));
            Assert.False(manager.HasNewChats(Name.Charlie));
            var button = AppButton(PhonePopup.PhoneApp.Twinkle);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Equal(0, button.NotificationCount);
        }

        [Fact]
        public void EachCompletedTierUnlocksTheNextStorybookPost()
        {
            // Three posts with SmcIndex 0, 1 and 2, all locked at the start.
            var posts = Enumerable.Range(0, 3).Select(i => new StorybookPostInfo { SmcIndex = i }).ToList();
            Manager<StorybookManager>("posts", posts);
            GameEventSystem.Events.storybookAnalytics.AddListener(analytics.Add, this);

            // Each event with an empty string unlocks the next locked post in index order. Two
            // calls give true, true, false and the analytics entries "1" and "2".
            GameEventSystem.Events.OnStorybookPostUnlocked.Invoke(string.Empty);
            GameEventSystem.Events.OnStorybookPostUnlocked.Invoke(string.Empty);

            Assert.Equal(new[] { true, true, false }, posts.Select(p => p.Unlocked));
            Assert.Equal(new[] { "1", "2" }, analytics);
            // Both unread unlocks are counted on the Storybook button.
            Assert.Equal(2, AppButton(PhonePopup.PhoneApp.Storybook).NotificationCount);
        }
    }
}
