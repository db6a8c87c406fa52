// Stand-in for UnityEngine's runtime services: Time (a fixed frame step times timeScale), Input
// (set by the host or a test before a frame), Debug, Application, PlayerPrefs (never written, so defaults),
// Screen, QualitySettings and Cursor (they keep what they were asked), Resources (a blank
// placeholder named after the file its path points at) and SceneManager (loads through Stubs.Engine).
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    public enum KeyCode { None, Return, Escape, Space, E, I, Q, W }

    /// <summary>Mouse and keys for the coming frame; the host or a test sets them, the frame's end clears the presses.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool anyKeyDown => keys.Count > 0 || down[0] || down[1] || down[2];

        /// <summary>
        /// Only buttons 0 to 2 exist here, so any other index throws, while Unity also accepts
        /// buttons 3 to 6.
        /// </summary>
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static void PressMouse(int button) { held[button] = down[button] = true; }
        public static void ReleaseMouse(int button) { held[button] = false; up[button] = true; }
        public static void PressKey(KeyCode key) => keys.Add(key);

        internal static void Reset()
        {
            Array.Clear(held);
            mousePosition = Vector3.zero;
            Clear();
        }

        internal static void Clear()
        {
            Array.Clear(down);
            Array.Clear(up);
            keys.Clear();
            mouseScrollDelta = Vector2.zero;
            UnityEngine.InputSystem.Gamepad.current?.EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Say($"[log] {message}");
        public static void LogError(object message) => Engine.Say($"[error] {message}");
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Say("[quit]");
        }

        /// <summary>
        /// Only records and reports the address. Unlike Unity, no browser is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.LastUrl = url;
            Engine.Say($"[url] {url}");
        }
    }

    /// <summary>Nothing in the game writes PlayerPrefs, so every read gives its default.</summary>
    public class PlayerPrefs
    {
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => defaultValue;
        public static float GetFloat(string key, float defaultValue) => defaultValue;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>
        /// Ignores every argument, while Unity would change the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct RefreshRate
    {
        public uint numerator, denominator;
    }

    public struct DisplayInfo
    {
        public RefreshRate refreshRate;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>A fixed 1920 x 1080 monitor at 60 Hz; SetResolution keeps the size and mode it was asked for.</summary>
    public static class Screen
    {
        static readonly Resolution monitor = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static Resolution currentResolution => monitor;

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            monitor,
        };

        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo
        {
            refreshRate = new RefreshRate { numerator = 60, denominator = 1 },
        };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        /// <summary>
        /// Both overloads drop the preferred refresh rate, while Unity passes it on to the display.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate) =>
            SetResolution(width, height, fullscreenMode);

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate) =>
            SetResolution(width, height, fullscreenMode);

        internal static void Reset() => SetResolution(monitor.width, monitor.height, FullScreenMode.FullScreenWindow);

        static Screen() => Reset();
    }

    public sealed class QualitySettings : Object
    {
        static int level;

        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }

        /// <summary>
        /// Stores the index only. Unity also applies that level's settings, such as antiAliasing
        /// and vSyncCount.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;

        internal static void Reset() => level = antiAliasing = vSyncCount = 0;
    }

    /// <summary>Missing art: a blank asset with the name of the file the path points at.</summary>
    public static class Resources
    {
        /// <summary>
        /// Never gives null: any path yields a new instance, while Unity returns null for a path
        /// with no asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            return asset;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
