// Plain stand-in for the rest of the Unity engine API that src/ calls, not the engine: camera,
// input, rendering, lights, animation and audio placeholders, events, scenes and UI text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first active camera on an object tagged MainCamera.</summary>
        public static Camera main => Host.Active().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>A ray from the camera through a screen point, with a vertical field of view of 60 degrees.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(30 * Mathf.Deg2Rad), w = Host.Screen.x, h = Host.Screen.y;
            var local = new Vector3((2 * pos.x / w - 1) * tan * w / h, (2 * pos.y / h - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public enum KeyCode { None = 0, Space = 32, E = 101 }

    /// <summary>Reads what the host set: axes hold until changed, keys and buttons last one Step.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);

        // host
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void PressMouse(int button) => buttons.Add(button);

        internal static void Release()
        {
            keys.Clear();
            buttons.Clear();
        }

        internal static void Reset()
        {
            Release();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Light : Behaviour { }

    public class AudioClip : Object { }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        /// <summary>host: a bool, or whether the trigger was set.</summary>
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool v) && v;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        /// <summary>host: the clips played so far.</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        /// <summary>The host always plays; there is no edit mode here.</summary>
        public static bool isPlaying => true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToList()) call();
        }

        /// <summary>A copy whose later listeners reach neither this event nor other copies.</summary>
        internal UnityEvent Copy() => new UnityEvent { calls = calls.ToList() };
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loaded at the end of the current frame, from Host.Scenes.</summary>
        public static void LoadScene(int sceneBuildIndex) => Host.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
