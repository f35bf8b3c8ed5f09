// A plain stand-in of the Unity engine, not Unity: input, screen, saved preferences, sound, animation,
// gizmos and the log (these last four as printed lines), and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Space }
    public enum TouchPhase { Began, Moved, Stationary }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>This frame's input: Example/ fills it before a frame, the frame clears it.</summary>
    public static class Input
    {
        public static readonly List<KeyCode> keys = new List<KeyCode>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        // A touch that begins counts as the left mouse button, as on a touch screen.
        public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Any(t => t.phase == TouchPhase.Began); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class Application
    {
        public static bool isMobilePlatform;
    }

    /// <summary>Kept as key=value lines in the file at path.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";

        static Dictionary<string, string> Load()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        static void Save(Dictionary<string, string> prefs) { File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value)); }

        public static int GetInt(string key, int defaultValue)
        {
            return Load().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        }

        /// <summary>
        /// Every set rewrites the key=value file at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value.ToString();
            Save(prefs);
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, string> prefs = Load();
            prefs.Remove(key);
            Save(prefs);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only prints the clip name and ignores position, whereas Unity creates a temporary
        /// AudioSource at that point and plays the clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (!AudioListener.pause) Console.WriteLine("sound: " + clip.name);
        }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Only prints the state name and ignores layer and normalizedTime, whereas Unity's
        /// Animator switches to that state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { Console.WriteLine("animator " + gameObject.name + ": " + stateName); }
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp(value, 0, 1); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { Console.WriteLine("gizmo cube at " + center + " size " + size + " " + color); }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class Header : Attribute { public Header(string header) { } }
    public class Range : Attribute { public Range(float min, float max) { } }

    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    public class DefaultExecutionOrder : Attribute
    {
        public readonly int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { listeners.ForEach(l => l(arg0)); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active, pending;

        /// <summary>Registers the code that builds a scene's objects, as the engine's scene file would.</summary>
        public static void AddScene(string name, Action build) { builders[name] = build; }
        public static Scene GetActiveScene() { return new Scene { name = active }; }
        /// <summary>Loads at the end of the frame: the old scene's objects are destroyed, the new one's built and woken.</summary>
        public static void LoadScene(string name) { pending = name; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            Engine.Unload();
            active = pending;
            pending = null;
            Engine.loading = true;
            builders[active]();
            Engine.loading = false;
            Engine.AwakeAll();
        }
    }
}
