// Stand-in for the engine's runtime services: Debug (prints to standard output), Application, Screen, Input (settable state the host
// and tests drive: touches, mouse, keys, axes, acceleration), SystemInfo, Handheld, the legacy Network.player, JsonUtility (real JSON
// over LitJson), GUI (nothing is drawn), and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where log lines go (standard output unless the host or a test sets another writer).</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Out;
        /// <summary>
        /// Always true in this stub, unlike Unity, where isDebugBuild is false in a player built
        /// without the Development Build option.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(string kind, object message)
        {
            try { Output?.WriteLine(kind + (message == null ? "Null" : message.ToString())); } catch (ObjectDisposedException) { }
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>Where the game keeps its saves (set by the host; tests use a temporary folder).</summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sumo-data");
        public static string temporaryCachePath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sumo-cache");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string streamingAssetsPath => System.IO.Path.Combine(dataPath, "StreamingAssets");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseTraditional;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.game.sumo";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every URL the game asked to open, last one last.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// This stub never raises logMessageReceived, not even for the Debug calls above, unlike
        /// Unity, which raises it for every logged message.
        /// </summary>
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The URL is only recorded and logged in this stub, unlike Unity, which hands it to the
        /// system to open, for example in a browser.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("[Application] open URL " + url); }
        /// <summary>
        /// Quit only sets QuitRequested in this stub, so the program keeps running, unlike Unity,
        /// where Quit shuts down the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; Debug.Log("[Application] quit"); }
        /// <summary>No advertising service here: answers at once with no identifier and an error.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback?.Invoke("", false, "advertising identifier not available");
            return false;
        }
        internal static void ResetState() { OpenedUrls.Clear(); QuitRequested = false; logMessageReceived = null; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 160;
        public static int sleepTimeout { get; set; } = -2;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// The new size shows in width and height at once in this stub, unlike Unity, which applies
        /// a resolution change only after the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The input state: the host and tests set it; "Down"/"Up" states last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touchList = new List<Touch>();
        static int setFrame = -1;

        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey => held.Count > 0 || mouseHeld.Count > 0;
        public static bool anyKeyDown => down.Count > 0 || mouseDown.Count > 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => mouseUp.Contains(button);
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not defined in the Input Manager. No smoothing is applied
        /// here either.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// Only -1, 0 or 1 can come back in this stub, for example 0.4 gives 1, unlike Unity, which
        /// returns the unsmoothed value and so can give fractions from a joystick.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports the press of a virtual button
        /// from the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => false;

        /// <summary>Presses (true) or releases (false) a key; the down/up state lasts the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Mark();
            if (pressed) { if (held.Add(key)) down.Add(key); }
            else if (held.Remove(key)) up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed)
        {
            Mark();
            if (pressed) { if (mouseHeld.Add(button)) mouseDown.Add(button); }
            else if (mouseHeld.Remove(button)) mouseUp.Add(button);
        }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetTouches(params Touch[] t) { Mark(); touchList.Clear(); touchList.AddRange(t); }
        static void Mark() { setFrame = Time.frameCount; }

        /// <summary>At the start of a frame, down/up states set before the previous frame are cleared.</summary>
        internal static void BeginFrame()
        {
            if (setFrame < Time.frameCount - 1)
            {
                down.Clear(); up.Clear(); mouseDown.Clear(); mouseUp.Clear();
                // Only finished touches are dropped in this stub, so a touch set as Began keeps
                // that phase in later frames. Unity instead moves a touch on to Moved or
                // Stationary after the frame it began.
                touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            }
        }
        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); mouseHeld.Clear(); mouseDown.Clear(); mouseUp.Clear(); axes.Clear(); touchList.Clear();
            acceleration = new Vector3(0, 0, -1); mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; setFrame = -1;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "host-device";
        public static string deviceModel { get; set; } = "host";
        public static string deviceName { get; set; } = "host";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    /// <summary>The device's vibrator: counts the calls.</summary>
    public static class Handheld
    {
        public static int Vibrations { get; private set; }
        public static void Vibrate() { Vibrations++; }
    }

    public struct NetworkPlayer
    {
        public string ipAddress => Network.LocalAddress;
        public string externalIP => Network.LocalAddress;
        public int port => 0;
    }

    /// <summary>The legacy networking API's local player: its address is this machine's (a setting, 127.0.0.1 by default).</summary>
    public static class Network
    {
        public static string LocalAddress { get; set; } = "127.0.0.1";
        public static NetworkPlayer player => new NetworkPlayer();
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => LitJson.JsonMapper.ToObject<T>(json);
        public static object FromJson(string json, Type type) => LitJson.JsonMapper.ToObject(json, type);
        public static string ToJson(object obj) => LitJson.JsonMapper.ToJson(obj);
        /// <summary>
        /// The prettyPrint argument is ignored in this stub, so the output is never indented,
        /// unlike Unity, which formats the JSON for reading when the argument is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) => LitJson.JsonMapper.ToJson(obj);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            object fresh = LitJson.JsonMapper.ToObject(json, objectToOverwrite.GetType());
            // Each public field is copied from a freshly parsed object in this stub. A field
            // missing from the JSON is therefore reset to its default rather than kept, as Unity
            // would keep it, and private [SerializeField] fields are not filled.
            foreach (var f in objectToOverwrite.GetType().GetFields()) f.SetValue(objectToOverwrite, f.GetValue(fresh));
        }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static Color color { get; set; } = Color.white;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
