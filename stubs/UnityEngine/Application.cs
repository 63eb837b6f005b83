// Stand-in for Unity's Application, AsyncOperation, Time, Screen, SystemInfo, Debug and Input, with
// the enums they use. Values the device would give are plain settable properties for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; set; } = "";
        public static string loadedLevelName { get; set; } = "";
        public static string version { get; set; } = "1.0.0";
        public static string companyName { get; set; } = "Company";
        public static string bundleIdentifier { get; set; } = "com.company.game";
        public static string productName { get; set; } = "Game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// Fixed values: isEditor is always false and isMobilePlatform always true, whatever
        /// platform is set to, whereas Unity reports the platform the player actually runs on.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }

        /// <summary>The scene switches once allowSceneActivation is true, at the end of a frame.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation(name);
            EngineHost.AddLoad(op);
            return op;
        }
        public static void LoadLevel(string name) { EngineHost.LoadScene(name); }

        /// <summary>
        /// Unity opens the URL outside the game; this stub only records and prints it.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            EngineHost.Print("OpenURL " + url);
        }

        /// <summary>Recorded; the host ends the run (EngineHost.Quit sends OnApplicationQuit).</summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            EngineHost.Print("Application.Quit");
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0.9f; } }
        internal void Finish() { isDone = true; }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Both follow the frame loop. realtimeSinceStartup is the sum of fixed frame steps, not
        /// wall-clock time as in Unity, and timeSinceLevelLoad equals time instead of counting from
        /// the last scene load.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset() { deltaTime = 0; time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; }
        internal static void NextFrame()
        {
            frameCount++;
            deltaTime = EngineHost.FrameTime * timeScale;
            time += deltaTime;
            unscaledTime += EngineHost.FrameTime;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "StandIn Phone";
        public static string deviceName { get; set; } = "StandIn";
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef";
        public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Print(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        /// <summary>
        /// Warnings and errors print like plain logs, with no level, and any context object is
        /// ignored; Unity marks each one's level.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
        public static void LogError(object message, Object context) { Log(message); }
        public static void LogException(Exception e) { Log(e); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Log(string.Format(format, args)); }
    }

    /// <summary>Input the host queued: it counts for the one next frame.</summary>
    public static class Input
    {
        internal static List<KeyCode> keysNext = new List<KeyCode>(), keysNow = new List<KeyCode>();
        internal static List<Touch> touchesNext = new List<Touch>(), touchesNow = new List<Touch>();
        internal static bool mouseNext, mouseNow;

        internal static void Clear()
        {
            keysNext.Clear(); keysNow.Clear(); touchesNext.Clear(); touchesNow.Clear();
            mouseNext = mouseNow = false;
        }
        internal static void NextFrame()
        {
            keysNow = keysNext; keysNext = new List<KeyCode>();
            touchesNow = touchesNext; touchesNext = new List<Touch>();
            mouseNow = mouseNext; mouseNext = false;
            if (touchesNow.Count > 0) mousePosition = touchesNow[0].position;
        }

        /// <summary>
        /// Down, held and up all test the same list, so a queued key counts as pressed, held and
        /// released in one frame; Unity tells the three apart across frames. Only mouse button 0
        /// ever reads as pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseNow; }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touchesNow.Count; } }
        public static Touch[] touches { get { return touchesNow.ToArray(); } }
        public static Touch GetTouch(int index) { return touchesNow[index]; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown,
    }
}
