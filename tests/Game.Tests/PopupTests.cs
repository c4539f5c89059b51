/*
 * Tests how the popup manager stacks windows that come from a popup list registered as a resource.
 * Each test starts with an empty stack and time running. It opens windows, runs frames, then
 * checks the stack order, the sibling order, canvas visibility and the pause state. The
 * constructor assembles the list's three window prefabs in code through Window, fills their
 * private fields by reflection through Set, and makes their children through Child, before the
 * host builds a scene holding a Config and the audio and canvas setup. Dispose unpauses time again
 * so a paused test does not carry its pause over.
 */
using System.Reflection;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Windows opened and closed from the PopupList by the PopupManager.</summary>
    public class PopupTests : GameTest
    {
        public PopupTests()
        {
            // The stack is static, so windows left by an earlier test would otherwise show up in
            // this test's stack assertions.
            PopupManager.stack.Clear();
            TimeManager.IsPaused = false;
            // The list is registered before Host.Build, so it is already in place when the built
            // scene runs.
            Host.RegisterResource("Parameters/PopupList", Host.CreateAsset<PopupList>(l =>
            {
                l.pauseMenu = Window<PauseMenu>("PauseMenu", m =>
                {
                    // Each serialized reference gets its own freshly made child, so none of these
                    // menu fields is left null when the menu opens.
                    foreach (var name in new[] { "musicSlider", "soundSlider" })
                        Set(m, name, Child(m.gameObject, name).AddComponent<Slider>());
                    foreach (var name in new[] { "exitButtons", "restoreButton", "supportButton", "facebookButton" })
                        Set(m, name, Child(m.gameObject, name));
                    Set(m, "buildNumberText", Child(m.gameObject, "Build").AddComponent<TextMeshProUGUI>());
                });
                // The blocker is given only the background image it draws.
                l.Blocker = Window<UI_Blocker>("Blocker", b => Set(b, "backgroundImage", b.gameObject.AddComponent<Image>()));
                l.CreditsPopup = Window<CreditsPopup>("Credits", c =>
                {
                    // isFullScreen is the flag that makes the credits hide the windows beneath
                    // them, as AFullScreenWindowHidesTheOnesBelowUntilItCloses checks.
                    Set(c, "isFullScreen", true);
                    Set(c, "creditsText", Child(c.gameObject, "Text").AddComponent<TextMeshProUGUI>());
                });
            }));
            Host.Build(() =>
            {
                new GameObject("Config").AddComponent<Config>();
                Levels.AudioAndCanvas();
            });
        }

        public override void Dispose()
        {
            TimeManager.IsPaused = false;
            base.Dispose();
        }

        /// <summary>
        /// DeclaredOnly finds a field only on the type that declares it, so the loop climbs
        /// BaseType until a match is found; inherited private fields are reached this way. If no
        /// type declares the name, t becomes null after object and the next GetField throws a
        /// NullReferenceException, failing the test.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); ; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
        }

        static GameObject Child(GameObject parent, string name)
        {
            // RectTransform is given at creation because these children are UI elements; SetParent
            // with false keeps local values instead of preserving world position.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A window prefab with the animator windows have: "open" plays the opening (the opened state's
        /// behaviour), "close" the closing, in unscaled time.</summary>
        static T Window<T>(string name, System.Action<T> build) where T : PopupBaseWindow
        {
            using (Host.PrefabScope())
            {
                var go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
                var c = new AnimatorController();
                c.AddParameter("open", AnimatorControllerParameterType.Trigger);
                c.AddParameter("close", AnimatorControllerParameterType.Trigger);
                // The 'open' trigger moves Closed to Opened, which lasts 0.3 s and runs the
                // opened-state behaviour. Opened then passes to Idle with no trigger. 'close'
                // moves Idle to Closing for 0.3 s, and Closing returns to Closed. A close
                // therefore needs 0.3 s, which is why the tests wait 0.5 or 1 second.
                var closed = c.AddState("Closed", 0f);
                var opened = c.AddState("Opened", 0.3f, ScriptableObject.CreateInstance<BaseWindowOpenedState>());
                var idle = c.AddState("Idle");
                var closing = c.AddState("Closing", 0.3f, ScriptableObject.CreateInstance<BaseWindowClosedState>());
                closed.AddTransition(opened, "open");
                opened.AddTransition(idle);
                idle.AddTransition(closing, "close");
                closing.AddTransition(closed);
                var animator = go.AddComponent<Animator>();
                animator.runtimeAnimatorController = c;
                // Unscaled time lets the windows animate while the pause menu holds time still.
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                var window = go.AddComponent<T>();
                build(window);
                return window;
            }
        }

        [Fact]
        public void ThePauseMenuFreezesTimeInAShiftUntilItIsClickedAgain()
        {
            // The argument true is the in-shift case, which pauses time; three frames let the
            // window open.
            PauseMenu.OnPauseClicked(true);
            Host.Run(3);
            var menu = PauseMenu.Menu;
            Assert.True(menu.isActiveAndEnabled);
            Assert.Equal(new PopupBaseWindow[] { menu }, PopupManager.stack);
            Assert.True(TimeManager.IsPaused);
            // Over the ten frames Time.time must not advance while paused.
            float time = Time.time;
            Host.Run(10);
            Assert.Equal(time, Time.time);

            PauseMenu.OnPauseClicked(true);
            // Half a second of unscaled time covers the 0.3 s closing state.
            Host.RunSeconds(0.5f);
            Assert.Empty(Host.Exceptions);
            Assert.False(TimeManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(PopupManager.stack);
            // Unity's bool conversion of a destroyed object is false, so this asserts that the
            // closed menu was destroyed.
            Assert.False(menu);

            // from the main menu, the pause menu does not stop time
            PauseMenu.OnPauseClicked(false);
            Host.Run(3);
            // PauseMenu.Menu is read again because the earlier instance has been destroyed.
            Assert.True(PauseMenu.Menu.isActiveAndEnabled);
            Assert.False(TimeManager.IsPaused);
        }

        [Fact]
        public void AFullScreenWindowHidesTheOnesBelowUntilItCloses()
        {
            var menu = PopupManager.PopWindow(PopupManager.popupList.pauseMenu);
            Host.Run(3);
            var credits = PopupManager.PopWindow(PopupManager.popupList.CreditsPopup);
            Host.Run(3);
            Assert.Equal(new PopupBaseWindow[] { menu, credits }, PopupManager.stack);
            // Index 1 puts the credits after the menu under the same parent, so the credits draw
            // on top.
            Assert.Equal(1, credits.transform.GetSiblingIndex());
            Assert.False(menu.canvas.enabled);
            // GetFromStack finds the menu even though it is not the top window.
            Assert.Same(menu, PopupManager.GetFromStack<PauseMenu>());

            credits.Close();
            Host.RunSeconds(1);
            Assert.Empty(Host.Exceptions);
            Assert.Equal(new PopupBaseWindow[] { menu }, PopupManager.stack);
            Assert.True(menu.canvas.enabled);
            Assert.False(credits);
        }
    
        [Fact]
        public void AWindowThatUsesTheBlockerOpensItBeneathItselfAndClosesItWithItself()
        {
            // The flag is set on the list's prefab, so the window that PopWindow opens carries it.
            Set(PopupManager.popupList.pauseMenu, "usesBlocker", true);
            var menu = PopupManager.PopWindow(PopupManager.popupList.pauseMenu);
            Host.Run(3);
            var blocker = Object.FindObjectOfType<UI_Blocker>();
            Assert.Equal(new PopupBaseWindow[] { blocker, menu }, PopupManager.stack);
            // A lower sibling index draws the blocker beneath the menu.
            Assert.True(blocker.transform.GetSiblingIndex() < menu.transform.GetSiblingIndex());

            menu.Close();
            Host.RunSeconds(1);
            Assert.Empty(Host.Exceptions);
            Assert.Empty(PopupManager.stack);
            // The blocker only has to end inactive, not destroyed.
            Assert.False(blocker.isActiveAndEnabled);
        }
    }
}
