// Stand-in for the Unity engine's core (namespace UnityEngine): objects and components, the player
// loop with coroutines, time, PlayerPrefs, and the few math, camera and rendering types the scripts
// use. Physics and rendering are not rebuilt: a collider is a plane filling the camera's view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Searches every object, inactive ones included, and returns the first T found; Unity's
        /// FindObjectOfType skips inactive objects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : class =>
            Application.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Application.StartCoroutine(routine);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Application.objects.Add(this);
        }

        /// <summary>
        /// Only records the flag: an inactive object's components still get Update and their
        /// coroutines keep stepping. Unity stops Update on an inactive object, stops its coroutines
        /// and sends OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Awake waits for the next Application.Frame here, while Unity calls Awake inside
        /// AddComponent when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            Application.created.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public void SetParent(Transform value) => parent = value;
    }

    public sealed class SerializeField : Attribute { }
    public sealed class AddComponentMenuAttribute : Attribute { public AddComponentMenuAttribute(string menuName) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class SystemInfo
    {
        // Read-only in the engine; the host may give each run a device of its own.
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties and dictionaries, which Unity's JsonUtility
        /// leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    /// <summary>Kept in a JSON file, so that a restart finds what was saved.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.json";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();

        public static void Reload() => values = null;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
        public static void SetString(string key, string value) => Values[key] = value;
        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : string.Empty;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(Values));
    }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>Web requests here finish before they are yielded, so an operation is always done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new Color(1, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Ignores rect and pivot and keeps the whole texture, where a Unity sprite shows only the
        /// given rect of it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };
    }
    public class Material : Object
    {
        public Texture mainTexture;
    }
    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
    public class MeshRenderer : Renderer { }

    /// <summary>A ray through a point of the screen, kept as its place in the view (0..1 each way).</summary>
    public struct Ray
    {
        public Vector2 viewport;
    }
    public struct RaycastHit
    {
        public Vector2 textureCoord;
    }
    /// <summary>A plane that fills the camera's view: a screen point hits it at (x / width, y / height).</summary>
    public class Collider : Component
    {
        /// <summary>
        /// maxDistance is ignored, whereas Unity's Collider.Raycast misses anything farther away
        /// than it.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { textureCoord = ray.viewport };
            return ray.viewport.x >= 0 && ray.viewport.x <= 1 && ray.viewport.y >= 0 && ray.viewport.y <= 1;
        }
    }
    public class Camera : Component
    {
        /// <summary>
        /// A fixed size unless the host sets it; Unity reads these values from the screen or render
        /// target.
        /// </summary>
        public int pixelWidth = 1080, pixelHeight = 1920;
        /// <summary>
        /// Takes the first Camera on any object, where Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        public float aspect => (float)pixelWidth / pixelHeight;
        public Ray ScreenPointToRay(Vector2 position) =>
            new Ray { viewport = new Vector2(position.x / pixelWidth, position.y / pixelHeight) };
    }

    /// <summary>
    /// The player loop, run by the host: a new component gets Awake (all new ones first), then Start,
    /// then Update every frame; coroutines are stepped each frame. Unity calls these messages by name.
    /// </summary>
    public static class Application
    {
        public const float frameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> created = new List<Component>();
        static readonly List<Component> started = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void Reset()
        {
            objects.Clear(); created.Clear(); started.Clear(); coroutines.Clear();
            Time.time = Time.deltaTime = 0;
            PlayerPrefs.Reload();
        }

        public static void Frame()
        {
            // Each frame advances exactly 0.02 s, where Unity measures the real time between
            // frames.
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            var awaking = created.ToList();
            created.Clear();
            awaking.ForEach(c => SendMessage(c, "Awake"));
            awaking.ForEach(c => SendMessage(c, "Start"));
            started.AddRange(awaking);
            started.ToList().ForEach(c => SendMessage(c, "Update"));
            foreach (var coroutine in coroutines.ToList())
            {
                if (!(coroutine.waitingFor is WaitForSeconds) || Time.time >= coroutine.resumeAt)
                {
                    Step(coroutine);
                }
            }
        }

        /// <summary>Runs frames until nothing waits but time.</summary>
        public static void RunUntilIdle(int maxFrames = 100000)
        {
            do { Frame(); }
            while (--maxFrames > 0 && (created.Count > 0 || coroutines.Any(c => !(c.waitingFor is WaitForSeconds))));
        }

        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Frame();
        }

        /// <summary>
        /// Sends OnApplicationQuit to each component at once and leaves the loop running, unlike
        /// Unity's Quit, which shuts the player down.
        /// </summary>
        public static void Quit()
        {
            objects.SelectMany(o => o.components).ToList().ForEach(c => SendMessage(c, "OnApplicationQuit"));
        }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine();
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                while (coroutine.stack.Count > 0)
                {
                    var top = coroutine.stack.Peek();
                    if (!top.MoveNext())
                    {
                        coroutine.stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        coroutine.stack.Push(nested);
                        continue;
                    }
                    coroutine.waitingFor = top.Current;
                    if (top.Current is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            coroutines.Remove(coroutine);
        }

        static void SendMessage(Component component, string message)
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    if (method.Invoke(component, null) is IEnumerator routine) StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }
    }
}
