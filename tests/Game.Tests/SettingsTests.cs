/*
 * Builds the audio manager and the pause menu by hand in the test host, then checks that the
 * menu's sliders drive the mixer's exposed volumes, that focus changes mute and restore the master
 * volume, and that slider values survive a host reset. Two more tests check the quality setting:
 * one against the hearts' trails, and one made while the performance manager is still measuring a
 * first run. Private fields are filled by reflection through Set, standing in for what the prefabs
 * hold.
 */
using System.Linq;
using System.Reflection;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings: the pause menu's volume sliders, the audio manager and its mixer; the quality.</summary>
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Mixer parameter names that Audio exposes and Volume reads back.
        /// </summary>
        const string Master = "GlobalMasterVolume", Music = "GlobalMusicVolume", Sfx = "GlobalSFXVolume";

        public override void Dispose()
        {
            LevelScheduler.StopCurrentLevel();
            base.Dispose();
        }

        /// <summary>
        /// GetField returns null for a misspelt name or a public field, and SetValue on that null
        /// throws a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>The game's audio manager, whose mixer exposes the three volumes.</summary>
        static AudioMixer Audio()
        {
            // Each exposed volume starts at 0 dB, so a read before any slider moves gives full
            // volume.
            var mixer = new AudioMixer();
            foreach (var name in new[] { Master, Music, Sfx })
                mixer.exposedParameters[name] = 0;
            Host.Build(() => new GameObject("Audio").AddComponent<AudioManager>().masterMixer = mixer);
            // One host step follows the build before the caller gets the mixer.
            Host.Step();
            return mixer;
        }

        /// <summary>The pause menu's two sliders, wired to it as in the prefab.</summary>
        static Slider[] Menu()
        {
            var sliders = new Slider[2];
            Host.Build(() =>
            {
                var go = new GameObject("PauseMenu", typeof(RectTransform));
                var menu = go.AddComponent<PauseMenu>();
                for (int i = 0; i < 2; i++)
                {
                    // Slider 0 is wired to OnMusicVolumeChanged and slider 1 to
                    // OnSoundVolumeChanged as persistent listeners, so setting a slider's value
                    // later calls the menu.
                    sliders[i] = Host.CreateChild(go.transform, "Slider" + i, typeof(Slider)).GetComponent<Slider>();
                    Host.AddPersistentListener(sliders[i].onValueChanged, menu, i == 0 ? nameof(PauseMenu.OnMusicVolumeChanged) : nameof(PauseMenu.OnSoundVolumeChanged));
                }
                // These strings must match PauseMenu's private instance field names exactly.
                Set(menu, "musicSlider", sliders[0]);
                Set(menu, "soundSlider", sliders[1]);
                Set(menu, "musicImage", go.AddComponent<Image>());
                Set(menu, "soundImage", Host.CreateChild(go.transform, "Sound", typeof(Image)).GetComponent<Image>());
                Set(menu, "buildNumberText", go.AddComponent<TextMeshProUGUI>());
            });
            return sliders;
        }

        static float Volume(AudioMixer mixer, string name)
        {
            // The success flag GetFloat returns is ignored; only the out value is used.
            mixer.GetFloat(name, out float value);
            return value;
        }

        [Fact]
        public void VolumeSlidersSetTheMixerInDecibelsAndAreKeptAcrossRuns()
        {
            var mixer = Audio();
            var sliders = Menu();
            // New sliders start at 1, which is full volume, and the music channel reads 0 dB.
            Assert.Equal(new[] { 1f, 1f }, new[] { sliders[0].value, sliders[1].value });
            Assert.Equal(0f, Volume(mixer, Music));

            sliders[0].value = 0.1f;
            sliders[1].value = 0f;
            // A slider at 0.1 is expected to give -20 dB, which matches 20·log10(0.1), checked to
            // three decimal places; a slider at 0 is expected to give the -80 dB floor.
            Assert.Equal(-20f, Volume(mixer, Music), 3);
            Assert.Equal(-80f, Volume(mixer, Sfx));

            // the game losing the focus mutes it; regaining it brings back the master volume (full: 0 dB)
            Host.Focus(false);
            Assert.Equal(-80f, Volume(mixer, Master));
            Host.Focus(true);
            Assert.Equal(0f, Volume(mixer, Master));
            Assert.Empty(Host.Exceptions);

            // the sliders' values are written at once: they are there when the game starts again
            Host.Reset();
            mixer = Audio();
            Assert.Equal(-20f, Volume(mixer, Music), 3);
            Assert.Equal(-80f, Volume(mixer, Sfx));
            // A second menu reads its sliders back from what the first one stored: 0.1 and 0.
            sliders = Menu();
            Assert.Equal(new[] { 0.1f, 0f }, new[] { sliders[0].value, sliders[1].value });
        }

        [Fact]
        public void LowQualityChosenInTheSettingsTakesTheTrailsOffTheLevelsHearts()
        {
            // FeedbackTests.Level builds a level and returns the object that pops the hearts; the
            // performance manager is added next to it.
            var vfx = FeedbackTests.Level();
            Host.Build(() => new GameObject("Performance").AddComponent<PerformanceManager>());
            // Hearts from the first pass stay in the scene, so the high-quality pass counts 1 only
            // if the low-quality heart still has no trail.
            foreach (var (hd, trails) in new[] { (false, 0), (true, 1) })
            {
                PerformanceManager.UserSetQuality(hd);
                vfx.PopHeart(false, Vector2.zero, Vector2.one, showTrail: true);
                Assert.Equal(trails, Object.FindObjectsOfType<SpinningHeart_UI>().Count(h => h.Image.enabled && h.Particles.isPlaying));
            }
            AssertNoExceptionButTheAdEngines();
        }

        [Fact]
        public void AQualityChosenWhileTheFirstRunMeasuresTheDeviceStaysChosen()
        {
            // a first run on a device drawing 60 frames a second: the quality is measured from the first customer on
            Host.FrameStep = 1f / 60f;
            // The finally block puts FrameStep back to 1/30, even when an assertion fails, so
            // later tests run at that step.
            try
            {
                // With minimumCustomerToStartProbing at 0, measuring can begin with the first
                // customer.
                Host.Build(() => Set(new GameObject("Performance").AddComponent<PerformanceManager>(), "minimumCustomerToStartProbing", 0));
                Example.GameScenes.Register();
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                Assert.True(Host.RunUntil(() => Object.FindObjectOfType<Customer>(), 6000));
                // The quality is chosen 5 seconds in, while measuring is under way; the next 20
                // seconds leave time for measuring to end.
                Host.RunSeconds(5);
                PerformanceManager.UserSetQuality(false);
                Host.RunSeconds(20);
                // Measuring has ended without overriding the player's Low choice, and the frame
                // rate target is 60.
                Assert.Equal((false, PerformanceManager.Quality.Low), (PerformanceManager.IsProbing, PerformanceManager.CurrentQuality));
                Assert.Equal(60, Application.targetFrameRate);
                AssertNoExceptionButTheAdEngines();
            }
            finally
            {
                Host.FrameStep = 1f / 30f;
            }
        }
    }
}
