// Stand-in for Unity's runtime services (not Unity's code): Time, Input, Cursor, Screen, Application, Debug,
// PlayerPrefs, the immediate-mode GUI, Gizmos and SceneManager, with only the members the game's scripts and the
// start need. The start feeds Input and reads GUI.drawn; Debug prints to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.frame * deltaTime;
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        /// <summary>Stand-in only: the keys held in this frame, and the axes' values, as the start sets them.</summary>
        public static readonly HashSet<KeyCode> held = new();
        public static readonly Dictionary<string, float> axes = new();
        static HashSet<KeyCode> previous = new();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static Vector3 mousePosition => new(Screen.width / 2f, Screen.height / 2f);
        internal static void EndFrame() => previous = new(held);

        /// <summary>Stand-in only: lets go of every key, as between two of the start's commands, so that the next press is down again.</summary>
        public static void Release()
        {
            held.Clear();
            EndFrame();
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        /// <summary>Stand-in only: set by Quit, so that the start ends the run.</summary>
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) =>
            LogError($"{exception.GetType().Name}: {exception.Message} (in {exception.TargetSite?.DeclaringType?.Name}.{exception.TargetSite?.Name})");
    }

    /// <summary>Saved settings, kept in one file (JSON) so that they survive a restart.</summary>
    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZombieSurvival", "PlayerPrefs.json");
        static Dictionary<string, string> prefs;

        /// <summary>Stand-in only: the file that is read and saved; the PLAYERPREFS variable sets it at start.</summary>
        public static string file
        {
            get => path;
            set { path = value; prefs = null; }
        }

        static Dictionary<string, string> Prefs =>
            prefs ??= File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();

        static T Get<T>(string key, char type, T defaultValue, Func<string, T> parse) =>
            Prefs.TryGetValue(key, out var v) && v[0] == type ? parse(v.Substring(2)) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, 's', defaultValue, s => s);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i', defaultValue, int.Parse);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f', defaultValue, s => float.Parse(s, CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Prefs[key] = "s:" + value;
        public static void SetInt(string key, int value) => Prefs[key] = "i:" + value;
        public static void SetFloat(string key, float value) => Prefs[key] = "f:" + value.ToString(CultureInfo.InvariantCulture);

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Prefs));
        }
    }

    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public GUIStyleState normal = new();
    }

    public static class GUI
    {
        public static Color color = Color.white;
        /// <summary>Stand-in only: what OnGUI drew in the last frame, a line each.</summary>
        public static readonly List<string> drawn = new();
        public static void DrawTexture(Rect position, Texture image) => drawn.Add($"texture {image?.name} {position} {color}");
        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add($"label \"{text}\" {position}");
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: how each scene is built, by name (the editor's scene files).</summary>
        public static readonly Dictionary<string, Action> scenes = new();
        static string pending;
        static Scene active;

        /// <summary>Like Unity, the scene loads at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => active;

        internal static void LoadPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            active.name = name;
            Engine.Load(build);
        }
    }
}
