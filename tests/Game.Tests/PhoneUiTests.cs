/*
 * End-to-end tests of the phone on the world map. MainScreen loads the first scene with the intro
 * marked as played and waits for MainScreenController. Each test then puts hand-built popups into
 * PopupManager.popupList and builds an app button whose click calls the main screen's
 * "On<App>ButtonPressed" handler. Clicking through Host opens the popup, and the test reads back
 * its rendered children, such as entries, bubbles, post items and page text, by child name. The
 * builders fill private serialized fields through Set, Child and Prefab; the overscroll test
 * instead hooks sceneLoaded with AddChapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using Example;
using LanriTec;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Name = TwinkleCorrespondent.TwinkleCorrespondentName;

namespace Game.Tests
{
    /// <summary>The phone on the world map (example/): its app buttons open the apps' popups.</summary>
    public class PhoneUiTests : GameTest
    {
        public override void Dispose()
        {
            // sceneLoaded is a static event, so without this the AddChapter handler would stay
            // attached and run on later tests' scene loads.
            SceneManager.sceneLoaded -= AddChapter;
            GameEventSystem.UnregisterFromAllEvents(this);
            base.Dispose();
        }

        static void Set(object target, string field, object value)
        {
            // Same rule as in the other test class: the exact name of a private instance field
            // declared on the runtime type, otherwise SetValue is called on null.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            // Every child gets a RectTransform first, then the requested components, so UI
            // children always have a rect even when no component types are passed.
            return Host.CreateChild(parent.transform, name, components.Prepend(typeof(RectTransform)).ToArray());
        }

        static MainScreenController MainScreen()
        {
            // The intro flag is saved before scene 0 loads. RunUntil then waits for
            // MainScreenController.Instance, with 600 as its limit, and the assertion fails if the
            // instance never appears.
            PlayerData.SaveInt(GameStart.PLAYED_INTRO_KEY, 1);
            GameScenes.Register();
            SceneManager.LoadScene(0);
            Assert.True(Host.RunUntil(() => MainScreenController.Instance, 600));
            // An extra second lets the main screen finish starting up before tests read or click
            // anything on it.
            Host.RunSeconds(1);
            return MainScreenController.Instance;
        }

        /// <summary>A second chapter on the world map, as a map of two chapters holds it.</summary>
        static void AddChapter(Scene scene, LoadSceneMode mode)
        {
            // As a sceneLoaded handler, this runs on every scene load; it does nothing in scenes
            // without a MainScreenController.
            var main = Object.FindObjectOfType<MainScreenController>();
            if (!main)
                return;
            // Reads the controller's private chapters list and appends a chapter with ChapterId 2,
            // its own HotelExterior and a single colour. The map then holds two chapters.
            var chapters = (List<MainScreenController.ChapterInfo>)typeof(MainScreenController).GetField("chapters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            Host.Build(() =>
            {
                var chapter = new GameObject("Chapter2", typeof(RectTransform)).AddComponent<LevelNodesContainer>();
                chapter.ChapterId = 2;
                var hotel = new GameObject("Hotel2").AddComponent<HotelExterior>();
                chapters.Add(new MainScreenController.ChapterInfo { LevelNodesContainer = chapter, hotelExterior = hotel, Colors = new List<Color> { Color.red } });
            });
        }

        [Fact]
        public void OverscrollingTheLevelNodesPreviewsThenOpensTheChapterBeside()
        {
            // The hook is attached before MainScreen loads the scene, so the second chapter is
            // already in the list when the map sets up.
            SceneManager.sceneLoaded += AddChapter;
            var main = MainScreen();
            var nodes = GameObject.Find("LevelNodes").GetComponent<ScrollRect>();
            var days = nodes.content.GetComponentsInChildren<WorldMapDayButton_UI>();
            // Two day buttons belong to the first chapter, which is the one shown at start.
            Assert.Equal(2, days.Length);

            // dragged past its start, the strip shows the chapter before: the first chapter's is the last one
            nodes.horizontalNormalizedPosition = -0.1f;
            // At -0.1, a single frame only previews, and no chapter change is asserted yet.
            Host.Step();
            AssertNoExceptionButTheAdEngines();
            nodes.horizontalNormalizedPosition = -0.3f;
            // Pushing further to -0.3 and waiting two seconds is expected to switch to chapter 2.
            Host.RunSeconds(2);
            AssertNoExceptionButTheAdEngines();
            Assert.Equal(2, main.CurrentChapter);
            // After the switch, the strip's content holds no day buttons, and the first chapter's
            // buttons stay parented under "Chapter1" rather than being destroyed.
            Assert.Empty(nodes.content.GetComponentsInChildren<WorldMapDayButton_UI>());
            Assert.All(days, d => Assert.Equal("Chapter1", d.transform.parent.name));
        }

        /// <summary>The app's button on the phone's home screen, loaded with the main screen, which it asks to open the app.</summary>
        static PhoneAppButton AppButton(PhonePopup.PhoneApp app)
        {
            PhoneAppButton appButton = null;
            Host.Build(() =>
            {
                var go = new GameObject(app + "Button", typeof(RectTransform), typeof(Image));
                // The badge is a real child of the button, so the hierarchy matches what
                // GetComponentsInChildren-style lookups expect.
                var badge = Child(go, "Badge", typeof(CanvasGroup), typeof(TextMeshProUGUI)).AddComponent<NotificationCounter>();
                Set(badge, "canvasGroup", badge.GetComponent<CanvasGroup>());
                Set(badge, "countText", badge.GetComponent<TextMeshProUGUI>());
                badge.gameObject.SetActive(false);
                appButton = go.AddComponent<PhoneAppButton>();
                Set(appButton, "appType", app);
                Set(appButton, "button", go.AddComponent<Button>());
                Set(appButton, "notifObject", badge);
                Set(appButton, "lockObject", Child(go, "Lock"));
                Set(appButton, "smallParticleVFX", Host.CreatePrefab("Particle", typeof(RectTransform)));
                // Unlike the other test class, the animator has no controller here, because these
                // tests do not read animator parameters.
                Set(appButton, "buttonAnimator", go.AddComponent<Animator>());
                // Wires onClick to the main screen method named from the app; for Twinkle that is
                // "OnTwinkleButtonPressed", with the button as its argument. MainScreen must have
                // run first so that MainScreenController.Instance is set.
                Host.AddPersistentListener(go.GetComponent<Button>().onClick, MainScreenController.Instance, "On" + app + "ButtonPressed", appButton);
            });
            return appButton;
        }

        /// <summary>Snapgram's popup: a feed scrolled post by post, three in view, the centred one counting as the page.</summary>
        static PhoneSnapgram SnapgramPopup()
        {
            // The popup is built inside PrefabScope; returning from inside the using block still
            // disposes the scope.
            using (Host.PrefabScope())
            {
                var go = new GameObject("PhoneSnapgram", typeof(RectTransform), typeof(CanvasGroup));
                var popup = go.AddComponent<PhoneSnapgram>();
                // The post prefab exposes pictureImage, lockedGroup and button. The test later
                // finds lockedGroup by that child name.
                var item = Prefab<SnapgramPostItem>("Post", "pictureImage", "lockedGroup", "button");
                Set(item, "rect", item.GetComponent<RectTransform>());
                // Each post item carries a ScrollObject aimed at its own rect, while the scroll's
                // ScrollObjects list starts empty.
                item.gameObject.AddComponent<ScrollObject>().RectTransform = item.GetComponent<RectTransform>();
                Set(popup, "snapgramPostPrefab", item);

                var view = Child(go, "Scroll", typeof(ScrollRect));
                var content = Child(view, "Content", typeof(GridLayoutGroup));
                var scroll = view.AddComponent<HorizontalScroll>();
                scroll.ScrollObjects = new List<ScrollObject>();
                scroll.ScrollRect = view.GetComponent<ScrollRect>();
                scroll.ScrollRect.content = content.GetComponent<RectTransform>();
                scroll.Center = Child(view, "Center").GetComponent<RectTransform>();
                scroll.Grid = content;
                scroll.GridLayoutGroup = content.GetComponent<GridLayoutGroup>();
                // Fixed 300 by 300 cells, with one visible object, two items in the right window,
                // focus on the border and a scroll speed of 0.3, set as the Snapgram test needs.
                scroll.GridLayoutGroup.cellSize = new Vector2(300, 300);
                scroll.DragRect = scroll.ScrollRect.content;
                scroll.VisibleObjectsAmount = 1;
                scroll.itemsRightWindowAmount = 2;
                scroll.FocusOnBorder = true;
                scroll.ScrollSpeed = 0.3f;
                Set(popup, "scroll", scroll);
                // postsContainer is the same rect as DragRect and the ScrollRect content, so posts
                // the popup spawns land inside the scrolled grid.
                Set(popup, "postsContainer", scroll.DragRect);
                Set(popup, "page", Child(go, "Page", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Set(popup, "sideMaskLeft", Child(go, "MaskLeft", typeof(Image)).GetComponent<Image>());
                Set(popup, "sideMaskRight", Child(go, "MaskRight", typeof(Image)).GetComponent<Image>());
                var zoom = Child(go, "Zoom", typeof(Image));
                // The zoom object starts inactive, so the test can tell whether a click on a post
                // turned it on.
                zoom.SetActive(false);
                Set(popup, "zoomObject", zoom);
                Set(popup, "zoomImage", zoom.GetComponent<Image>());
                return popup;
            }
        }

        /// <summary>
        /// Builds a prefab-like object whose root already has an Image and a Button, then fills
        /// each named private field of T. Each child is named after its field, which Text and
        /// transform.Find rely on.
        /// </summary>
        static T Prefab<T>(string name, params string[] parts) where T : MonoBehaviour
        {
            using (Host.PrefabScope())
            {
                var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
                var c = go.AddComponent<T>();
                foreach (var part in parts)
                {
                    var field = typeof(T).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance);
                    var type = field.FieldType;
                    // A Button field reuses the root's Button. A RectTransform or GameObject field
                    // gets a bare child. Any other component type gets a child carrying that
                    // component; for example, a TextMeshProUGUI field "nameText" yields a child
                    // "nameText" with that text.
                    var child = type == typeof(Button) ? go : type == typeof(RectTransform) || type == typeof(GameObject) ? Child(go, part) : Child(go, part, type);
                    // GameObject fields receive the child itself; every other field receives the
                    // child's component of the field type.
                    Set(c, part, type == typeof(GameObject) ? (object)child : child.GetComponent(type));
                    // A TierIcon child also needs an Image, which is assigned to its tierImage
                    // field.
                    if (type == typeof(TierIcon))
                        Set(child.GetComponent<TierIcon>(), "tierImage", child.AddComponent<Image>());
                }
                return c;
            }
        }

        /// <summary>Twinkle's popup: a tab per profile, the profile's chats and the chosen chat's messages.</summary>
        static PhoneTwinkle TwinklePopup(params TwinkleCorrespondent[] profiles)
        {
            using (Host.PrefabScope())
            {
                var go = new GameObject("PhoneTwinkle", typeof(RectTransform), typeof(CanvasGroup));
                var popup = go.AddComponent<PhoneTwinkle>();
                // Chat entries expose avatarImage, nameText, selectedObject and button, and the
                // test reads nameText back through Text.
                Set(popup, "chatEntryPrefab", Prefab<PhoneTwinkleChatEntry>("Entry", "avatarImage", "nameText", "selectedObject", "button"));
                foreach (var bubble in new[] { "sender", "receiver" })
                    Set(popup, bubble + "MessagePrefab", Prefab<PhoneTwinkleMessageBubble>(bubble, "avatarImage", "senderNameText", "messageText"));
                var messages = Child(go, "Messages", typeof(ScrollRect));
                // The messages view's content has a ContentSizeFitter. The next three fields point
                // at parts of this one view.
                var content = Child(messages, "Content", typeof(ContentSizeFitter));
                messages.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                Set(popup, "messagesScrollView", messages.GetComponent<ScrollRect>());
                Set(popup, "messagesContent", content.GetComponent<RectTransform>());
                Set(popup, "messagesScrollRect", messages.GetComponent<RectTransform>());
                Set(popup, "chatsContent", Child(go, "Chats").GetComponent<RectTransform>());
                foreach (var image in new[] { "profileAvatarImage", "messagesTopMask", "messagesBottomMask" })
                    Set(popup, image, Child(go, image, typeof(Image)).GetComponent<Image>());
                Set(popup, "profileNameText", Child(go, "ProfileName", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                // One ProfileInfo per profile, in the given order, matched by one tab per profile
                // in the same order.
                Set(popup, "availableProfiles", profiles.Select(p => new PhoneTwinkle.ProfileInfo { Correspondent = p }).ToList());
                Set(popup, "profileTabs", profiles.Select(p =>
                {
                    var tab = Prefab<PhoneTwinkleProfileTab>("Tab" + p.Name, "avatarImage", "selectedObject", "lockObject", "notificationObject", "button");
                    // Tabs are parented to the popup root in profile order, so
                    // GetComponentsInChildren returns them as Ella, Charlie, Sandra for the test's
                    // indices.
                    tab.transform.SetParent(go.transform, false);
                    return tab;
                }).ToList());
                return popup;
            }
        }

        static string Text(Component owner, string part)
        {
            // transform.Find with a plain name looks only at direct children, so the part must sit
            // directly under the owner.
            return owner.transform.Find(part).GetComponent<TextMeshProUGUI>().text;
        }

        static PhoneTwinkleChatEntry[] Entries(PhoneTwinkle popup)
        {
            return popup.GetComponentsInChildren<PhoneTwinkleChatEntry>();
        }

        static IEnumerable<string> Bubbles(PhoneTwinkle popup)
        {
            // Formats each bubble as "<object name>: <sender name> <message>", for example
            // "sender(Clone): Ella message0".
            return popup.GetComponentsInChildren<PhoneTwinkleMessageBubble>().Select(b => b.name + ": " + Text(b, "senderNameText") + " " + Text(b, "messageText"));
        }

        static TwinkleChat.TwinkleDialog Dialog(TwinkleCorrespondent other, params Name[] senders)
        {
            // Each sender in order gets TextLocKey "message" plus its index, so the first message
            // is "message0" and the second "message1".
            var messages = senders.Select((n, i) => new TwinkleChat.TwinkleDialog.TwinkleMessageInfo { Sender = n, TextLocKey = "message" + i }).ToList();
            return new TwinkleChat.TwinkleDialog { OtherCorrespondent = other, Messages = messages };
        }

        [Fact]
        public void TwinkleOpensOnTheUnlockedChatsOfItsFirstProfileWithTheirMessages()
        {
            MainScreen();
            // NameLocKey is set to the enum name, so the displayed names read Ella, Charlie and
            // Sandra in the assertions.
            var people = new[] { Name.Ella, Name.Charlie, Name.Sandra }.Select(n => Host.CreateAsset<TwinkleCorrespondent>(c => { c.Name = n; c.NameLocKey = n.ToString(); })).ToArray();
            var chats = new List<TwinkleChat>
            {
                new TwinkleChat { Id = "a", HeroCorrespondent = people[0], Dialogs = new List<TwinkleChat.TwinkleDialog> { Dialog(people[1], Name.Ella, Name.Charlie) } },
                new TwinkleChat { Id = "b", HeroCorrespondent = people[0], Dialogs = new List<TwinkleChat.TwinkleDialog> { Dialog(people[2], Name.Sandra) } },
                new TwinkleChat { Id = "c", HeroCorrespondent = people[1], Dialogs = new List<TwinkleChat.TwinkleDialog> { Dialog(people[2], Name.Charlie) } },
            };
            // Replaces the live manager's chat list, then unlocks "a" and "c"; "b", Ella with
            // Sandra, stays locked.
            Set(TwinkleManager.Instance, "chats", chats);
            GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke("a");
            GameEventSystem.Events.OnTwinkleChatUnlocked.Invoke("c");
            var read = new List<string>();
            // The listener is added after the unlocks, so it records only what opening the popup
            // reports.
            GameEventSystem.Events.twinkleAnalytics.AddListener(read.Add, this);
            PopupManager.popupList.PhoneTwinklePopup = TwinklePopup(people);
            var button = AppButton(PhonePopup.PhoneApp.Twinkle);
            // The two unlocked chats, "a" and "c", give a count of 2.
            Assert.Equal(2, button.NotificationCount);

            Assert.True(Host.Click(button.gameObject));
            Host.RunSeconds(1);
            AssertNoExceptionButTheAdEngines();
            var popup = Object.FindObjectOfType<PhoneTwinkle>();
            Assert.True(popup && popup.isActiveAndEnabled);
            // Ella's chat with Charlie, its messages in Ella's bubble then Charlie's; Sandra's chat is still locked
            Assert.Equal(new[] { "Charlie" }, Entries(popup).Select(e => Text(e, "nameText")));
            Assert.Equal(new[] { "sender(Clone): Ella message0", "receiver(Clone): Charlie message1" }, Bubbles(popup));
            // Opening Ella's chat with Charlie is expected to report "Charlie" once.
            Assert.Equal(new[] { "Charlie" }, read);
            // Sandra heads no chat yet: her tab stays locked
            var tabs = popup.GetComponentsInChildren<PhoneTwinkleProfileTab>();
            // Ella heads "a" and Charlie heads "c", both unlocked, so their tabs are interactable.
            Assert.Equal(new[] { true, true, false }, tabs.Select(t => t.GetComponent<Button>().interactable));

            // Charlie's tab: his chat with Ella (from his side) and his own with Sandra, the last one open
            Host.Click(tabs[1].gameObject);
            Host.RunSeconds(1);
            Assert.Equal(new[] { "Ella", "Sandra" }, Entries(popup).Select(e => Text(e, "nameText")));
            // Charlie's own chat "c" opens by default, and his single message shows in a sender
            // bubble.
            Assert.Equal(new[] { "sender(Clone): Charlie message0" }, Bubbles(popup));
            Host.Click(Entries(popup)[0].gameObject);
            Host.RunSeconds(1);
            // Opening chat "a" from Charlie's side flips the bubbles: Ella's message0 is now the
            // receiver's, and Charlie's message1 the sender's.
            Assert.Equal(new[] { "receiver(Clone): Ella message0", "sender(Clone): Charlie message1" }, Bubbles(popup));
            AssertNoExceptionButTheAdEngines();
            // Both chats have now been read, so a freshly built button shows 0 and Ella reports no
            // new chats.
            Assert.Equal(0, AppButton(PhonePopup.PhoneApp.Twinkle).NotificationCount);
            Assert.False(TwinkleManager.Instance.HasNewChats(Name.Ella));
        }

        /// <summary>Storybook's popup: one post at a time, a post per reputation tier.</summary>
        static PhoneStorybook StorybookPopup()
        {
            using (Host.PrefabScope())
            {
                var go = new GameObject("PhoneStorybook", typeof(RectTransform), typeof(CanvasGroup));
                var popup = go.AddComponent<PhoneStorybook>();
                // The post prefab fills every named field through Prefab; the tier icon fields
                // also receive their tierImage there.
                var post = Prefab<StorybookPostItem>("Post", "unlockedTierGroup", "lockedTierGroup", "cardElla", "ellaStatusText",
                    "tierCurrentGroup", "tierNextGroup", "tierIconCurr", "tierIconNext", "tierTitleCurrText", "tierTitleNextText", "tierLikesCurrText",
                    "tierLikesNextText", "gaugeFill", "gaugeKnob", "gaugeKnobStartPoint", "gaugeKnobEndPoint", "likesHolder", "likesText", "rewardGroup",
                    "rewardLockedGroup", "rewardImage", "rewardImageBg", "rewardDescriptionText", "rewardTierTitleText", "gaugeParticles", "gaugeScalePulse", "rewardUnlockVfx");
                Set(post, "rect", post.GetComponent<RectTransform>());
                // A FadeInOut on the post prefab, which each spawned post carries along.
                post.gameObject.AddComponent<FadeInOut>();
                Set(popup, "storybookPostPrefab", post);
                Set(popup, "postsContainer", Child(go, "Posts").GetComponent<RectTransform>());
                // The page and likes texts are children named "Page" and "Likes", so Page and Text
                // can find them.
                Set(popup, "pageText", Child(go, "Page", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Set(popup, "grandTotalLikesText", Child(go, "Likes", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                return popup;
            }
        }

        static string Page(PhonePopup popup)
        {
            // Both the Snapgram and Storybook builders create a direct child named "Page", so this
            // works for either popup.
            return Text(popup, "Page");
        }

        [Fact]
        public void StorybookShowsThePostsOfTheCompletedTiersThenOpensOnTheLast()
        {
            MainScreen();
            var tiers = SmcManager.Instance.SmcSettings.SmcTiers;
            // Adds Tier2 with MaxScore 300 and Tier3 with MaxScore 600 to the loaded settings; the
            // score of 700 set below is above both.
            tiers.Add(new SmcTier { Name = "Tier2", MaxScore = 300 });
            tiers.Add(new SmcTier { Name = "Tier3", MaxScore = 600 });
            StorybookManager.Instance.GetAllPosts().AddRange(Enumerable.Range(0, 3).Select(i => new StorybookPostInfo { SmcIndex = i }));
            SmcManager.Instance.SmcScore = 700;
            // Three events with an empty string unlock the three posts in turn, giving the button
            // a count of 3.
            for (int i = 0; i < 3; i++)
                GameEventSystem.Events.OnStorybookPostUnlocked.Invoke(string.Empty);
            PopupManager.popupList.PhoneStorybookPopup = StorybookPopup();
            var button = AppButton(PhonePopup.PhoneApp.Storybook);
            Assert.Equal(3, button.NotificationCount);

            // the first opening fills each post's likes in turn, up to the last
            Assert.True(Host.Click(button.gameObject));
            Host.RunSeconds(1);
            var popup = Object.FindObjectOfType<PhoneStorybook>();
            // The first opening starts on page 1 of 3. Twelve more seconds are allowed for the
            // likes to fill post by post up to 3/3, with the total reading the score, 700.
            Assert.Equal("1/3", Page(popup));
            Host.RunSeconds(12);
            AssertNoExceptionButTheAdEngines();
            Assert.Equal("3/3", Page(popup));
            Assert.Equal("700", Text(popup, "Likes"));
            // Opening the popup has read every post, so a fresh button shows 0.
            Assert.Equal(0, AppButton(PhonePopup.PhoneApp.Storybook).NotificationCount);
            popup.Close();
            Host.RunSeconds(1);

            // all tiers completed, it opens again on the last post
            Assert.True(Host.Click(button.gameObject));
            Host.RunSeconds(1);
            // The second opening has nothing new to fill and is expected to land straight on page
            // 3/3.
            Assert.Equal("3/3", Page(Object.FindObjectOfType<PhoneStorybook>()));
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void SnapgramOpensFromThePhoneOnItsUnlockedPostsAndReadsThemAll()
        {
            MainScreen();
            // Four levels numbered 1 to 4, each given a post in the live manager's list, all
            // locked at the start.
            var levels = Enumerable.Range(1, 4).Select(n => Host.CreateAsset<LevelBalancing>(b => b.levelNumber = n)).ToList();
            SnapgramManager.Instance.GetAllPosts().AddRange(levels.Select(l => new SnapgramPostInfo { Level = l }));
            PopupManager.popupList.PhoneSnapgramPopup = SnapgramPopup();
            // no post unlocked yet: the app stays locked
            Host.Click(AppButton(PhonePopup.PhoneApp.Snapgram).gameObject);
            Host.RunSeconds(1);
            // With nothing unlocked, the click opens no popup, so no PhoneSnapgram exists after a
            // second.
            Assert.False(Object.FindObjectOfType<PhoneSnapgram>());

            // Unlocks the middle two posts, levels 2 and 3, giving a count of 2.
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(levels[1]);
            GameEventSystem.Events.OnSnapgramPostUnlocked.Invoke(levels[2]);
            var button = AppButton(PhonePopup.PhoneApp.Snapgram);
            Assert.Equal(2, button.NotificationCount);

            Assert.True(Host.Click(button.gameObject));
            Host.RunSeconds(1);
            AssertNoExceptionButTheAdEngines();
            var popup = Object.FindObjectOfType<PhoneSnapgram>();
            Assert.True(popup && popup.isActiveAndEnabled);
            var posts = popup.GetComponentsInChildren<SnapgramPostItem>();
            // Only the two unlocked posts report Unlocked, and each locked post shows its
            // lockedGroup child.
            Assert.Equal(new[] { false, true, true, false }, posts.Select(p => p.Unlocked));
            Assert.Equal(new[] { true, false, false, true }, posts.Select(p => p.transform.Find("lockedGroup").gameObject.activeSelf));
            // the centred post is the page: the first and last posts are only seen beside another
            Assert.Equal("2/2", Page(popup));
            // The same button instance reads 0 after the popup opens, and so does a newly built
            // one.
            Assert.Equal(0, button.NotificationCount);
            Assert.Equal(0, AppButton(PhonePopup.PhoneApp.Snapgram).NotificationCount);

            // a locked post does not zoom; an unlocked one does
            var zoom = popup.transform.Find("Zoom").gameObject;
            // posts[0] is locked and must leave zoom off; posts[1] is unlocked and turns it on.
            Host.Click(posts[0].gameObject);
            Assert.False(zoom.activeSelf);
            Host.Click(posts[1].gameObject);
            Assert.True(zoom.activeSelf);

            popup.Close();
            Host.RunSeconds(1);
            // After Close and a second, the popup compares false through Unity's overloaded bool,
            // meaning its object has been destroyed.
            Assert.False(popup);
            AssertNoExceptionButTheAdEngines();
        }
    }
}
