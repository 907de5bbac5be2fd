// Engine stand-in: time, the log and the application's settings.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Supplies a frame clock that is advanced step by step, a console log and fixed application
    /// settings.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch sClock = Stopwatch.StartNew();
        static float sTime;
        static float sDelta;
        static int sFrames;

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sDelta; } }
        /// <summary>
        /// This gives the scaled delta here, unlike Unity, where timeScale does not affect it.
        /// </summary>
        public static float unscaledDeltaTime { get { return sDelta; } }
        public static float unscaledTime { get { return sTime; } }
        public static float timeSinceLevelLoad { get { return sTime; } }
        public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return sFrames; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float step)
        {
            sDelta = step * timeScale;
            sTime += sDelta;
            sFrames++;
        }

        internal static void Restart() { sTime = 0f; sDelta = 0f; sFrames = 0; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString()));
            Console.Out.Flush();
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20 }
    public enum SystemLanguage { English = 10, Korean = 23, Thai = 36, Unknown = 43 }

    public static class Application
    {
        static string sPersistent;

        /// <summary>The folder the host chooses for the game's own files.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (sPersistent == null)
                {
                    sPersistent = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-home");
                    System.IO.Directory.CreateDirectory(sPersistent);
                }
                return sPersistent;
            }
            set { sPersistent = value; System.IO.Directory.CreateDirectory(value); }
        }

        public static string dataPath { get { return Resources.Root; } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Resources.Root, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }
        /// <summary>
        /// These are fixed values here, whereas Unity reports the real platform, editor state and
        /// build version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static System.Collections.Generic.List<string> OpenedUrls = new System.Collections.Generic.List<string>();
        public static bool QuitRequested;

        /// <summary>
        /// Records and logs the link instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only sets QuitRequested here, whereas Unity shuts the player down.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
        public static void LoadLevel(string name) { }
    }
}
