// Stand-in for UnityEngine.Application, Screen, SystemInfo, QualitySettings, Cursor, RemoteSettings and their enums:
// values the host can set; Quit and OpenURL only record what was asked.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer,
        WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, PS4, XboxOne, tvOS, Switch, Stadia
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        /// <summary>
        /// Fixed at true, whereas Unity reports true only when the player was started in batch
        /// mode.
        /// </summary>
        public static bool isBatchMode => true;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static RuntimePlatform platform => Host.Platform;
        public static SystemLanguage systemLanguage => Host.SystemLanguage;
        /// <summary>
        /// Always NotReachable here, whereas Unity reports the device's actual connection, so game
        /// code that checks reachability before going online takes its offline path.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Unknown;
        public static string productName => Host.ProductName;
        public static string companyName => Host.CompanyName;
        public static string version => Host.Version;
        public static string identifier => Host.Identifier;
        /// <summary>
        /// A fixed string whatever runtime this runs on, whereas Unity reports the version of the
        /// engine actually running.
        /// </summary>
        public static string unityVersion => "2019.4.0f1";
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), Host.ProductName);
        public static string absoluteURL => "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool isQuitting { get; private set; }

        public static void Quit() => Quit(0);
        /// <summary>
        /// Unity's Quit ends the player. Here the process keeps running and exitCode is ignored:
        /// the first call sends OnApplicationQuit, raises quitting (logging any exception it
        /// throws) and saves PlayerPrefs. Later calls return at once until Reset clears isQuitting.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (isQuitting) return;
            isQuitting = true;
            Host.SendToAll("OnApplicationQuit");
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Unity hands the URL to the system browser or handler. Here it is only appended to
        /// Host.OpenedUrls, duplicates included.
        /// </summary>
        public static void OpenURL(string url) => Host.s_OpenedUrls.Add(url);

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }

        internal static void RaiseFocus(bool focus)
        {
            isFocused = focus;
            focusChanged?.Invoke(focus);
        }

        internal static void Reset()
        {
            isQuitting = false;
            isFocused = true;
            targetFrameRate = -1;
            Screen.s_Width = 1920;
            Screen.s_Height = 1080;
            RemoteSettings.s_Values.Clear();
            Host.s_OpenedUrls.Clear();
        }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static partial class Host
    {
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-host", "persistent");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static string ProductName = "Game";
        public static string CompanyName = "DefaultCompany";
        public static string Version = "1.0";
        public static string Identifier = "com.DefaultCompany.Game";

        internal static readonly List<string> s_OpenedUrls = new List<string>();
        /// <summary>URLs the game asked to open (nothing is opened).</summary>
        public static IReadOnlyList<string> OpenedUrls => s_OpenedUrls;
    }

    // ---- Screen ----
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        public static int width => s_Width;
        public static int height => s_Height;
        /// <summary>
        /// Fixed at 96, whereas Unity reports the display's actual density.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0f, 0f, s_Width, s_Height);
        /// <summary>
        /// The refresh rate is fixed at 60 and resolutions lists only this one entry, whereas Unity
        /// lists the modes the display supports.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        /// <summary>
        /// The new size shows in width and height at once, and preferredRefreshRate is ignored.
        /// Unity applies a resolution change only when the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, FullScreenMode mode) { s_Width = width; s_Height = height; fullScreenMode = mode; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// Apart from operatingSystem and processorCount, these are fixed values, whereas Unity reads
    /// them from the device and its graphics hardware.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "host-device";
        public static string deviceModel => "Host";
        public static string deviceName => "Host";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsVibration => false;
        public static string graphicsDeviceName => "None";
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        /// <summary>
        /// Unity's names are the quality levels set up in the project, and switching level applies
        /// their settings. Here the list is fixed and the set methods only store the index,
        /// unchecked, ignoring applyExpensiveChanges.
        /// </summary>
        public static string[] names => new[] { "Low", "Medium", "High" };
        static int s_Level = 2;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // remote configuration: nothing is fetched; values are the defaults the callers give, or what the host sets
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        /// <summary>
        /// Raises Updated at once, synchronously and with nothing fetched, whereas Unity requests
        /// the values from its server and raises Updated when the response arrives.
        /// </summary>
        public static void ForceUpdate() => Updated?.Invoke();
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static bool GetBool(string key) => GetBool(key, false);
        public static bool GetBool(string key, bool defaultValue) => s_Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
