// Stand-in for Unity's runtime services: Time, Application, Screen, Input, Debug, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>
    /// platform below is fixed to Android whatever machine runs the code, unlike Unity, which
    /// reports the platform it is running on.
    /// </summary>
    public static class Application
    {
        /// <summary>The build's platform.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>From the GAME_DATA_PATH environment variable, so each run and test can have its own folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>Set by the host.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isQuitting { get; private set; }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            isQuitting = true;
            Engine.RaiseEvent("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        internal static void ResetQuit() { isQuitting = false; }
    }

    public static class Screen
    {
        /// <summary>Set by the host; a portrait phone by default.</summary>
        public static int width = 1080, height = 1920;
    }

    public enum KeyCode { None, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Space }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressedNext = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static readonly List<Touch> touchesNext = new List<Touch>();
        static Touch[] touches = new Touch[0];

        /// <summary>The host's key press: down and up within the next frame.</summary>
        public static void PressKey(KeyCode key) { pressedNext.Add(key); }
        /// <summary>The host's tap: a touch that begins in the next frame.</summary>
        public static void Tap(Vector2 position) { touchesNext.Add(new Touch { phase = TouchPhase.Began, position = position }); }

        /// <summary>
        /// Down, held and up all read the same set, so a key pressed by the host reports all three
        /// in the one frame it is live, unlike Unity, where these come in separate frames.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// The button number is ignored: any touch this frame counts as a held button, and a touch
        /// that began counts as a press, unlike Unity, which tells buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button) { return touches.Length > 0; }
        public static bool GetMouseButtonDown(int button) { return touches.Any(t => t.phase == TouchPhase.Began); }

        internal static void BeginFrame()
        {
            pressed.Clear(); pressed.UnionWith(pressedNext); pressedNext.Clear();
            touches = touchesNext.ToArray(); touchesNext.Clear();
        }
        internal static void Reset() { pressedNext.Clear(); pressed.Clear(); touchesNext.Clear(); touches = new Touch[0]; }
    }

    public static class Debug
    {
        public static bool isDebugBuild = true;
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogException(Exception e)
        {
            Engine.Errors.Add(e);
            Write("Exception: " + e);
        }
        static void Write(string line)
        {
            Engine.Log.Add(line);
            if (Environment.GetEnvironmentVariable("GAME_QUIET") == null) Console.Error.WriteLine(line);
        }
    }

    /// <summary>Kept in memory, written by Save() to PlayerPrefs.json under persistentDataPath, read at the next start.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        internal static void Unload() { values = null; }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement e; int v;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
    }

    public static class Resources
    {
        /// <summary>Every loaded object of the type, active or not, as an array of that type.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = Engine.FindAll(type, true).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
    /// <summary>
    /// These attributes discard their constructor arguments, unlike Unity's, which keep them (such
    /// as the minimum and maximum of a range) as fields that can be read back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
}
