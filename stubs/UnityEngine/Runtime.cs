// Stand-in for the rest of UnityEngine that src calls (Time, Input, KeyCode, Camera, Debug, Application,
// Sprite, SpriteRenderer, Animator, UI.Text, SceneManagement.SceneManager): they keep what src sets,
// and the host sets time and input and reads the rest back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        /// <summary>The sum of the frames' steps, so that a run repeats.</summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode
    {
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Escape,
        LeftShift
    }

    /// <summary>What the host sets: "down" lasts one frame, held keys until released.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static bool _mouseDown;

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKey(KeyCode key) => Down.Contains(key) || Held.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;

        public static void Press(KeyCode key) => Down.Add(key);

        public static void SetHeld(KeyCode key, bool held)
        {
            if (held && Held.Add(key))
            {
                Down.Add(key);
            }
            else if (!held)
            {
                Held.Remove(key);
            }
        }

        public static void Click() => _mouseDown = true;

        internal static void EndFrame()
        {
            Down.Clear();
            _mouseDown = false;
        }
    }

    public class Camera : Component
    {
        public static Camera main => Engine.Objects.Where(o => o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>One screen unit is one world unit, with the screen's origin at the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(transform.position.x + position.x, transform.position.y + position.y, position.z);
        }
    }

    public static class Debug
    {
        public static Action<string> output = Console.WriteLine;

        public static void Log(object message) => output(message?.ToString());
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) => _integers[name] = value;

        public int GetInteger(string name) => _integers.TryGetValue(name, out var value) ? value : 0;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
