/*
 * Builds the satisfaction meter, a PC station and tier popups from bare GameObjects, fills their
 * private fields through Levels.Set, and checks how served customers' points fill the meter tier
 * by tier. Ui makes each piece as a RectTransform child of the given parent. The first test
 * follows points from the PC to the meter's text and its floating rewards. The second checks that
 * a tier popup with no reward stops the level clock and the hero until it is tapped, and Dispose
 * resets the static bonus modifier and stops the level.
 */
using System.Collections.Generic;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The satisfaction meter (SMC): what served customers bring, tier by tier.</summary>
    public class SmcTests : GameTest
    {
        public override void Dispose()
        {
            SmcManager.BonusPerCustomerValueModifier = 1f;
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>
        /// Passing false to SetParent keeps the child's local position, rotation and scale instead
        /// of its world ones; a null parent leaves the object at the scene root.
        /// </summary>
        static T Ui<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static SMCMeter Meter()
        {
            // The meter's root has no parent; its parts are children of it.
            var meter = Ui<SMCMeter>("SmcMeter", null);
            meter.gameObject.AddComponent<GraphicRaycaster>();
            var t = meter.transform;
            Levels.Set(meter, "fillImage", Ui<Image>("Fill", t).gameObject.AddComponent<FillImage>());
            Levels.Set(meter, "followersRectTransform", Ui<RectTransform>("Followers", t));
            Levels.Set(meter, "followersText", Ui<TextMeshProUGUI>("FollowersText", t));
            Levels.Set(meter, "TierText", Ui<TextMeshProUGUI>("Tier", t));
            foreach (var name in new[] { "smcMeterAnimator", "followersCounterAnimator", "followersIconAnimator", "tierAnimator" })
                Levels.Set(meter, name, Ui<Animator>(name, t));
            var icon = Ui<TierIcon>("TierIcon", t);
            Levels.Set(icon, "iconAnimator", icon.gameObject.AddComponent<Animator>());
            Levels.Set(icon, "tierImage", icon.gameObject.AddComponent<Image>());
            Levels.Set(meter, "tierIcon", icon);
            // The reward object and its text child are built under Host.PrefabScope and handed to
            // the meter as smcRewardPrefab; the test later finds the copies by the "Reward" start
            // of their names.
            using (Host.PrefabScope())
            {
                var reward = new GameObject("Reward", typeof(RectTransform));
                Ui<TextMeshProUGUI>("Text", reward.transform);
                Levels.Set(meter, "smcRewardPrefab", reward);
            }
            return meter;
        }

        static DesktopPCStation Pc()
        {
            var pc = new GameObject("PC").AddComponent<DesktopPCStation>();
            pc.pointable = pc.gameObject.AddComponent<Pointable>();
            // Each name is a private field of the PC, filled with an empty GameObject.
            foreach (var name in new[] { "pcNotif", "upload", "uploadButton", "outline" })
                Levels.Set(pc, name, new GameObject(name));
            Levels.Set(pc, "indicator", pc.gameObject.AddComponent<Image>());
            Levels.Set(pc, "uploadingFill", new GameObject("Uploading").AddComponent<Image>());
            Levels.Set(pc, "progressText", pc.gameObject.AddComponent<TextMeshProUGUI>());
            return pc;
        }

        [Fact]
        public void ACustomerLeavingThePcWithItsPhotoUploadedBringsItsClassPointsUpToTheLastTiersMaximum()
        {
            DesktopPCStation pc = null;
            SMCMeter meter = null;
            Customer customer = null;
            Levels.Start(scene: () =>
            {
                Levels.Set(new GameObject("Smc").AddComponent<SmcManager>(), "smcSettings", Host.CreateAsset<SmcSettings>(s =>
                {
                    // A single tier of 100 points, and customers of SMC type B earn 40 each.
                    s.SmcTiers = new List<SmcTier> { new SmcTier { Name = "T1", MaxScore = 100 } };
                    s.SmcCustomerClass = new List<SmcCustomerClass> { new SmcCustomerClass { CharacterSmcType = CustomerParameters.CharacterSmcType.B, RewardPerCustomer = 40 } };
                }));
                meter = Meter();
                pc = Pc();
                customer = StationTests.Customer();
            });
            // The customer gets a default CustomerParameters, which the test expects to earn the
            // 40 of class B.
            Levels.Set(customer, "parameters", new CustomerParameters());
            var text = GameObject.Find("FollowersText").GetComponent<TextMeshProUGUI>();
            // The meter text shows score/maximum followed by a space.
            Assert.Equal("0/100 ", text.text);

            // the photo upgrade's bonus: 40 * 1.5 = 60 points a customer
            SmcManager.BonusPerCustomerValueModifier = 1.5f;
            var rewards = new List<string>();
            // 60 gives "60/100", the next 60 is cut to 40 to give "100/100", and the third adds
            // nothing.
            foreach (var expected in new[] { "60/100 ", "100/100 ", "100/100 " })
            {
                // Each pass puts the same customer back on the PC and frees the station, which is
                // when points are expected.
                Levels.Set(pc, "currentCustomer", customer);
                pc.FreeStation();
                Host.RunSeconds(1);
                Assert.Equal(expected, text.text);
                foreach (var r in meter.GetComponentsInChildren<TextMeshProUGUI>())
                    if (r.transform.parent.name.StartsWith("Reward")) rewards.Add(r.text);
                Host.RunSeconds(1);
            }
            // the second gain is clipped to what fits; the last tier full, the third is dropped
            Assert.Equal(new[] { "+60", "+40" }, rewards.ToArray());
            Assert.Equal(100, SmcManager.Instance.SmcScore);
            Assert.Empty(Host.Exceptions);

            // the meter goes with its level, and the next level's end no longer reaches it
            GameEventSystem.Events.onClearLevel.Invoke();
            Host.Step();
            GameEventSystem.Events.levelFinished.Invoke();
        }

        /// <summary>The tier popup, its texts and icon, with no opening animation.</summary>
        static TierPopup TierPopupPrefab()
        {
            using (Host.PrefabScope())
            {
                var popup = new GameObject("TierPopup", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(Animator)).AddComponent<TierPopup>();
                foreach (var name in new[] { "tierTitleText", "rewardDescriptionText" })
                    Levels.Set(popup, name, Ui<TextMeshProUGUI>(name, popup.transform));
                Levels.Set(popup, "tierRewardImage", Ui<Image>("Reward", popup.transform));
                var icon = Ui<TierIcon>("TierIcon", popup.transform);
                Levels.Set(icon, "iconAnimator", icon.gameObject.AddComponent<Animator>());
                Levels.Set(icon, "tierImage", icon.gameObject.AddComponent<Image>());
                Levels.Set(popup, "tierIcon", icon);
                return popup;
            }
        }

        [Fact]
        public void ATierWithoutARewardHoldsTheLevelClockUntilItsPopupIsTapped()
        {
            // The SMC tutorial key is saved as 1 before the level starts.
            PlayerData.SaveInt(TierPopup.SmcTutorialPrefsKey, 1);
            // The popup list is registered at Parameters/PopupList with the prefab built above as
            // its TierPopup.
            Host.RegisterResource("Parameters/PopupList", Host.CreateAsset<PopupList>(l => l.TierPopup = TierPopupPrefab()));
            Levels.Start(scene: () =>
            {
                Levels.Set(new GameObject("Smc").AddComponent<SmcManager>(), "smcSettings", Host.CreateAsset<SmcSettings>(s =>
                    s.SmcTiers = new List<SmcTier> { new SmcTier { Name = "T1", MaxScore = 100 }, new SmcTier { Name = "T2", MaxScore = 200 } }));
                Meter();
                new GameObject("Shop").AddComponent<Shop>();
                Levels.Hero();
            });
            var hero = Object.FindObjectOfType<Hero>().GetComponent<Character>().characterAnimator;
            // 100 points reach T1's maximum exactly; the popup is expected on screen within 3
            // seconds.
            SmcManager.Instance.AnySMCScore(Vector3.zero, 100);
            Host.RunSeconds(3);
            var popup = Object.FindObjectOfType<TierPopup>();
            Assert.False(popup.DisplayReward);
            // With no reward shown, levelTime must not move for a full second, and the hero's
            // animator speed must be 0.
            int t = LevelScheduler.levelTime;
            Host.RunSeconds(1);
            Assert.Equal(t, LevelScheduler.levelTime);
            Assert.Equal(0f, hero.speed);

            // After the tap the popup is destroyed, and one second of running adds close to 1000
            // to levelTime (900 to 1100 allowed), with the hero moving again at speed 1.
            popup.OnScreenClicked();
            Host.RunSeconds(1);
            Assert.False(popup);
            Assert.InRange(LevelScheduler.levelTime, t + 900, t + 1100);
            Assert.Equal(1f, hero.speed);
            Assert.Empty(Host.Exceptions);
        }
    }
}
