/*
 * Checks three kinds of singleton: ScoreSystem, made on first access when no scene holds one;
 * Config, kept when its own scene is loaded again; and ScriptableObject settings loaded from a
 * resource path. The score test counts scoreChanged events to show that a destroyed instance stops
 * reacting and that a new instance starts at 0.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SingletonTests : GameTest
    {
        [Fact]
        public void AnAutoSingletonIsCreatedWhenTheSceneHasNone()
        {
            // quickAssignPoints of 20 makes a heart worth 1.5 give 30 points, since 20 × 1.5 = 30.
            Host.RegisterResource("Parameters/GameParameters", Host.CreateAsset<GameParameters>(p => p.quickAssignPoints = 20));
            int changes = 0;
            GameEventSystem.Events.scoreChanged.AddListener(s => changes++);
            Assert.False(ScoreSystem.HasBeenInstantiated);

            var score = ScoreSystem.Instance;
            Assert.True(ScoreSystem.HasBeenInstantiated);
            Assert.Same(score, ScoreSystem.Instance);
            // First access also makes a GameObject named ScoreSystem carrying that instance.
            Assert.Same(score, GameObject.Find("ScoreSystem").GetComponent<ScoreSystem>());
            Host.Step();
            GameEventSystem.Events.quickAssignHeartReachedScore.Invoke(1.5f);
            Assert.Equal((30, 1), (score.GetScore(), changes));

            // Destroy takes effect at the next step; after it the heart event changes nothing and
            // changes stays at 1.
            Object.Destroy(score.gameObject);
            Host.Step();
            GameEventSystem.Events.quickAssignHeartReachedScore.Invoke(1f);
            Assert.Equal(1, changes);
            // The next access makes a fresh instance whose score is 0.
            Assert.NotSame(score, ScoreSystem.Instance);
            Assert.Equal(0, ScoreSystem.Instance.GetScore());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void APersistentSingletonOutlivesItsSceneAndItsLaterCopies()
        {
            // Each load of scene 0, "Boot", builds a Config titled "first" and a plain Scenery
            // object.
            Host.RegisterScene(0, "Boot", () =>
            {
                new GameObject("Config").AddComponent<Config>().gameTitle = "first";
                new GameObject("Scenery");
            });
            SceneManager.LoadScene("Boot");
            Host.Step();
            var config = Config.Instance;
            Assert.Equal("first", config.gameTitle);

            // The reload builds a second Config; after two runs only the first one is left, while
            // the reloaded Scenery can still be found.
            SceneManager.LoadScene("Boot");
            Host.Run(2);
            Assert.Same(config, Config.Instance);
            Assert.Single(Object.FindObjectsOfType<Config>());
            Assert.NotNull(GameObject.Find("Scenery"));
        }

        [Fact]
        public void SettingsAssetsLoadFromTheirResourcesFolder()
        {
            Host.RegisterResource("GameParameters", Host.CreateAsset<GameParameters>());
            // An asset registered at the bare path "GameParameters" does not count, so HasAsset
            // stays false.
            Assert.False(ScriptableObjectSingleton<GameParameters>.HasAsset);

            var parameters = Host.CreateAsset<GameParameters>();
            var manifest = Host.CreateAsset<LevelsManifest>();
            // GameParameters is read from Parameters/GameParameters, and LevelsManifest from the
            // resources root.
            Host.RegisterResource("Parameters/GameParameters", parameters);
            Host.RegisterResource("LevelsManifest", manifest);
            Assert.Same(parameters, ScriptableObjectSingleton<GameParameters>.Instance);
            Assert.Same(manifest, ScriptableObjectSingleton<LevelsManifest>.Instance);
        }
    }
}
