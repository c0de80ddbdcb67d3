// Stand-in for Unity's Application, Debug and its ILogger, PlayerPrefs (kept in one file under
// persistentDataPath), Resources (host-registered objects, else <dataPath>/Resources/<path>.json), TextAsset,
// Input (set by the host one frame at a time) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Raised for every log message; the host prints them.</summary>
        public static event LogCallback logMessageReceived;

        public static string dataPath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string persistentDataPath { get; private set; } = Path.Combine(Directory.GetCurrentDirectory(), "data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string version => "1.0";
        /// <summary>
        /// A fixed string in this stub, unlike Unity, where this reports the version of the engine
        /// actually running the player.
        /// </summary>
        public static string unityVersion => "2017.4.0f1";
        public static bool isMobilePlatform => false;

        /// <summary>Sets the player's data folders (the host).</summary>
        public static void SetPaths(string dataFolder, string persistentFolder)
        {
            dataPath = Path.GetFullPath(dataFolder);
            persistentDataPath = Path.GetFullPath(persistentFolder);
            Directory.CreateDirectory(persistentDataPath);
        }

        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether the running engine holds
        /// a Pro licence.
        /// </summary>
        public static bool HasProLicense() => false;
        /// <summary>
        /// Only logs and raises a flag for the host's loop, where Unity closes a built player
        /// outright.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }
        /// <summary>
        /// Only logs the address, unlike Unity, which hands it to the system to open, usually in a
        /// browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        internal static void Log(LogType type, string message, string stackTrace = "") =>
            logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public interface ILogger
    {
        void Log(LogType logType, object message);
        void Log(object message);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        /// <summary>
        /// Fixed at true with no setter, unlike Unity's Logger, whose logEnabled can be switched
        /// off to silence logging.
        /// </summary>
        public bool logEnabled { get; } = true;
        public void Log(LogType logType, object message) { if (logEnabled) Application.Log(logType, Str(message)); }
        public void Log(object message) => Log(LogType.Log, message);
        public void LogFormat(LogType logType, string format, params object[] args) => Log(logType, string.Format(format, args));
        public void LogException(Exception exception) { if (logEnabled) Application.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        private static string Str(object message) => message == null ? "Null" : message is Exception e ? e.ToString() : message.ToString();
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, format, args);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogException(Exception exception) => unityLogger.LogException(exception);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the ray as a line in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }

    /// <summary>Keys kept in memory and written to one file under persistentDataPath on Save (and when the player quits).</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        /// <summary>
        /// Prefs live in this one JSON file, unlike Unity, which keeps them in platform storage
        /// such as the Windows registry or a plist on macOS.
        /// </summary>
        private static string FileName => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FileName)
                {
                    loadedFrom = FileName;
                    values = File.Exists(FileName)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FileName),
                            new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = (long)value;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FileName, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
        internal static void Reset() { values = null; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>Registers an object (a prefab) under a Resources path (the host).</summary>
        public static void Register(string path, Object obj) { registered[path] = obj; }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var obj))
            {
                if (type.IsInstanceOfType(obj)) return obj;
                if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            if (loaded.TryGetValue((path, type), out var cached) && cached != null) return cached;
            var file = Path.Combine(Application.dataPath, "Resources", path);
            Object asset = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                asset = so;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var found = new[] { ".json", ".txt", ".bytes", "" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (found != null) asset = new TextAsset(File.ReadAllBytes(found)) { name = Path.GetFileName(path) };
            }
            if (asset != null) loaded[(path, type)] = asset;
            return asset;
        }

        /// <summary>
        /// Sees only host-registered objects and assets already loaded through Load, unlike Unity,
        /// which returns every loaded object of the type, scene objects included.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            registered.Values.Concat(loaded.Values).OfType<T>().Where(o => o != null).Distinct().ToArray();

        internal static void Reset() { loaded = new Dictionary<(string, Type), Object>(); }
    }

    public enum KeyCode
    {
        B = 98, C = 99, L = 108, S = 115,
        F6 = 287, F7 = 288
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input as the host sets it for one frame at a time.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();
        private static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        /// <summary>A key pressed and released within the next frame (the host's "key" command).</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); keysUp.Add(key); }
        /// <summary>The mouse button goes down (true) or up (false) at the position for the next frame.</summary>
        public static void SetMouseButton(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (down) buttonsDown.Add(button);
        }
        /// <summary>The fingers on the screen for the next frame; the mouse follows the first, as on a phone.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            touchList.AddRange(touches);
            if (touches.Length > 0) mousePosition = touches[0].position;
        }

        internal static void EndFrame()
        {
            keysDown.Clear(); keysUp.Clear(); buttonsDown.Clear(); touchList.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header, tooltip and range values are dropped, unlike Unity's attributes, which keep them
    /// in public fields for the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    // kept for the game's "using UnityEngine.Serialization"
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { }
}
