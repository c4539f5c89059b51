using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : GameTest
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        public override void Dispose()
        {
            Host.SystemLanguage = SystemLanguage.English;
            base.Dispose();
        }

        static Localization.Entry[] Entries(params string[] keysAndTexts)
        {
            return Enumerable.Range(0, keysAndTexts.Length / 2)
                .Select(i => new Localization.Entry { key = keysAndTexts[2 * i], text = keysAndTexts[2 * i + 1] }).ToArray();
        }

        // the game's texts asset with English and French, French with its own font
        static TMP_FontAsset Texts()
        {
            var frenchFont = Host.CreateAsset<TMP_FontAsset>();
            Host.RegisterResource("Localization", Host.CreateAsset<Localization>(l =>
            {
                l.supportedLanguages = new[] { SystemLanguage.English, SystemLanguage.French };
                typeof(Localization).GetField("languages", Private).SetValue(l, new[]
                {
                    new Localization.LanguageTexts { language = SystemLanguage.English, entries = Entries("game_ok", "OK", "likes", "{0} likes left") },
                    new Localization.LanguageTexts { language = SystemLanguage.French, font = frenchFont, entries = Entries("game_ok", "D'accord") },
                });
            }));
            return frenchFont;
        }

        static TextMeshProUGUI Text(string key)
        {
            var text = new GameObject(key).AddComponent<TextMeshProUGUI>();
            var localizer = text.gameObject.AddComponent<TextLocalizer>();
            typeof(TextLocalizer).GetField("localizationKey", Private).SetValue(localizer, key);
            return text;
        }

        [Fact]
        public void TextsFollowTheChosenLanguage()
        {
            var frenchFont = Texts();
            TextMeshProUGUI ok = null, likes = null, cursor = null;
            StorybookTutorial tutorial = null;
            Host.Build(() =>
            {
                ok = Text("game_ok");
                likes = Text("likes");
                tutorial = new GameObject("Tutorial").AddComponent<StorybookTutorial>();
                typeof(StorybookTutorial).GetField("likesRemainingTextLocalizer", Private).SetValue(tutorial, likes.GetComponent<TextLocalizer>());
                cursor = new GameObject("Cursor").AddComponent<TextMeshProUGUI>();
            });
            cursor.gameObject.AddComponent<LocalizedFontOverrider>();
            tutorial.SetLikesRemainig(3);
            Assert.Equal(("OK", "3 likes left", null), (ok.text, likes.text, cursor.font));

            var changes = new List<string>();
            int changed = 0;
            GameEventSystem.Events.onLocalizationChange.AddListener(names => changes.AddRange(names));
            GameEventSystem.Events.localizationChanged.AddListener(() => changed++);
            LocalizationOptions.FrenchLanguage();
            Assert.Equal(("D'accord", "likes", frenchFont), (ok.text, likes.text, cursor.font));
            Assert.Equal(new[] { "English", "French" }, changes);
            LocalizationOptions.FrenchLanguage();
            Assert.Equal((2, 2), (changes.Count, changed));

            PlayerPrefs.Save();
            Host.Reset();
            Texts();
            Assert.Equal("D'accord", Localization.Localize("game_ok"));
        }

        [Fact]
        public void TheStartingLanguageIsTheLastChosenOneWhenStillSupported()
        {
            Host.SystemLanguage = SystemLanguage.German;
            Texts();
            Assert.Equal(SystemLanguage.English, Localization.Instance.CurrentLanguage);
            Assert.True(Localization.HasKey("likes"));

            LocalizationOptions.ChineseLanguage();
            Assert.False(Localization.HasKey("likes"));
            Assert.Equal("game_ok", Localization.Localize("game_ok"));
            PlayerPrefs.Save();
            Host.Reset();
            Host.SystemLanguage = SystemLanguage.French;
            Texts();
            Assert.Equal(SystemLanguage.French, Localization.Instance.CurrentLanguage);
        }

        [Fact]
        public void TheBuildConfigNarrowsTheLanguages()
        {
            Host.SystemLanguage = SystemLanguage.French;
            Texts();
            Host.RegisterResource("SplashScreenParameters", Host.CreateAsset<SplashScreenParameters>(p => p.splashs = new List<SplashScreenParameters.Splash>()));
            Assert.Equal("D'accord", Localization.Localize("game_ok"));
            LoadBuildConfig("config");

            Assert.Equal(new[] { SystemLanguage.English }, Localization.Instance.supportedLanguages);
            Assert.Equal("OK", Localization.Localize("game_ok"));
        }

        [Fact]
        public void AMissingBuildConfigStillEndsTheLoadingWithAllLanguages()
        {
            Texts();
            LoadBuildConfig("missing");

            Assert.Equal(new[] { SystemLanguage.English, SystemLanguage.French }, Localization.Instance.supportedLanguages);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>Boots the build config by that name from StreamingAssets/Configs, as the splash scene does, until it has loaded.</summary>
        static void LoadBuildConfig(string name)
        {
            var configs = Host.CreateAsset<ConfigManager>(c =>
            {
                typeof(ConfigManager).GetField("path", Private).SetValue(c, "Configs");
                typeof(ConfigManager).GetField("config", Private).SetValue(c, name);
            });
            bool loaded = false;
            Host.Build(() =>
            {
                var go = new GameObject("Boot");
                var config = go.AddComponent<Config>();
                config.OnLoaded = new UnityEngine.Events.UnityEvent();
                config.OnLoaded.AddListener(() => loaded = true);
                go.AddComponent<LoadJsonConfigData>().ConfigManager = configs;
            });
            Assert.True(Host.RunUntil(() => loaded, 100));
        }
    }
}
