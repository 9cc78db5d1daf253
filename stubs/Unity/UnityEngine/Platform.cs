// Stand-in for the Unity engine (UnityEngine): only the members the client scripts call; no rendering.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    /// <summary>Frame time from the machine's clock; the engine loop advances it once a frame.</summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastFrame;

        /// <summary>Seconds of game time (scaled) since the start, at the beginning of this frame.</summary>
        public static float time { get; private set; }
        /// <summary>Scaled seconds since the last frame.</summary>
        public static float deltaTime { get; private set; }
        /// <summary>Frames run so far.</summary>
        public static int frameCount { get; private set; }
        /// <summary>Real seconds since the start, unaffected by timeScale.</summary>
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static float timeScale { get; set; }

        static Time() { timeScale = 1; }

        internal static void NextFrame()
        {
            float now = realtimeSinceStartup;
            deltaTime = frameCount == 0 ? 0 : (now - lastFrame) * timeScale;
            lastFrame = now;
            time += deltaTime;
            frameCount++;
        }
    }

    /// <summary>The running application.</summary>
    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// A writable folder kept between runs: the folder "persistent" under the current
        /// directory unless the host program sets another (<see cref="SetPersistentDataPath"/>).
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) dataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }

        /// <summary>For the host program: where persistentDataPath points.</summary>
        public static void SetPersistentDataPath(string path) { dataPath = Path.GetFullPath(path); }

        public static int targetFrameRate { get; set; }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>Nothing is opened here; the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        /// <summary>Sends OnApplicationQuit to the behaviours and asks the host to stop the loop.</summary>
        public static void Quit() { EngineLoop.Quit(); }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, Vietnamese = 39 }

    /// <summary>The screen: a fixed landscape size.</summary>
    public static class Screen
    {
        public static int width { get { return 2048; } }
        public static int height { get { return 1536; } }
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeRight = 4 }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>Saved settings: a dictionary kept in "PlayerPrefs.txt" in persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) prefs[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            lock (typeof(PlayerPrefs)) { Prefs[key] = value; Save(); }
        }

        static void Save()
        {
            var lines = new List<string>();
            foreach (var p in prefs) lines.Add(Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value));
            File.WriteAllLines(FilePath, lines.ToArray());
        }

        static string Get(string key) { string v; return Prefs.TryGetValue(key, out v) ? v : null; }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) if (Prefs.Remove(key)) Save(); }
        public static int GetInt(string key) { int v; int.TryParse(Get(key), out v); return v; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key) { float v; float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v); return v; }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return Get(key) ?? string.Empty; }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
    }

    /// <summary>Log lines to the console; callable from any thread.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>Keyboard, mouse and touch: nothing is pressed on this machine.</summary>
    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0; }
        public static int touchCount { get { return 0; } }
    }

    public enum KeyCode
    {
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, I = 105, O = 111, T = 116, U = 117, Y = 121,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    /// <summary>The GUI event of the OnGUI call: no key events on this machine.</summary>
    public class Event
    {
        static readonly Event none = new Event();
        public static Event current { get { return none; } }
        public bool isKey { get { return false; } }
        public char character { get { return '\0'; } }
        public KeyCode keyCode { get { return 0; } }
        public EventType type { get { return EventType.Layout; } }
    }

    public enum EventType { KeyDown, Layout }
}
