// Stand-in for the Unity engine: input fed by the host, cursor, application, screen, quality
// settings and scene loading through a builder that the host registers. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    /// <summary>Keys, buttons and axes as the host sets them; the Down and Up forms hold for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; private set; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) held.Add(key); else held.Remove(key);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
        /// <summary>Mouse axes ("Mouse X", "Mouse Y", "Mouse ScrollWheel") for the next frame only.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in held) if (!last.Contains(k)) down.Add(k);
            foreach (KeyCode k in last) if (!held.Contains(k)) up.Add(k);
        }

        internal static void EndFrame()
        {
            last.Clear();
            last.UnionWith(held);
            axes.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            // Vertical and Horizontal here come only from W/S and D/A as -1, 0 or 1. Unity's
            // default axes also use the arrow keys and smooth the GetAxis value. GetAxisRaw below
            // returns the same unsmoothed number.
            if (axisName == "Vertical") return (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
            if (axisName == "Horizontal") return (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
            return axes.TryGetValue(axisName, out float v) ? v : 0;
        }
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static bool runInBackground;
        public static event Action quitting;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Only raises quitting, whereas Unity's Quit shuts the running player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen;

        /// <summary>
        /// Applies at once, whereas Unity applies a resolution change when the current frame
        /// finishes.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int GetQualityLevel() => level;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loads the scene through the builder that the host registered under its name.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active, pending;

        public static void RegisterBuilder(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Takes effect at the end of the current frame, as in Unity.</summary>
        public static void LoadScene(string name) => pending = name;

        /// <summary>Loads at once, for the host's start.</summary>
        public static void LoadSceneNow(string name)
        {
            pending = null;
            active = name;
            Engine.Clear();
            Engine.Load(builders[name]);
        }

        internal static void LoadPending()
        {
            if (pending != null) LoadSceneNow(pending);
        }
    }
}
