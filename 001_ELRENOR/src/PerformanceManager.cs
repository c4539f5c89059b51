/*
 * Picks a rendering quality level (Low, Medium or High) and frame-rate settings, either loaded
 * from PlayerPrefs or found by timing frames while the game runs. On Awake, if the saved probing
 * flag is on (default true), the frame rate is uncapped and a coroutine waits until enough
 * customers are active, counts frames over probeDuration real seconds, and steps quality down
 * below minFPS or up above maxFPS. Probing ends when quality stops changing or would step back to
 * the level it just left. Each quality change is saved and, when an instance exists, broadcast
 * through the OnQualitySet event. Static helpers change resolution, anti-aliasing, frame rate and
 * the probing thresholds.
 */
using System.Collections;
using System.Diagnostics;
using ELRENOR;
using UnityEngine;
using UnityEngine.PostProcessing;
using Debug = UnityEngine.Debug;

/// <summary>Dynamically adapt Quality Rendering Level</summary>
public class PerformanceManager : PersistentSingleton<PerformanceManager>
{
    private static Resolution? originalResolution;
    private static float originalRatio;
    public enum Quality
    {
        Low, Medium, High, 
    }

    /// <summary>Used to represent the minimum fps targeted for a quality setting</summary>
    [System.Serializable]
    public struct MinFramerateForQuality {
        public Quality quality;
        public int minFPS;
    }

    [SerializeField] int targetFrameRate = 60;

    public const Quality MaxQuality = Quality.High;

    [SerializeField] int handheldFrameRate = 30;
    [SerializeField] int vSyncCount = 2;

    /// <summary>Duration of probe quality. Probing slow down the game as frame rate is set to word high for the probeDuration period</summary>
    [SerializeField] float probeDuration = 10f;

    [SerializeField] int minFPS = 27;
    [SerializeField] int maxFPS = 45;
    [SerializeField] int minimumCustomerToStartProbing = 3;

    private bool pauseQualityProbing;

    /// <summary>The quality dynamically calculated or selected by user at the beginning of the game, readonly</summary>
    /// Note: saves the quality settings
    private static readonly SavedQuality currentQuality = new SavedQuality();
    
    // Note: saves the quality settings
    private static readonly SavedBool _isProbing = new SavedBool("QualityProbing", true);

    [SerializeField] float maxSizeInInchFor720P = 7.8f;

    public static Quality CurrentQuality
    {
        get { return currentQuality; }
        set
        {
            currentQuality.Value = value;
            // Without a live instance the value is still saved, but no OnQualitySet event is
            // raised.
            if (Instance)
            {
                Instance.ApplyQuality();
            }
        }
    }

    public static bool IsProbing {
        get { return _isProbing; }
        set
        {
            _isProbing.Value = value;
            // Turning probing off applies the serialized targetFrameRate, ending the 1000 cap;
            // turning it on starts nothing here, so RetryAutoQuality also calls SetUpProbing.
            if (!value && Instance)
            {
                Instance.ApplyTargetFrameRate();
            }
        }
    }

    class SavedQuality : SavedPlayerData<Quality>
    {
        public SavedQuality() : base("Quality", Quality.High, SaveQuality, LoadQuality) { }

        /// <summary>
        /// An empty or unparseable stored string falls back to the default, which is High.
        /// </summary>
        static Quality LoadQuality(string key, Quality defaultvalue)
        {
            var s = PlayerPrefs.GetString(key, string.Empty);
            if (string.IsNullOrEmpty(s)) {
                return defaultvalue;
            }
            try {
                return (Quality) System.Enum.Parse(typeof(Quality), s);
            } catch {
                return defaultvalue;
            }
        }

        static void SaveQuality(string key, Quality quality) {
            PlayerPrefs.SetString(key, quality.ToString());
        }
    }
    public override void Awake()
    {
        base.Awake();
        // Recorded here so SetOriginalResolution can restore it; the static initializer's 1080
        // applies only if Awake never runs.
        defaultHeigth = Screen.height;

        // Both branches below call SetTargetFrameRate, which sets vSyncCount back to 0.
        QualitySettings.vSyncCount = vSyncCount;

        if (IsProbing) {
            // Passing false leaves probing paused until a customerSpawned event finds at least
            // minimumCustomerToStartProbing active customers.
            SetUpProbing(false);
        }
        else {
            ApplyTargetFrameRate();
        }
        ApplyQuality();
    }

