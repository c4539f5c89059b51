using ELRENOR;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The texts the level pops over the play to tell the player what happens.</summary>
    public class FeedbackTests : GameTest
    {
        public override void Dispose()
        {
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>A text effect's animator: it shows until the trigger, then goes away with its canvas.</summary>
        static Animator Effect(GameObject go, string trigger)
        {
            var c = new AnimatorController();
            c.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
            var show = c.AddState("Show");
            var disappear = c.AddState("Disappear", 0.3f, ScriptableObject.CreateInstance<VFXAnimationState>());
            show.AddTransition(disappear, trigger);
            disappear.AddExitTransition();
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = c;
            return animator;
        }

        /// <summary>The first level of the example's scenes, its shift started.</summary>
        internal static VFXManager Level()
        {
            GameScenes.Register();
            SceneManager.LoadScene(0);
            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<Customer>(), 3000));
            return Object.FindObjectOfType<VFXManager>();
        }

        [Fact]
        public void AFeedbackMessageShowsItsTextForItsDelayThenLeavesWithItsCanvas()
        {
            var vfx = Level();
            var prefab = Host.CreatePrefab("SimpleText", typeof(RectTransform)).AddComponent<VFXSimpleText>();
            prefab.messageText = Host.CreateChild(prefab.transform, "Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            prefab.myAnimator = Effect(prefab.gameObject, "Disappear");
            // the example's scene holds no simple text
            Levels.Set(vfx, "simpleTextVFXPrefab", prefab);
            GameEventSystem.Events.showFeedbackMessage.Invoke(new FeedbackSimpleText { text = "3", delayBeforeDisappear = 900 });
            Host.RunSeconds(0.8f);
            var shown = Object.FindObjectOfType<VFXSimpleText>();
            Assert.Equal("3", shown.messageText.text);
            var canvas = shown.parentCanvas;
            Assert.True(canvas);
            Host.RunSeconds(0.6f);
            Assert.False(shown);
            Assert.False(canvas);
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void EachStarReachedIsAnnouncedOnceWithItsIconsForLongerTheHigherTheStarAndAClickSkipsIt()
        {
            Level();
            var score = AutoSingleton<ScoreSystem>.Instance;
            score.IncreaseScore(30);
            Host.Step();
            var first = Object.FindObjectOfType<VFXMessageFeedbackUI>();
            Assert.Equal(1, first.GetComponentsInChildren<UnityEngine.UI.Image>().Length);
            score.IncreaseScore(10);
            Host.RunSeconds(0.9f);
            Assert.Single(Object.FindObjectsOfType<VFXMessageFeedbackUI>());
            Host.RunSeconds(0.5f);
            Assert.False(first);

            // 40 to 90 crosses the second and third stars: 1200 and 1400 ms, two and three icons
            score.IncreaseScore(50);
            Host.Step();
            var shown = Object.FindObjectsOfType<VFXMessageFeedbackUI>();
            Assert.Equal(new[] { 2, 3 }, System.Array.ConvertAll(shown, m => m.GetComponentsInChildren<UnityEngine.UI.Image>().Length));
            Host.RunSeconds(1.6f);
            Assert.Single(Object.FindObjectsOfType<VFXMessageFeedbackUI>());
            Host.ClickAt(Vector2.zero);
            Host.Step();
            Assert.Empty(Object.FindObjectsOfType<VFXMessageFeedbackUI>());
            AssertNoExceptionButTheAdEngines();
        }
    }
}
