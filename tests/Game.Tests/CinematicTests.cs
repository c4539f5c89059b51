/*
 * Tests of level cinematics built in code. Intro makes a timeline of look-at, facial-expression
 * and child-activation tracks. Play builds the scene a LevelScheduler needs: shop, balloon
 * manager, camera group, director, cinematics holder, a character named Ella with a blend-shape
 * head, and a Props parent with two children. It then plays a one-level manifest. Resources that a
 * test needs are registered with Host before Play. The constructor clears the static CinePlaying
 * flag and appends intro and shift events in firing order to events, so tests compare whole
 * sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A level's cinematics: timelines of the game's own tracks played by its director controller.</summary>
    public class CinematicTests : GameTest
    {
        /// <summary>
        /// The names of game events in the order they fired; tests compare the whole list.
        /// </summary>
        readonly List<string> events = new List<string>();
        /// <summary>
        /// Filled in by Play so tests can read the director, the character model, the props and the
        /// head.
        /// </summary>
        PlayableDirector director;
        Transform model, props;
        SkinnedMeshRenderer head;

        public CinematicTests()
        {
            // CinePlaying is static, so it is cleared here so that a value from a previous test
            // does not carry over.
            CineDirectorController.CinePlaying = false;
            Host.RegisterResource("Parameters/GameParameters", Host.CreateAsset<GameParameters>());
            Host.RegisterResource("Parameters/ApplicationParameters", Host.CreateAsset<ApplicationParameters>(a =>
                a.supportedRatios = new[] { new ApplicationParameters.sScreenRatio { width = 16, height = 9, cameraZoom = 6 } }));
            // These four listeners are tied to this test and removed in Dispose.
            using (GameEventSystem.Context(this))
            {
                var e = GameEventSystem.Events;
                e.introStarted.AddListener(inGame => events.Add("introStarted"));
                e.requestCloseLoadingScreen.AddListener(() => events.Add("requestCloseLoadingScreen"));
                e.introFinished.AddListener(() => events.Add("introFinished"));
                e.startOfShift.AddListener(l => events.Add("startOfShift"));
            }
        }

        public override void Dispose()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        static void Set(object target, string field, object value)
        {
            // The field is looked up on the runtime type, public or not. GetField returns null for
            // an unknown name, so SetValue then throws and a misspelled field fails at once.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>The intro: Ella turns east and smiles for a second; the props' first child goes off and the second on for
        /// <paramref name="length"/> seconds.</summary>
        static TimelineAsset Intro(double length = 2)
        {
            // The group track names Ella and Props match scene objects made by Play. The last test
            // shows that a group whose name has no object is reported by that name.
            var timeline = Host.CreateAsset<TimelineAsset>();
            var ella = timeline.CreateTrack<GroupTrack>(null, "Ella");
            var look = timeline.CreateTrack<CineLookAtTrack>(ella, "LookAt").CreateClip<CineLookAtClip>();
            ((CineLookAtClip)look.asset).direction = CineLookAtClip.lookAtDirection.east;
            // Look-at and face last 1 s while Show lasts length, so length sets how long the intro
            // runs: 2 s by default, 20 s in the skip test, 1 s for the tutorial.
            look.duration = 1;
            var face = timeline.CreateTrack<CineCharacterExpressionTrack>(ella, "Face").CreateClip<CineCharacterExpressionClip>();
            ((CineCharacterExpressionClip)face.asset).template.facialExpression =
                Host.CreateAsset<FacialExpression>(f => f.settings = new FacialExpression.Settings { mouthSmile = 100 });
            face.duration = 1;
            var propsGroup = timeline.CreateTrack<GroupTrack>(null, "Props");
            var show = timeline.CreateTrack<CineChildrenActivationTrack>(propsGroup, "Show").CreateClip<CineChildrenActivationClip>();
            ((CineChildrenActivationClip)show.asset).template.childrenActivation = new List<bool> { false, true };
            show.duration = length;
            return timeline;
        }

        /// <summary>The level's scenes: the managers, the director, the cinematics holder, Ella and the props; then the
        /// level is played.</summary>
        LevelScheduler Play(TimelineAsset intro, TimelineAsset tutorial = null, Action<GameObject> scene = null, TimelineAsset outro = null,
            List<PlayableScriptableObject> inGame = null)
        {
            // The only level has no shop, a serviceDuration of 60000 and the given in-game
            // timelines.
            var level = new LevelComposition { balancing = Host.CreateAsset<LevelBalancing>(b =>
            {
                b.name = "Level1";
                b.showShop = false;
                b.serviceDuration = 60000;
                b.IngamePlayableData = inGame;
            }) };
            var lobby = Host.CreateAsset<Location>(l => l.levels.Add(level));
            // The manifest's locations field is written by reflection with one location holding
            // this level.
            Host.RegisterResource("LevelsManifest", Host.CreateAsset<LevelsManifest>(m => Set(m, "locations", new[] { lobby })));
            LevelScheduler scheduler = null;
            Host.Build(() =>
            {
                Set(new GameObject("Shop").AddComponent<Shop>(), "AllShopUpgrades", Host.CreateAsset<AllShopUpgrades>());
                new GameObject("BalloonManager").AddComponent<BalloonManager>();
                var canvas = Levels.AudioAndCanvas();
                var cameras = new GameObject("Main Camera").AddComponent<CameraGroup>();
                cameras.gameObject.AddComponent<PlaneProj>();
                // The camera list and the mask image are private fields on CameraGroup, and the
                // mask image is a child of the canvas.
                Set(cameras, "cameras", new[] { cameras.gameObject.AddComponent<Camera>() });
                cameras.GetComponent<Camera>().orthographic = true;
                Set(cameras, "cameraMask", Child(canvas, "CameraMask").AddComponent<Image>());

                var cine = new GameObject("Cinematics");
                director = cine.AddComponent<PlayableDirector>();
                // playOnAwake is off so the director starts only when the level asks.
                director.playOnAwake = false;
                cine.AddComponent<CineDirectorController>();
                var holder = new GameObject("LD").AddComponent<CinematicsHolder>();
                // A null tutorial or outro leaves that holder field null.
                Set(holder, "introAsset", intro);
                Set(holder, "tutorialAfterStoryAsset", tutorial);
                Set(holder, "outroAsset", outro);

                var ella = new GameObject("Ella");
                model = new GameObject("Model").transform;
                model.SetParent(ella.transform);
                var character = ella.AddComponent<Character>();
                Set(character, "characterTransform", model);
                Set(character, "balloonAnchor", model);
                character.characterAnimator = ella.AddComponent<Animator>();
                ella.AddComponent<CinematicCharacter>();
                head = new GameObject("Head").AddComponent<SkinnedMeshRenderer>();
                head.transform.SetParent(ella.transform);
                // A mesh with 18 blend shapes and a shader-less material give the expression clip
                // weights to write, which tests read back at mouthSmileIndex.
                head.sharedMesh = new Mesh { blendShapeCount = 18 };
                head.sharedMaterial = new Material((Shader)null);
                Set(character, "headSkinnedMeshRenderer", head);

                props = new GameObject("Props").transform;
                new GameObject("Box").transform.SetParent(props);
                new GameObject("Gift").transform.SetParent(props);
                // Gift starts inactive, so seeing it active shows that the Show clip ran.
                props.GetChild(1).gameObject.SetActive(false);
                // scene runs after the props and before the scheduler exists, so panels it adds to
                // the canvas are in place when the scheduler is created.
                scene?.Invoke(canvas);
                scheduler = new GameObject("LevelScheduler").AddComponent<LevelScheduler>();
            });
            // The level is played after Build returns, on the finished scene.
            scheduler.Play(level);
            return scheduler;
        }

        /// <summary>The skip panel over the cinematics: skip the cut scene, skip a dialog.</summary>
        static Skip SkipPanel(GameObject canvas)
        {
            // Every field Skip uses is filled by reflection. The two buttons are children named
            // SkipCutScene and SkipDialog, and tests find and click them by those names.
            var panel = Child(canvas, "Skip");
            var skip = panel.AddComponent<Skip>();
            Set(skip, "MainPanel", Child(panel, "MainPanel"));
            Set(skip, "SkipCutSceneButton", Child(panel, "SkipCutScene").AddComponent<Button>());
            Set(skip, "SkipDialogButton", Child(panel, "SkipDialog").AddComponent<Button>());
            Set(skip, "skipButtonCanvasGroup", panel.AddComponent<CanvasGroup>());
            Set(skip, "clickToContinue", Child(panel, "ClickToContinue"));
            Set(skip, "DialogSkipPanel", Child(panel, "DialogSkipPanel"));
            Set(skip, "skipScreenTapImage", panel.AddComponent<Image>());
            return skip;
        }

        static GameObject Child(GameObject parent, string name)
        {
            // The RectTransform is given at creation, and SetParent with false keeps local values
            // rather than world position.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        [Fact]
        public void TheIntroTimelinePlaysItsTracksThenTheShiftStarts()
        {
            Play(Intro());

            // Half a second in, both 1 s clips are active: the props have switched, the smile
            // blend shape reads 100 and CinePlaying is on.
            Assert.True(Host.RunUntil(() => director.time > 0.5, 60));
            Assert.Equal(new[] { "introStarted", "requestCloseLoadingScreen" }, events);
            Assert.False(props.GetChild(0).gameObject.activeSelf);
            Assert.True(props.GetChild(1).gameObject.activeSelf);
            Assert.Equal(100f, head.GetBlendShapeWeight(FacialExpression.mouthSmileIndex));
            Assert.True(CineDirectorController.CinePlaying);

            // By the shift's start the intro events must have fired in this order, the flag must
            // be cleared and the model must face +X, the east of the look-at clip.
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 200));
            Assert.Empty(Host.Exceptions);
            Assert.Equal(new[] { "introStarted", "requestCloseLoadingScreen", "introFinished", "startOfShift" }, events);
            Assert.False(CineDirectorController.CinePlaying);
            Assert.True(Vector3.Angle(model.forward, Vector3.right) < 1f);
        }
    
        [Fact]
        public void ALookAtClipStillToComeLeavesThePlayingOneTurningTheCharacter()
        {
            var intro = Intro();
            // A second clip on the same look-at track starts at 1.5 s and lasts 0.2 s with scaleX
            // -1.
            var flip = intro.GetOutputTracks().OfType<CineLookAtTrack>().First().CreateClip<CineLookAtClip>();
            ((CineLookAtClip)flip.asset).scaleX = -1;
            flip.start = 1.5;
            flip.duration = 0.2;
            Play(intro);

            Assert.True(Host.RunUntil(() => director.time > 0.5, 60));
            // At 0.5 s the flip has not begun, so the parent keeps scale 1 and the model keeps
            // facing east from the first clip.
            Assert.Equal(1f, model.parent.localScale.x);
            Assert.True(Vector3.Angle(model.forward, Vector3.right) < 1f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WithoutAnIntroTimelineTheShiftStartsAtOnce()
        {
            Play(null);

            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 30));
            Assert.Empty(Host.Exceptions);
            // With no intro, introStarted never fires, the director gets no asset and Gift stays
            // off.
            Assert.Equal(new[] { "requestCloseLoadingScreen", "introFinished", "startOfShift" }, events);
            Assert.Null(director.playableAsset);
            Assert.False(props.GetChild(1).gameObject.activeSelf);
        }

        [Fact]
        public void TheSkipButtonEndsTheIntroAndTheShiftStarts()
        {
            Skip skip = null;
            // Intro(20) runs 20 s, so a shift that starts before Time.time reaches 5 shows that
            // the skip cut the intro short.
            Play(Intro(20), scene: canvas => skip = SkipPanel(canvas));
            var button = skip.transform.Find("SkipCutScene").gameObject;

            // The button may not be reachable at first, so the wait ends only when a click can
            // reach it.
            Assert.True(Host.RunUntil(() => Host.CanBeReached(button), 150));
            Assert.True(Host.Click(button));
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 60));
            Assert.Empty(Host.Exceptions);
            Assert.Equal(new[] { "introStarted", "requestCloseLoadingScreen", "introFinished", "startOfShift" }, events);
            Assert.True(Time.time < 5);
        }

        [Fact]
        public void ATutorialFollowsTheStoryOnceAndIsThenRememberedAsWatched()
        {
            // The tutorial is an intro-shaped timeline of 1 s.
            var tutorial = Intro(1);
            var skipDisabled = new List<bool>();
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.tutorialStarted.AddListener(() => events.Add("tutorialStarted"));
                GameEventSystem.Events.tutorialFinished.AddListener(() => events.Add("tutorialFinished"));
                // Each timelineSkipDisable value is recorded, and only a single true is expected.
                GameEventSystem.Events.timelineSkipDisable.AddListener(skipDisabled.Add);
            }
            var scheduler = Play(Intro(), tutorial);

            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 300));
            Assert.Empty(Host.Exceptions);
            // tutorialStarted comes before introFinished, and the tutorial is the last asset the
            // director holds.
            Assert.Equal(new[] { "introStarted", "requestCloseLoadingScreen", "tutorialStarted", "introFinished", "tutorialFinished", "startOfShift" }, events);
            Assert.Same(tutorial, director.playableAsset);
            Assert.Equal(new[] { true }, skipDisabled);
            Assert.True(scheduler.WasTutorialWatched());
        }
    
        /// <summary>The timeline's overlay dialog clip.</summary>
        class OverlayClip : PlayableAsset
        {
            /// <summary>
            /// Handed to each behaviour the graph creates, so the dialog reaches
            /// CinematicOverlayDialogBehaviour.
            /// </summary>
            public OverlayDialog dialog;

            public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
            {
                var playable = ScriptPlayable<CinematicOverlayDialogBehaviour>.Create(graph);
                playable.GetBehaviour().Dialog = dialog;
                return playable;
            }
        }

        /// <summary>
        /// A bare track type that holds OverlayClip in the timeline.
        /// </summary>
        class OverlayTrack : TrackAsset
        {
        }

        [Fact]
        public void AnOverlayDialogHoldsTheIntroUntilItsLastLineIsTapped()
        {
            var intro = Intro();
            // The overlay track sits in a second group named Props. Its clip starts at 0.5 s and
            // lasts 0.1 s.
            var track = intro.CreateTrack<OverlayTrack>(intro.CreateTrack<GroupTrack>(null, "Props"), "Overlay");
            var dialog = Host.CreateAsset<OverlayDialog>(d =>
            {
                d.DialogTimeline.Add(new CharacterDialogStep { Text = "Hello" });
                d.DialogTimeline.Add(new CharacterDialogStep { Text = "Bye" });
            });
            track.CreateClip(Host.CreateAsset<OverlayClip>(c => c.dialog = dialog), 0.5, 0.1);
            // The popup prefab is built under PrefabScope. Its Tap button is wired persistently to
            // FastForward, so a click on Tap reaches the popup.
            Host.RegisterResource("Parameters/PopupList", Host.CreateAsset<PopupList>(l =>
            {
                using (Host.PrefabScope())
                {
                    var go = new GameObject("OverlayDialogPopup", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(Animator));
                    var popup = l.overlayDialogPopup = go.AddComponent<OverlayDialogPopup>();
                    Set(popup, "overlayAnimator", go.GetComponent<Animator>());
                    Set(popup, "characterNameRect", Child(go, "Name").GetComponent<RectTransform>());
                    Set(popup, "textArea", Child(go, "Text").AddComponent<TMPro.TextMeshProUGUI>());
                    Host.AddPersistentListener(Child(go, "Tap").AddComponent<Button>().onClick, popup, nameof(OverlayDialogPopup.FastForward));
                }
            }));
            Play(intro);

            Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<OverlayDialogPopup>(), 60));
            var shown = UnityEngine.Object.FindObjectOfType<OverlayDialogPopup>();
            var text = shown.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
            // After Host.Run(30) the director is still paused at the same time, the overlay flag
            // is on and Ella's animator speed is 0.
            Host.Run(30);
            double held = director.time;
            Assert.Equal(PlayState.Paused, director.state);
            Assert.True(CinematicOverlayDialogBehaviour.OverlayDialogOn);
            Assert.Equal(0f, GameObject.Find("Ella").GetComponent<Animator>().speed);
            Assert.Equal("Hello", text.text);
            var tap = shown.transform.Find("Tap").gameObject;
            // The first tap moves from Hello to Bye without moving the timeline.
            Assert.True(Host.Click(tap));
            Host.Run(10);
            Assert.Equal("Bye", text.text);
            Assert.Equal(held, director.time);

            // Tapping the last line must close the popup, resume the intro and bring the animator
            // speed back to 1.
            Assert.True(Host.Click(tap));
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 200));
            Assert.Empty(Host.Exceptions);
            Assert.False(shown);
            Assert.False(CinematicOverlayDialogBehaviour.OverlayDialogOn);
            Assert.Equal(1f, GameObject.Find("Ella").GetComponent<Animator>().speed);
        }
    
        [Fact]
        public void ADialogHoldsTheIntroWithItsBalloonUntilItIsSkipped()
        {
            // English-only localization with one entry, so the dialog clip's localizationId
            // resolves to a known text.
            Host.RegisterResource("Localization", Host.CreateAsset<Localization>(l =>
            {
                l.supportedLanguages = new[] { SystemLanguage.English };
                Set(l, "languages", new[] { new Localization.LanguageTexts { language = SystemLanguage.English,
                    entries = new[] { new Localization.Entry { key = "intro_hi", text = "Hi there" } } } });
            }));
            Host.RegisterResource("Parameters/BalloonParameters", Host.CreateAsset<BalloonParameters>(p =>
            {
                p.pointers = new BalloonParameters.BalloonPointer[1];
                using (Host.PrefabScope())
                {
                    var go = new GameObject("DialogBalloon", typeof(RectTransform));
                    // A small controller: Closed goes to Open on the Open trigger, then Open goes
                    // to Destroy on Close. Destroy carries a BalloonDestroyedState and exits.
                    var c = new AnimatorController();
                    c.AddParameter("Open", AnimatorControllerParameterType.Trigger);
                    c.AddParameter("Close", AnimatorControllerParameterType.Trigger);
                    var closed = c.AddState("Closed");
                    var open = c.AddState("Open");
                    var destroy = c.AddState("Destroy", 0.2f, ScriptableObject.CreateInstance<BalloonDestroyedState>());
                    closed.AddTransition(open, "Open");
                    open.AddTransition(destroy, "Close");
                    destroy.AddExitTransition();
                    go.AddComponent<Animator>().runtimeAnimatorController = c;
                    var balloon = p.dialogBalloonPrefab = go.AddComponent<DialogBalloon>();
                    balloon.dialogText = Child(go, "Text").AddComponent<TMPro.TextMeshProUGUI>();
                    balloon.textRect = balloon.dialogText.rectTransform;
                    balloon.sizeFitter = balloon.balloonRect = Child(go, "Fitter").GetComponent<RectTransform>();
                }
            }));
            var intro = Intro();
            // The dialog clip sits on a new Ella group and starts at 0.5 s.
            var line = intro.CreateTrack<CinematicDialogTrack>(intro.CreateTrack<GroupTrack>(null, "Ella"), "Dialog").CreateClip<CinematicDialogClip>();
            line.start = 0.5;
            ((CinematicDialogClip)line.asset).localizationId = "intro_hi";
            Skip skip = null;
            Play(intro, scene: canvas => skip = SkipPanel(canvas));

            Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogBalloon>(), 60));
            var shown = UnityEngine.Object.FindObjectOfType<DialogBalloon>();
            Host.Run(30);
            // While the balloon shows, the director is paused and the balloon holds the localized
            // text.
            Assert.Equal(PlayState.Paused, director.state);
            Assert.Equal("Hi there", shown.dialogText.text);
            var button = skip.transform.Find("SkipDialog").gameObject;
            Assert.True(Host.Click(button));

            // The SkipDialog click resumes the director at once, before any further frame runs.
            Assert.Equal(PlayState.Playing, director.state);
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 200));
            Assert.Empty(Host.Exceptions);
            // shown tests false because Unity's equality treats a destroyed object as null.
            Assert.False(shown);
        }
    
        [Fact]
        public void AfterTheResultTheOutroTimelinePlaysAndEnds()
        {
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.outroStarted.AddListener(inGame => events.Add("outroStarted"));
                GameEventSystem.Events.outroFinished.AddListener(() => events.Add("outroFinished"));
            }
            // With no intro and Intro as the outro, the shift starts first; clearing events then
            // leaves only the outro's events to compare.
            Play(null, outro: Intro());
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 30));
            events.Clear();

            // the result popup's Continue button
            GameEventSystem.Events.endOfShiftContinuePressed.Invoke();
            Assert.True(Host.RunUntil(() => director.time > 0.5, 60));
            Assert.True(CineDirectorController.CinePlaying);
            Assert.True(props.GetChild(1).gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => events.Contains("outroFinished"), 200));
            Assert.Empty(Host.Exceptions);
            // requestCloseLoadingScreen fires between outroStarted and outroFinished.
            Assert.Equal(new[] { "outroStarted", "requestCloseLoadingScreen", "outroFinished" }, events);
            Assert.False(CineDirectorController.CinePlaying);
        }
    
        [Fact]
        public void ATimelineSummonedInTheShiftPlaysOverItAndAnIndexWithoutOneIsIgnored()
        {
            using (GameEventSystem.Context(this))
                GameEventSystem.Events.inGameCinematicFinished.AddListener(() => events.Add("inGameCinematicFinished"));
            var scene = Host.CreateAsset<PlayableScriptableObject>(p => p.playable = Intro());
            // Index 0 of the in-game list holds null and index 1 holds the timeline.
            Play(null, inGame: new List<PlayableScriptableObject> { null, scene });
            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 30));
            events.Clear();

            // Index 0 holds null and index 2 is past the list's end, so neither call may start
            // anything.
            CineDirectorController.Instance.SummonEventPlayable(0);
            CineDirectorController.Instance.SummonEventPlayable(2);
            Host.Run(10);
            Assert.False(CineDirectorController.CinePlaying);
            Assert.Null(director.playableAsset);

            CineDirectorController.Instance.SummonEventPlayable(1);
            Assert.True(Host.RunUntil(() => director.time > 0.5, 60));
            // While the summoned timeline plays, both CinePlaying and the gameplay-event flag are
            // on.
            Assert.True(CineDirectorController.CinePlaying && LevelScheduler.Instance.IsPlayingGameplayEvent());
            Assert.True(props.GetChild(1).gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => events.Contains("inGameCinematicFinished"), 200));
            Assert.Empty(Host.Exceptions);
            // The in-game timeline raises introStarted too, followed by its own finished event.
            Assert.Equal(new[] { "introStarted", "inGameCinematicFinished" }, events);
            Assert.False(CineDirectorController.CinePlaying || LevelScheduler.Instance.IsPlayingGameplayEvent());
        }

        [Fact]
        public void ATrackWhoseObjectIsMissingOrLacksItsComponentIsLeftOutAndTheIntroStillEnds()
        {
            var errors = new List<string>();
            // Only error-level log messages are collected, so the two reports can be looked for.
            Application.LogCallback log = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            Application.logMessageReceived += log;
            var intro = Intro();
            // The Carl group has no object in the scene. The look-at track under a second Props
            // group targets an object with no character.
            intro.CreateTrack<CineLookAtTrack>(intro.CreateTrack<GroupTrack>(null, "Carl"), "LookAt").CreateClip<CineLookAtClip>();
            intro.CreateTrack<CineLookAtTrack>(intro.CreateTrack<GroupTrack>(null, "Props"), "LookAt").CreateClip<CineLookAtClip>();
            Play(intro);

            Assert.True(Host.RunUntil(() => events.Contains("startOfShift"), 200));
            Application.logMessageReceived -= log;
            Assert.Empty(Host.Exceptions);
            // Both bad tracks are reported and left out, while Ella's look-at and the Show track
            // still take effect.
            Assert.Contains("Director controller couldn't find an object named 'Carl'", errors);
            Assert.Contains("Track 'LookAt' found no CharacterBehaviour on 'Props'", errors);
            Assert.True(Vector3.Angle(model.forward, Vector3.right) < 1f);
            Assert.True(props.GetChild(1).gameObject.activeSelf);
        }
    }
}
