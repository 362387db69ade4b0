// Stand-in for the Unity engine's Time, Debug, Application, Screen, Cursor, QualitySettings and
// PlayerPrefs: plain values advanced or kept by Engine; PlayerPrefs is a file in the data folder, where
// Screen also remembers the window set last for the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool s_InFixed;
        static float s_DeltaTime;
        public static float time { get; internal set; }
        public static float deltaTime { get => s_InFixed ? fixedDeltaTime : s_DeltaTime; internal set => s_DeltaTime = value; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = 0; s_DeltaTime = 0; unscaledTime = 0; unscaledDeltaTime = 0; fixedDeltaTime = 0.02f; fixedTime = 0;
            timeScale = 1f; realtimeSinceStartup = 0; frameCount = 0; s_InFixed = false;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type switch { LogType.Error => "[Error] ", LogType.Warning => "[Warning] ", LogType.Exception => "[Exception] ", LogType.Assert => "[Assert] ", _ => "" };
            if (Engine.LogToConsole || type == LogType.Exception) Console.WriteLine(prefix + text);
            Engine.s_Log.Add((type, text));
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);
        /// <summary>The context object only points at the culprit in the engine's console; here the exception is counted and printed.</summary>
        public static void LogException(Exception exception, Object context)
        {
            Engine.s_Exceptions.Add(exception);
            Write(LogType.Exception, exception.ToString());
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36, PS5 = 38,
    }

    public static class Application
    {
        internal static string s_PersistentDataPath = "";
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => s_PersistentDataPath;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// In this stub the version is a fixed value, unlike Unity, where Application.version gives
        /// the version set in the project's Player Settings.
        /// </summary>
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = -1;

        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        internal static void RaiseFocus(bool f) => focusChanged?.Invoke(f);

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (Engine.QuitRequested) return;
            if (wantsToQuit != null)
                foreach (Func<bool> h in wantsToQuit.GetInvocationList())
                    if (!h()) { Debug.Log("[Engine] Application.Quit cancelled by wantsToQuit"); return; }
            Debug.Log("[Engine] Application.Quit");
            World.Broadcast("OnApplicationQuit", null);
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Here the URL is only logged and kept in Engine.OpenedUrls, while Unity hands it to
            // the system, which opens it in the browser or in the registered app.
            Debug.Log($"[Engine] OpenURL {url}");
            Engine.OpenedUrls.Add(url);
        }

        internal static void Reset()
        {
            wantsToQuit = null; focusChanged = null;
            targetFrameRate = -1; platform = RuntimePlatform.LinuxPlayer;
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// The refresh rate is fixed at 60 in this stub, unlike Unity, which reports the display's
        /// actual rate.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            // In this stub the new size shows in width and height at once, while in Unity the
            // switch only happens after the current frame ends.
            width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed;
            // Like the desktop player, the window is remembered for the next start (in PlayerPrefs).
            PlayerPrefs.SetInt(WidthKey, w); PlayerPrefs.SetInt(HeightKey, h); PlayerPrefs.SetInt(ModeKey, (int)mode);
        }
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; fullScreenMode = FullScreenMode.FullScreenWindow; orientation = ScreenOrientation.LandscapeLeft; }
        /// <summary>At start the window the player left last time, if any.</summary>
        internal static void LoadRemembered()
        {
            if (!PlayerPrefs.HasKey(WidthKey)) return;
            width = PlayerPrefs.GetInt(WidthKey); height = PlayerPrefs.GetInt(HeightKey);
            fullScreenMode = (FullScreenMode)PlayerPrefs.GetInt(ModeKey); fullScreen = fullScreenMode != FullScreenMode.Windowed;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D currentTexture { get; private set; }
        /// <summary>
        /// This stub only keeps the texture, ignores the hotspot and cursor mode, and draws
        /// nothing, whereas Unity shows the texture as the cursor, with its click point at the
        /// hotspot.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => currentTexture = texture;
        internal static void Reset() { visible = true; lockState = CursorLockMode.None; currentTexture = null; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        internal static void Reset() { vSyncCount = 1; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return s_Values;
            }
        }

        /// <summary>
        /// In this stub every set rewrites the whole file at once, whereas Unity keeps the values
        /// in memory and writes them to disk on Save or when the application quits.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            if (string.IsNullOrEmpty(Application.persistentDataPath)) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }
        internal static void Reset() => s_Values = null;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            // Nothing is rendered here: the screenshot is an empty image file at the asked path.
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path) ?? ".");
            File.WriteAllBytes(path, new byte[0]);
            Debug.Log($"[Engine] Screenshot {path}");
        }
    }
}

namespace UnityEngine.Device
{
    /// <summary>The device's screen; on this desktop it is the engine's Screen.</summary>
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
    }
}
