// Stand-in for Unity's runtime services: Time (follows the frames, not the wall clock), Debug,
// Application, Screen, Input, PlayerPrefs (a file in persistentDataPath), JsonUtility (hands on
// to System.Text.Json with Unity's field rules), attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = Engine.FrameSeconds;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount => Engine.FrameCount;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0, value); }

        internal static void ResetClock()
        {
            _timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
        }

        internal static void Advance()
        {
            // These advance by the fixed frame step, never by the wall clock, unlike Unity, where
            // the unscaled values and realtimeSinceStartup follow real elapsed time.
            unscaledDeltaTime = Engine.FrameSeconds;
            deltaTime = Engine.FrameSeconds * _timeScale;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Messages only reach logMessageReceived subscribers; unlike Unity, nothing is written to
        /// a console or log file.
        /// </summary>
        public static void Log(object message) => Application.Raise(message?.ToString() ?? "Null", "", LogType.Log);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Application.Raise(message?.ToString(), "", LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Application.Raise(message?.ToString(), "", LogType.Error);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Application.Raise($"{e.GetType().Name}: {e.Message}", e.StackTrace, LogType.Exception);
        public static void Assert(bool condition, object message = null) { if (!condition) Application.Raise("Assertion failed " + message, "", LogType.Assert); }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// A fixed value in this stub; Unity returns the bundle identifier set for the build.
        /// </summary>
        public static string identifier => "com.lansano.game";
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Always true here, unlike Unity, where it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>The device's language; a test or the host may set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>URLs handed to the device's browser, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();
        /// <summary>
        /// Only records and logs the URL here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Only sets a flag here; Unity ends the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;

        internal static void Raise(string condition, string stack, LogType type) => logMessageReceived?.Invoke(condition, stack, type);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420;
        /// <summary>
        /// Always the whole screen here; Unity reports the device's safe area, which can leave out
        /// notches and rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    /// <summary>The pointer, pressed by the host or a test as a finger would.</summary>
    public static class Input
    {
        internal static readonly bool[] Down = new bool[3], Held = new bool[3], Up = new bool[3];
        static int _press;

        /// <summary>A finger touches the screen in the next frame and lifts in the one after.</summary>
        internal static void Press() => _press = 1;

        /// <summary>A finger touches the screen in the next frame and stays, or lifts in the next frame.</summary>
        internal static void Hold(bool down) => _press = down ? 3 : 2;

        internal static void BeginFrame()
        {
            Down[0] = Up[0] = false;
            if (_press == 1 || _press == 3) Down[0] = Held[0] = true;
            if (_press == 2) { Held[0] = false; Up[0] = true; }
            _press = _press == 1 ? 2 : 0;
        }

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 is ever driven by BeginFrame, so buttons 1 and 2 never report pressed
        /// here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => Down[button];
        public static bool GetMouseButton(int button) => Held[button];
        public static bool GetMouseButtonUp(int button) => Up[button];
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> _values;

        /// <summary>
        /// Unity keeps PlayerPrefs in platform storage such as the registry or shared preferences,
        /// not in a file under persistentDataPath.
        /// </summary>
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonNode> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, JsonNode>();
                if (System.IO.File.Exists(File))
                {
                    var obj = JsonNode.Parse(System.IO.File.ReadAllText(File))?.AsObject();
                    if (obj != null) foreach (var kv in obj) _values[kv.Key] = kv.Value?.DeepClone();
                }
                return _values;
            }
        }

        internal static void Reload() => _values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out string s) ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = JsonValue.Create(value);
        public static void SetString(string key, string value) => Values[key] = JsonValue.Create(value);
        public static void DeleteAll() { Values.Clear(); Save(); }

        /// <summary>
        /// Values reach the file only through Save or DeleteAll; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var obj = new JsonObject();
            foreach (var kv in Values) obj[kv.Key] = kv.Value?.DeepClone();
            System.IO.File.WriteAllText(File, obj.ToJsonString());
        }
    }

    /// <summary>Unity's rules: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unlike Unity, fields of UnityEngine.Object type are skipped rather than
                    // written as instance ids, and no [Serializable] attribute is required.
                    if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    var field = f;
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
            => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(Options) { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, Options);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
        public RangeAttribute(int min, int max) { }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t0) { m_Type0 = t0; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
        public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
    }
    public abstract class PropertyAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() { foreach (var l in _listeners.ToList()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in _listeners.ToList()) l(arg); }
    }
}