    void SetUpProbing(bool startImmediately)
    {
        SetTargetFrameRate(1000);

        // Listeners are registered with this object as owner, so OnDestroy can remove them all in
        // one call.
        using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
        {
            EventHolder events = (EventHolder)context;
            events.customerSpawned.AddListener((Customer c) =>
            {
                if (Singleton<CustomerSpawner>.Instance.activeCustomers.Count >= minimumCustomerToStartProbing)
                {
                    pauseQualityProbing = false;
                }
            });

            // Clearing a level pauses probing; a measurement still running when this fires is
            // discarded.
            events.onClearLevel.AddListener(() =>
            {
                pauseQualityProbing = true;
            });
        }

        pauseQualityProbing = !startImmediately;

        StartCoroutine(ProbeQuality());
    }

    public static void SetTargetFrameRate(int rate) {
        // While probing, any lower request is raised to 1000 so measurements are not capped, and
        // vSyncCount is zeroed because Unity ignores targetFrameRate while vSync is on.
        if (IsProbing && rate < 1000) {
            rate = 1000;
        }
        Application.targetFrameRate = rate;
        QualitySettings.vSyncCount = 0;
    }

    void ApplyTargetFrameRate() {
        SetTargetFrameRate(targetFrameRate);
    }

    [Conditional("LOGQUALITY")]
    public static void LogQuality(string txt)
    {
        CheatMessages.Display(txt, 15f);
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    IEnumerator ProbeQuality()
    {
        Quality? lastQuality = null;
        // Each probing run starts from High, and this assignment saves and broadcasts it.
        CurrentQuality = Quality.High;
        while (true)
        {
            if (!IsProbing)
            {
                yield break;
            }
            if (pauseQualityProbing)
            {
                // Waits one frame and checks again until a spawn event clears the pause.
                yield return null;
                continue;
            }

            // Reasserts the uncapped rate before every measurement window.
            SetTargetFrameRate(1000);

            int startFps = Time.renderedFrameCount;
            int startTfps = Time.frameCount;
            float startTime = Time.realtimeSinceStartup;
            yield return new WaitForSecondsRealtime(probeDuration);
            if (!IsProbing)
            {
                yield break;
            }
            if (pauseQualityProbing)
            {
                continue;
            }

            float elapsed = Time.realtimeSinceStartup - startTime;
            int rfps = (int)((Time.renderedFrameCount - startFps) / elapsed);
            // Example: Time.frameCount rising by 250 over 10.0 seconds gives fps 25, below the
            // default minFPS of 27, so High steps down to Medium.
            int fps = (int)((Time.frameCount - startTfps) / elapsed);
            Quality newQuality = CurrentQuality;
            if (fps < minFPS)
            {
                if (newQuality > 0) {
                    newQuality--;
                }
            }
            else if (fps > maxFPS && newQuality < MaxQuality)
            {
                newQuality++;
            }
            // An unchanged level means fps lay between minFPS and maxFPS or the level was already
            // at its limit, so probing ends here.
            if (newQuality != currentQuality)
            {
                // The step is taken unless it returns to the level left on the previous step.
                bool lastQualityIsDifferent = !lastQuality.HasValue || lastQuality != newQuality || !lastQuality.HasValue;
                if (lastQualityIsDifferent) {
                    lastQuality = CurrentQuality;
                    CurrentQuality = newQuality;
                }
                else {
                    // Example: High drops to Medium (lastQuality = High), then fps above maxFPS
                    // proposes High again; that matches lastQuality, so quality is set to High and
                    // probing stops instead of bouncing.
                    CurrentQuality = (Quality) Mathf.Min((int) lastQuality.Value, (int) newQuality);
                    // Clearing the flag saves it, so later launches skip probing, and applies
                    // targetFrameRate.
                    IsProbing = false;
                    yield break;
                }
            }
            else
            {
                IsProbing = false;
                yield break;
            }
        }
    }

    void ApplyQuality()
    {
        GameEventSystem.Events.OnQualitySet.Invoke(currentQuality.Value);
    }
    
    /// <summary>Set the screen size at a target definition (720p or 1080p)</summary>
    public static void SetResolution(int height)
    {
        // The first call stores the current resolution, so later calls keep that aspect ratio;
        // example: 2560x1440 gives ratio 1.777..., and height 720 yields width 1280.
        var actualRes = Screen.currentResolution;
        if (!originalResolution.HasValue) {
            originalResolution = actualRes;
        }

        originalRatio = (float)originalResolution.Value.width / originalResolution.Value.height;

        int width = (int) (originalRatio * height);

        // Always fullscreen, at the refresh rate of the resolution stored on the first call.
        Screen.SetResolution(width, height, true, originalResolution.Value.refreshRate);
    }

    private static int defaultHeigth = 1080;

    public static string DisplayAAValue()
    {
        // Reports both the QualitySettings MSAA level and whether post-processing anti-aliasing on
        // Camera.main's profile is enabled.
        return "Antialiasing = x" +
               QualitySettings.antiAliasing +
               " / " +
               (Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled ? "true" : "false");
    }

    static void CurrentAntialiasing()
    {
    }

    /// <summary>
    /// Each Set_AntiAliasing method sets the MSAA level and toggles the post-processing
    /// anti-aliasing on Camera.main; only x0 turns both off.
    /// </summary>
    public static void Set_AntiAliasing_x0()
    {
        QualitySettings.antiAliasing = 0;

        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = false;
    }

    public static void Set_AntiAliasing_x2()
    {
        QualitySettings.antiAliasing = 2;

        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }

    public static void Set_AntiAliasing_x4()
    {
        QualitySettings.antiAliasing = 4;

        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }

    public static void Set_AntiAliasing_x8()
    {
        QualitySettings.antiAliasing = 8;

        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }

    public static void Set_720p()
    {
        SetResolution(720);
    }

    public static void Set_1080p()
    {
        SetResolution(1080);
    }

    public static void SetOriginalResolution() {
        SetResolution(defaultHeigth);
    }

    public static void FPS_30()
    {
        // Set after SetTargetFrameRate, which zeroes vSyncCount; with vSyncCount 2 Unity ignores
        // the target and presents on every second vertical blank.
        SetTargetFrameRate(30);
        QualitySettings.vSyncCount = 2;
    }

    public static void FPS_60()
    {
        SetTargetFrameRate(60);
        QualitySettings.vSyncCount = 0;
    }

    public static string ShowQuality()
    {
        return $"Quality = {CurrentQuality}{(IsProbing ? " (Probing)" : string.Empty)}";
    }

    public static string MinFPS()
    {
        // Shows "?" when no manager instance exists.
        return "MinFPS : " + ((bool)Instance ? Instance.minFPS.ToString() : "?");
    }

    public static void SetMinFPS(int fps)
    {
        if (Instance)
        {
            Instance.minFPS = fps;
        }
    }

    public static void SetMaxFPS(int fps)
    {
        if (Instance)
        {
            Instance.maxFPS = fps;
        }
    }


    public static string MaxFPS()
    {
        return "MaxFPS : " + ((bool)Instance ? Instance.maxFPS.ToString() : "?");
    }

    public static void RetryAutoQuality()
    {
        if (IsProbing) {
            // A probe already running is left alone; only a message is shown.
            CheatMessages.Display("Already probing quality".InRed(), 0f);
            return;
        }

        IsProbing = true;
        if (Instance)
        {
            // Passing true skips the wait for customers, so measuring starts on the coroutine's
            // first step.
            Instance.SetUpProbing(true);
        }
    }

    public static string Framerate()
    {
        return "Target Framerate " + (
           Application.targetFrameRate.ToString("0.0").InColor(Color.blue));
    }

    static void TargetFramerate(int rate)
    {
        SetTargetFrameRate(rate);
    }

    public static void UserSetQuality(bool value)
    {
        IsProbing = false;
        // Stopping probing first makes a running probe coroutine exit at its next check instead of
        // overriding this choice.
        CurrentQuality = value ? Quality.High : Quality.Low;
    }

    public static void UserSetQuality(float value)
    {
        IsProbing = false;
        // The cast truncates, so 1.7 becomes Medium.
        CurrentQuality = (Quality)value;
    }

    public static bool IsHD()
    {
        return CurrentQuality == Quality.High;
    }
}
