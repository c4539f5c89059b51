// The start: does what the engine does when the game is launched. It registers the scenes and the Resources assets
// (built in code, see Scenes.cs), loads scene 0 and runs frames, printing the game's log and the events it raises.
using System;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Progress (PlayerPrefs) is kept in the engine's persistent data folder from one run to the next.
            GameScenes.Register();
            Trace();
            SceneManager.LoadScene(0);

            // The first launch plays the game's intro, then the first level: the player serves the customers and finds
            // Carl the mouse whenever he shows up, until the shift ends. A later launch starts on the world map.
            if (!Host.RunUntil(() => { Play(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup() || MainScreenController.Instance; }, 3000))
                return Fail("no level result and no world map");
            bool laterRun = !LevelScheduler.Instance;
            if (!laterRun && !ShowResult())
                return Fail("no world map");
            Host.RunSeconds(4);
            foreach (var node in UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>())
                Print(Describe(node));

            // Then the player plays the next open level from the world map, to its result and back to the map.
            if (!PlayFromMap())
                return Fail("no level played from the world map");
            Host.RunSeconds(4);
            foreach (var node in UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>())
                Print(Describe(node));
            Application.Quit();
            // The ad engine cannot be made without ad ids (AdMobData holds none): the ads manager's Awake throws once.
            int unexpected = 0;
            foreach (var e in Host.Exceptions)
            {
                Console.Error.WriteLine(e);
                if (e.Message != "Unexpected platform!")
                    unexpected++;
            }
            return unexpected == 0 ? 0 : 1;
        }

        /// <summary>The level's result; the player clicks Continue and goes back to the world map.</summary>
        static bool ShowResult()
        {
            Host.RunSeconds(2);
            var popup = LevelScheduler.Instance.GetResultPopup();
            Print(popup.GetType().Name + " open: score " + AutoSingleton<ScoreSystem>.Instance.GetScore() + ", stars " + AutoSingleton<ScoreSystem>.Instance.GetStarsReached()
                  + "; the player clicks Continue");
            Host.Click(popup.transform.Find("Continue").gameObject);
            return Host.RunUntil(() => Location.GetCurrentLocation() == LevelsManifest.Instance.GetLocations()[0] && !LevelScheduler.Instance, 600);
        }

        /// <summary>The player clicks the first open level that has no result yet (else the last open one), Play on
        /// its popup and Play in the shop that opens; the level is played to its result.</summary>
        public static bool PlayFromMap()
        {
            WorldMapDayButton_UI day = null;
            foreach (var node in UnityEngine.Object.FindObjectsOfType<WorldMapDayButton_UI>())
                if (Describe(node).Contains(" open") && (!day || ScoreSystem.HasLevelResult(day.GetBalancing())))
                    day = node;
            // the nodes take no click while the map moves to the node it focuses on
            if (!Host.RunUntil(() => Array.TrueForAll(day.GetComponentsInParent<CanvasGroup>(), g => g.interactable), 1200))
                return false;
            Print("the player clicks day " + day.GetBalancing().levelNumber);
            Host.Click(day.transform.Find("unlockedButton").gameObject);
            WorldMapLevelPopup popup = null;
            if (!Host.RunUntil(() => popup = UnityEngine.Object.FindObjectOfType<WorldMapLevelPopup>(), 600))
                return false;
            Print("WorldMapLevelPopup open: day " + popup.transform.Find("levelNumberText").GetComponent<TMPro.TextMeshProUGUI>().text + "; the player clicks Play");
            Host.Click(popup.transform.Find("Play").gameObject);
            BuyUpgradeTabbedPopup shop = null;
            if (!Host.RunUntil(() => shop = UnityEngine.Object.FindObjectOfType<BuyUpgradeTabbedPopup>(), 600))
                return false;
            Print("shop open (" + shop.transform.Find("currentLocationText").GetComponent<TMPro.TextMeshProUGUI>().text + "); the player clicks Play");
            Host.Click(shop.transform.Find("Play").gameObject);
            served.Clear();
            return Host.RunUntil(() => { Play(); return LevelScheduler.Instance && LevelScheduler.Instance.GetResultPopup(); }, 3000) && ShowResult();
        }

        static readonly Dictionary<Customer, Station> served = new Dictionary<Customer, Station>();

        /// <summary>Plays the shift as a player does: clicks the station where a customer waits for the hero, the till
        /// when a customer waits to check out, and Carl the mouse when he shows.</summary>
        public static void Play()
        {
            FindCarl();
            foreach (var station in UnityEngine.Object.FindObjectsOfType<Station>())
            {
                var till = station as CheckoutStation;
                Customer customer = till ? (till.FirstCustomerIsReadyToCheckout() ? till.GetFirstCustomerInQueue() : null)
                    : station.IsOccupied() && station.GetOccupant().RequiresHero() ? station.GetOccupant() : null;
                Station clicked;
                if (!customer || served.TryGetValue(customer, out clicked) && clicked == station)
                    continue;
                served[customer] = station;
                Print(customer.name + " waits at " + station.name + " (" + customer.mood.GetTotalHearts() + " heart(s)): clicking " + station.name);
                Host.ClickAt(PlaneProj.GetMainCamera().WorldToScreenPoint(station.transform.position));
            }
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
            bool unlocked = node.transform.Find("unlockedButton").gameObject.activeSelf;
            string state = node.transform.Find("paywallButton").gameObject.activeSelf ? "behind the paywall" : unlocked ? "open" : "locked";
            return string.Format("world map: day {0} {1}, {2} star(s)", node.GetBalancing().levelNumber, state, stars);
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
            e.customerSpawned.AddListener(c => Print("customerSpawned " + c.name));
            e.onServiceBalloonCreated.AddListener(b => Print("onServiceBalloonCreated"));
            e.heroArrivedAtDestination.AddListener(d => Print("heroArrivedAtDestination " + d.name));
            e.workStarting.AddListener(b => Print("workStarting " + b.name));
            e.workFinished.AddListener(b => Print("workFinished " + b.name));
            e.customerFinishedWork.AddListener(c => Print("customerFinishedWork " + c.name + " (" + c.mood.GetTotalHearts() + " heart(s))"));
            e.customerHeartCheckedout.AddListener(c => Print("customerHeartCheckedout " + c.name));
            e.customerCheckout.AddListener(c => Print("customerCheckout " + c.name));
            e.customerExit.AddListener(c => Print("customerExit " + c.name));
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
