// Stand-in for the Unity engine's platform services: Time, Input (legacy, fed by the host), Screen,
// Application, PlayerPrefs (a JSON file), Debug (console), TouchScreenKeyboard, and the script
// attributes (SerializeField, Header, Tooltip, Range, RequireComponent ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private const float MaximumDeltaTime = 0.3333333f;
        private static float frameTime;
        private static float frameDelta;
        private static float fixedTime;
        private static bool inFixedStep;

        // Inside FixedUpdate, time and deltaTime answer the fixed step's values, as in Unity.
        public static float time => inFixedStep ? fixedTime : frameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            // In this stub, realtimeSinceStartup advances by the host's dt, unclamped and
            // unscaled, while Unity reads the real clock.
            realtimeSinceStartup += dt;
            frameDelta = Math.Min(dt, MaximumDeltaTime) * timeScale;
            frameTime += frameDelta;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() => inFixedStep = false;

        internal static void ResetState()
        {
            frameTime = 0f;
            frameDelta = 0f;
            fixedTime = 0f;
            inFixedStep = false;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool pressed)> pending = new List<(KeyCode, bool)>();

        // Host-settable, in screen pixels (origin bottom-left).
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => held.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        // Stand-in only: the host reports a key going down; GetKeyDown is true during the next frame.
        public static void PressKey(KeyCode key) => pending.Add((key, true));

        // Stand-in only: the host reports a key going up; GetKeyUp is true during the next frame.
        public static void ReleaseKey(KeyCode key) => pending.Add((key, false));

        // Stand-in only: mouse button 0 (left), 1 (right), 2 (middle).
        public static void SetMouseButton(int button, bool pressed) => pending.Add((KeyCode.Mouse0 + button, pressed));

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var (key, pressed) in pending)
            {
                if (pressed && held.Add(key))
                {
                    down.Add(key);
                }
                else if (!pressed && held.Remove(key))
                {
                    up.Add(key);
                }
            }
            pending.Clear();
        }

        internal static void ResetState()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public static class Screen
    {
        // Settable by the host (stand-in only).
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
    }

    public static class Application
    {
        /// <summary>
        /// This only logs the URL; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    // Kept in a JSON file: UNITY_PLAYERPREFS_PATH, else "playerprefs.json" in the current directory.
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string path;

        // Stand-in only: where the file lives; setting it reloads the values from that file.
        public static string FilePath
        {
            get { return path ??= Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is string p && p.Length > 0 ? p : "playerprefs.json"; }
            set
            {
                path = value;
                values = null;
            }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonElement>();
                    try
                    {
                        if (File.Exists(FilePath))
                        {
                            values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
                    }
                }
                return values;
            }
        }

        private static void Put(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every set rewrites the whole file at once in this stub; Unity keeps changes in
            // memory until Save or a normal quit.
            Save();
        }

        public static void SetString(string key, string value) => Put(key, value ?? "");
        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message);
            }
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    // Prints to the console (stdout); warnings and errors carry a prefix.
    public static class Debug
    {
        private static readonly object consoleLock = new object();

        // Stand-in only: every message also goes here (for hosts and tests).
        public static event Action<string, LogType> MessageLogged;

        private static void Write(LogType type, string prefix, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (consoleLock)
            {
                Console.Out.WriteLine(prefix + text);
            }
            MessageLogged?.Invoke(text, type);
        }

        public static void Log(object message) => Write(LogType.Log, "", message);
        public static void LogWarning(object message) => Write(LogType.Warning, "Warning: ", message);
        public static void LogError(object message) => Write(LogType.Error, "Error: ", message);
        public static void LogException(Exception exception) => Write(LogType.Exception, "Exception: ", exception);
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
        Social = 9,
        Search = 10,
    }

    // No on-screen keyboard here; a host may set text and status to simulate one.
    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2,
            LostFocus = 3,
        }

        public string text { get; set; }
        public Status status { get; set; } = Status.Visible;
        public int characterLimit { get; set; }

        // Stand-in only: the keyboard Open showed last, that the host types into (null once it is done).
        public static TouchScreenKeyboard Opened { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            // Only text and characterLimit are kept. The keyboard type, autocorrection, multiline,
            // secure, alert and placeholder arguments are ignored and nothing appears on screen,
            // whereas Unity shows a system keyboard on platforms that have one.
            return Opened = new TouchScreenKeyboard { text = text ?? "", characterLimit = characterLimit };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute() : this(8f)
        {
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute()
        {
        }

        /// <summary>
        /// This stub drops minLines and maxLines; Unity keeps them as fields of the attribute.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    // Honoured: AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
