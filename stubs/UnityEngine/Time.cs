// Stand-in for the Unity engine's Time, Input, Screen and Application: values advanced and answered by the Host.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // This adds the supplied step, not elapsed wall-clock time as Unity's
            // realtimeSinceStartup does. It grows by dt even when timeScale is 0.
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        T = 116,
        Z = 122,
        F10 = 291, F11, F12
    }

    public enum TouchPhase
    {
        Moved = 1
    }

    public struct Touch
    {
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<int> pendingButtons = new HashSet<int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        internal static void BeginFrame()
        {
            keys.Clear();
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            buttons.Clear();
            buttons.UnionWith(pendingButtons);
            pendingButtons.Clear();
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            pendingButtons.Clear();
            keys.Clear();
            buttons.Clear();
            axes.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static int touchCount => Host.Touches.Count;
        public static Touch GetTouch(int index) => Host.Touches[index];
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed defaults and can be set. In Unity, Screen.width and Screen.height
        /// are read-only and report the actual display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Application
    {
        public static string loadedLevelName => SceneManager.GetActiveScene().name;

        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);

        public static void Quit()
        {
            Host.Quit = true;
        }

        public static void OpenURL(string url)
        {
            // The URL is only recorded, and nothing is opened, whereas Unity hands the URL to the
            // operating system.
            Host.OpenedUrls.Add(url);
        }
    }
}
