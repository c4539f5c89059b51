// The start: does what the engine does when the game is launched. It registers the scenes and the Resources assets
// (built in code, see Scenes.cs), loads scene 0 and runs frames, printing the game's log and the events it raises.
using System;
using System.IO;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Each run is a new player's first launch: progress (PlayerPrefs) goes to a folder of its own.
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
            try { return Start(); }
            finally { try { Directory.Delete(Host.PersistentDataPath, true); } catch (IOException) { } }
        }

        static int Start()
        {
            GameScenes.Register();
            Trace();
            SceneManager.LoadScene(0);

            // The first launch plays the game's intro, then the first level: the player finds Carl the mouse
            // whenever he shows up, until the shift ends.
            if (!Host.RunUntil(() => { FindCarl(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(); }, 3000))
                return Fail("no level result");
            Host.RunSeconds(2);
            var popup = LevelScheduler.Instance.GetResultPopup();
            Print(popup.GetType().Name + " open: score " + AutoSingleton<ScoreSystem>.Instance.GetScore() + ", stars " + AutoSingleton<ScoreSystem>.Instance.GetStarsReached()
                  + "; the player clicks Continue");
            Host.Click(popup.transform.Find("Continue").gameObject);
            if (!Host.RunUntil(() => Location.GetCurrentLocation() == LevelsManifest.Instance.GetLocations()[0] && !LevelScheduler.Instance, 600))
                return Fail("no world map");
            Host.RunSeconds(4);
            foreach (var node in UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>())
                Print(Describe(node));
            Application.Quit();
            foreach (var e in Host.Exceptions)
                Console.Error.WriteLine(e);
            return Host.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>Clicks Carl the mouse if he is showing.</summary>
        public static void FindCarl()
        {
            var carl = UnityEngine.Object.FindObjectOfType<FindTheMouseGame>();
            if (carl && carl.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shown"))
            {
                Print("clicking Carl");
                Host.ClickAt(PlaneProj.GetMainCamera().WorldToScreenPoint(carl.transform.position));
            }
        }

        /// <summary>What a level's node on the world map shows.</summary>
        public static string Describe(WorldMapDayButton_UI node)
        {
            int stars = 0;
            while (node.transform.Find("Star" + (stars + 1)) is Transform star && star.gameObject.activeSelf)
                stars++;
            // a node being unlocked plays its unlock animation
            bool unlocked = !node.transform.Find("lockedButton").gameObject.activeSelf || node.GetComponent<Animator>().enabled;
            return string.Format("world map: day {0} {1}, {2} star(s)", node.GetBalancing().levelNumber, unlocked ? "open" : "locked", stars);
        }

        static int Fail(string why)
        {
            Print("FAILED: " + why);
            return 1;
        }

        static void Print(string what)
        {
            Console.WriteLine("[{0,6:0.00}s] {1}", Time.unscaledTime, what);
        }

        /// <summary>Prints the scenes as they load and the game events that mark the way.</summary>
        static void Trace()
        {
            SceneManager.sceneLoaded += (scene, mode) => Print("scene loaded: " + scene.name);
            var e = GameEventSystem.Events;
            e.requestOpenLoadingScreen.AddListener(() => Print("requestOpenLoadingScreen"));
            e.loadingScreenOpened.AddListener(() => Print("loadingScreenOpened"));
            e.requestCloseLoadingScreen.AddListener(() => Print("requestCloseLoadingScreen"));
            e.startingLocationLoad.AddListener(l => Print("startingLocationLoad " + l.name));
            e.gameIntroStarted.AddListener(from => Print("gameIntroStarted " + from));
            e.gameIntroFinished.AddListener(() => Print("gameIntroFinished"));
            e.levelLoaded.AddListener(l => Print("levelLoaded " + l.Name));
            e.levelReady.AddListener(l => Print("levelReady " + l.Name));
            e.cinematicRequested.AddListener(() => Print("cinematicRequested"));
            e.introFinished.AddListener(() => Print("introFinished"));
            e.openShop.AddListener(() => Print("openShop"));
            e.shoppingFinished.AddListener(() => Print("shoppingFinished"));
            e.startOfShift.AddListener(l => Print("startOfShift " + l.Name));
            e.spawnCustomer.AddListener(c => Print("spawnCustomer " + c));
            e.mouseFound.AddListener(m => Print("mouseFound"));
            e.scoreChanged.AddListener(s => Print("scoreChanged " + s));
            e.endOfShift.AddListener(() => Print("endOfShift"));
            e.levelFinished.AddListener(() => Print("levelFinished"));
            e.onResultScreen.AddListener(b => Print("onResultScreen " + b.name));
            e.endOfShiftContinuePressed.AddListener(() => Print("endOfShiftContinuePressed"));
            e.outroFinished.AddListener(() => Print("outroFinished"));
            e.levelLeft.AddListener(() => Print("levelLeft"));
            e.firstResultPlayed.AddListener(b => Print("firstResultPlayed " + b.name));
        }
    }
}
