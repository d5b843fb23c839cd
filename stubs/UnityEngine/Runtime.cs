// Stand-in for the Unity engine (not Unity itself): logging, application, time, screen, input,
// resources, scenes and the attributes src/ uses. Every value is set by the host or by the code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);

        public static void LogException(System.Exception exception)
        {
            Console.WriteLine($"[Exception] {exception.GetType().Name}: {exception.Message}");
            Application.Raise($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
        }

        public static void Assert(bool condition, string message, Object context)
        {
            if (!condition) Write(LogType.Assert, message, context);
        }

        static void Write(LogType type, object message, Object context)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine($"[{type}] {text}" + (context is null ? "" : $" ({context.name})"));
            Application.Raise(text, Environment.StackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static bool isPlaying { get; set; } = true;
        /// <summary>
        /// Always false in this stub, whereas Unity reports true when the player runs inside the
        /// Editor.
        /// </summary>
        public static bool isEditor => false;
        public static bool isMobilePlatform { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string productName { get; set; } = "";
        /// <summary>What OpenURL was asked to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; private set; }

        /// <summary>
        /// Only records and prints the URL, whereas Unity hands it to the operating system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        /// <summary>
        /// Sets a flag and prints instead of ending anything, whereas the Unity player shuts down
        /// here; Unity ignores the call only in the Editor.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("[Quit]");
        }

        internal static void Raise(string text, string stackTrace, LogType type) => logMessageReceived?.Invoke(text, stackTrace, type);

        internal static void Reset()
        {
            logMessageReceived = null;
            isPlaying = true; isMobilePlatform = false; targetFrameRate = -1; productName = "";
            openedURLs.Clear(); quitRequested = false;
        }
    }

    public static class Time
    {
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Here deltaTime is the host's step times timeScale with no upper bound, whereas Unity
            // caps it at Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset() { frameCount = 0; time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static Resolution[] resolutions { get; set; } = new Resolution[0];
        public static FullScreenMode fullScreenMode { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The new size shows in width and height at once here, whereas Unity applies a resolution
        /// change only after the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            Console.WriteLine($"[Screen] {width} x {height} {fullscreenMode}");
        }

        internal static void Reset()
        {
            width = height = 0; resolutions = new Resolution[0];
            fullScreenMode = FullScreenMode.ExclusiveFullScreen; sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Resources
    {
        /// <summary>The assets the host ships, by path.</summary>
        public static readonly Dictionary<string, Object> table = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => table.TryGetValue(path, out Object asset) ? asset as T : null;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>Mouse, keys and touches as the host holds them; Engine.Frame turns them into this
    /// frame's presses and releases.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], wasHeld = new bool[3];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();
        static readonly Dictionary<int, Vector2> lastFingers = new Dictionary<int, Vector2>();
        static readonly HashSet<int> releasedFingers = new HashSet<int>();
        static Touch[] touches = new Touch[0];
        static Vector3 lastMouse, mouseDelta;
        static bool[] down = new bool[3], up = new bool[3];

        public static bool touchSupported { get; set; }
        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(int button, bool pressed) => held[button] = pressed;
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keysHeld.Add(key); else keysHeld.Remove(key); }
        public static void SetTouch(int fingerId, Vector2 position) { fingers[fingerId] = position; releasedFingers.Remove(fingerId); }
        public static void ReleaseTouch(int fingerId) { if (fingers.Remove(fingerId)) releasedFingers.Add(fingerId); }

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>
        /// Any axis name other than the two mouse axes gives 0 here, whereas Unity throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                default: return 0f;
            }
        }

        static HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            for (int i = 0; i < held.Length; i++)
            {
                down[i] = held[i] && !wasHeld[i];
                up[i] = !held[i] && wasHeld[i];
                wasHeld[i] = held[i];
            }
            keysDown.Clear();
            keysDown.UnionWith(keysHeld.Except(keysBefore));
            keysBefore = new HashSet<KeyCode>(keysHeld);
            mouseDelta = mousePosition - lastMouse;
            lastMouse = mousePosition;

            var now = new List<Touch>();
            foreach (var f in fingers)
            {
                TouchPhase phase = !lastFingers.TryGetValue(f.Key, out Vector2 before) ? TouchPhase.Began
                    : (before - f.Value).sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
                now.Add(new Touch { fingerId = f.Key, position = f.Value, phase = phase });
            }
            foreach (int id in releasedFingers)
                if (lastFingers.TryGetValue(id, out Vector2 at)) now.Add(new Touch { fingerId = id, position = at, phase = TouchPhase.Ended });
            releasedFingers.Clear();
            lastFingers.Clear();
            foreach (var f in fingers) lastFingers[f.Key] = f.Value;
            touches = now.ToArray();
        }

        internal static void Reset()
        {
            Array.Clear(held, 0, 3); Array.Clear(wasHeld, 0, 3); Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
            keysHeld.Clear(); keysDown.Clear(); keysBefore.Clear();
            fingers.Clear(); lastFingers.Clear(); releasedFingers.Clear(); touches = new Touch[0];
            mousePosition = lastMouse = mouseDelta = Vector3.zero; touchSupported = false;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        public readonly bool showAlpha, hdr;
        public ColorUsageAttribute(bool showAlpha, bool hdr) { this.showAlpha = showAlpha; this.hdr = hdr; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: Single destroys every object not kept by
        /// DontDestroyOnLoad, then builds the scene the host registered under that name.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestScene(sceneName);
    }
}
