/*
 * Stand-in of Unity's static services: Application (scene loading at the end of the frame),
 * Time (30 frames a second), Screen (480 x 800), Input (touches and keys fed by Engine),
 * TouchScreenKeyboard (its text typed by the host), Debug (to standard error), PlayerPrefs (kept
 * in the file the host names), Resources (prefabs and text from the views), GUI (draws nothing).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode { None = 0, A = 97, B = 98, C = 99 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static string sLoadedLevelName = "";

        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get { return sLoadedLevelName; } }
        public static string dataPath { get { return Engine.DataRoot; } }
        public static string persistentDataPath { get { return Path.Combine(Path.GetTempPath(), "unity-persistent"); } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>The scene is switched at the end of the current frame.</summary>
        public static void LoadLevel(string name)
        {
            if (Engine.sInFrame) Engine.sPendingScene = name; else Engine.LoadLevel(name);
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Time
    {
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get { return Engine.sTime; } }
        public static int frameCount { get { return Engine.sFrame; } }
    }

    public static class Screen
    {
        public static int width { get { return 480; } }
        public static int height { get { return 800; } }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<Touch> sTouches = new List<Touch>();
        private static readonly Queue<Action> sEvents = new Queue<Action>();
        private static KeyCode sKeyDown;

        public static int touchCount { get { return sTouches.Count; } }
        public static Touch GetTouch(int index) { return sTouches[index]; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && sKeyDown == key; }

        internal static void Reset() { sTouches.Clear(); sEvents.Clear(); sKeyDown = KeyCode.None; }
        internal static bool Pending { get { return sEvents.Count > 0; } }

        /// <summary>Finger state for this frame: the previous frame's move ends, a release goes away, then one queued event applies.</summary>
        internal static void BeginFrame()
        {
            sKeyDown = KeyCode.None;
            for (int i = sTouches.Count - 1; i >= 0; i--)
            {
                Touch t = sTouches[i];
                if (t.phase == TouchPhase.Ended) { sTouches.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                sTouches[i] = t;
            }
            if (sEvents.Count > 0) sEvents.Dequeue()();
        }

        internal static void Enqueue(Action a) { sEvents.Enqueue(a); }

        internal static void Press(int finger, Vector2 p)
        {
            sTouches.RemoveAll(t => t.fingerId == finger);
            sTouches.Add(new Touch { fingerId = finger, position = p, phase = TouchPhase.Began });
        }

        internal static void Move(int finger, Vector2 p)
        {
            int i = sTouches.FindIndex(t => t.fingerId == finger);
            if (i < 0) return;
            Touch t = sTouches[i];
            t.deltaPosition = p - t.position;
            t.position = p;
            t.phase = TouchPhase.Moved;
            sTouches[i] = t;
        }

        internal static void Lift(int finger)
        {
            int i = sTouches.FindIndex(t => t.fingerId == finger);
            if (i < 0) return;
            Touch t = sTouches[i];
            t.phase = TouchPhase.Ended;
            t.deltaPosition = Vector2.zero;
            sTouches[i] = t;
        }

        internal static void Key(KeyCode key) { sKeyDown = key; }
    }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard sOpen;

        public string text;
        public bool done;
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            sOpen = new TouchScreenKeyboard { text = text, active = true };
            return sOpen;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
        public static void LogException(Exception e) { Engine.LogException(e); }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, JsonElement> sValues = new Dictionary<string, JsonElement>();
        private static string sFile;

        internal static void Open(string file)
        {
            sFile = file;
            sValues.Clear();
            if (file != null && File.Exists(file))
            {
                foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    sValues[p.Key] = p.Value;
                }
            }
        }

        public static void Save()
        {
            if (sFile == null) return;
            File.WriteAllText(sFile, JsonSerializer.Serialize(sValues, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) { return sValues.ContainsKey(key); }
        public static void DeleteAll() { sValues.Clear(); }
        public static void DeleteKey(string key) { sValues.Remove(key); }

        public static void SetInt(string key, int value) { sValues[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { sValues[key] = JsonSerializer.SerializeToElement((double)value); }
        public static void SetString(string key, string value) { sValues[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return sValues.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return sValues.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return sValues.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();

        internal static void Clear() { sPrefabs.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>A prefab (a template that gets no messages), a text asset, or a blank placeholder for art and sound.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = System.IO.Path.Combine(Engine.DataRoot, "Resources", path);
            if (systemTypeInstance == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".xml", ".txt" })
                {
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = System.IO.Path.GetFileName(path) };
                }
                return null;
            }
            if (!typeof(Component).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(GameObject) && systemTypeInstance != typeof(Object))
            {
                Object asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = System.IO.Path.GetFileName(path);
                return asset;
            }
            if (!sPrefabs.TryGetValue(path, out GameObject prefab))
            {
                prefab = File.Exists(file + ".xml") ? Views.Load(file + ".xml", true)[0] : null;
                sPrefabs[path] = prefab;
            }
            if (prefab == null) return null;
            if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object)) return prefab;
            return prefab.GetComponent(systemTypeInstance);
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static void UnloadUnusedAssets() { }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
    }
}
