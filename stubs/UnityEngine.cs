// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): not Unity, but a plain scene of
// GameObjects, frames of game time with Start, Update and coroutines, input that the host sets, a
// PlayerPrefs file and Resources read from the shipped folder. Nothing is rendered. It holds only the
// members that the game's scripts, example/ and tests/ call; Host is the side that Unity itself
// plays, the frame loop, which example/ drives.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    /// <summary>A rotation, kept here as the Euler angles it was made from.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);

        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60;
    }

    public enum KeyCode { None, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    /// <summary>The host sets the input of the next frame; Host.Frame clears it after that frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown, mouseHeld, mouseUp;
        public static KeyCode key;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static bool GetMouseButton(int button) => button == 0 && (mouseDown || mouseHeld);

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        public static bool GetKeyDown(KeyCode k) => key == k;

        public static bool GetKey(KeyCode k) => key == k;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Object
    {
        public string name;

        /// <summary>Copies the object with its components, not its children.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                copy.Attach(c.Copy());
            }
            return copy;
        }

        /// <summary>Takes an object out of the scene and its behaviours out of the frame loop; a texture holds nothing to release here.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                Host.behaviours.RemoveAll(b => b.gameObject == go);
            }
        }

        /// <summary>There is one scene, so nothing is unloaded.</summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Host.behaviours.Add(b);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(found, includeInactive);
            }
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children.Where(t => includeInactive || t.gameObject.activeSelf))
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        /// <summary>Calls the named method on every behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                b.Call(methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();
    }

    /// <summary>Positions are kept in world space; a parent only orders the hierarchy.</summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 position;
        public Vector3 eulerAngles;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Host.Resume(routine);

        public void StopCoroutine(IEnumerator routine) => Host.Stop(routine);

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The frame loop that Unity runs: each frame of 1/60 s starts the behaviours not yet started,
    /// updates the behaviours of active objects, then resumes the coroutines that are due,
    /// then those that wait for the end of the frame.
    /// </summary>
    public static class Host
    {
        private class Routine
        {
            public IEnumerator body;
            public int frame;
            public float due;
            public bool endOfFrame;
        }

        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static List<Routine> routines = new List<Routine>();
        private static int frame;

        /// <summary>Runs the coroutine up to its next yield and books when it goes on.</summary>
        internal static void Resume(IEnumerator body)
        {
            if (body.MoveNext())
            {
                float seconds = body.Current is WaitForSeconds wait ? wait.seconds : 0;
                routines.Add(new Routine { body = body, frame = frame, due = Time.time + seconds, endOfFrame = body.Current is WaitForEndOfFrame });
            }
        }

        internal static void Stop(IEnumerator body) => routines.RemoveAll(r => r.body == body);

        public static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy).ToList())
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                b.Call("Update");
            }
            ResumeAll(r => !r.endOfFrame && r.frame < frame && r.due <= Time.time);
            ResumeAll(r => r.endOfFrame);
            Input.mouseDown = Input.mouseHeld = Input.mouseUp = false;
            Input.key = KeyCode.None;
        }

        private static void ResumeAll(Predicate<Routine> due)
        {
            foreach (Routine r in routines.FindAll(due))
            {
                if (routines.Remove(r))
                {
                    Resume(r.body);
                }
            }
        }

        /// <summary>Empties the scene and starts game time again, for a new scene.</summary>
        public static void Clear()
        {
            behaviours.Clear();
            routines.Clear();
            frame = 0;
            Time.time = 0;
        }
    }

    /// <summary>Integers kept in a small file, so they outlast a restart.</summary>
    public static class PlayerPrefs
    {
        private static string file;
        private static Dictionary<string, int> values;

        static PlayerPrefs() { path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }

        /// <summary>The file; setting it reads what the file holds.</summary>
        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = File.Exists(file) ? File.ReadLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
            }
        }

        public static int GetInt(string key) => values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static NetworkReachability? reachability;

        /// <summary>Set by the host: true runs the game as in the editor.</summary>
        public static bool isEditor;

        public static event Action quitting;

        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch { "ru" => SystemLanguage.Russian, "en" => SystemLanguage.English, _ => SystemLanguage.Unknown };

        /// <summary>From this machine's network interfaces, unless the host has set it.</summary>
        public static NetworkReachability internetReachability
        {
            get => reachability ?? (NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
            set => reachability = value;
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void Quit()
        {
            Console.WriteLine("Quit");
            quitting?.Invoke();
        }
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>No renderer stands behind the stand-in, so the pixels read stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public enum TextureFormat { RGB24 }

    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;

        /// <summary>The sprite's size in world units, turned by the object's rotation.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 a = Turn(new Vector3(sprite.rect.width / sprite.pixelsPerUnit, 0, 0), transform.eulerAngles);
                Vector3 b = Turn(new Vector3(0, sprite.rect.height / sprite.pixelsPerUnit, 0), transform.eulerAngles);
                return new Bounds { size = new Vector3(Math.Abs(a.x) + Math.Abs(b.x), Math.Abs(a.y) + Math.Abs(b.y), Math.Abs(a.z) + Math.Abs(b.z)) };
            }
        }

        // Unity's order: about z, then x, then y.
        private static Vector3 Turn(Vector3 v, Vector3 degrees)
        {
            double x = degrees.x * Math.PI / 180, y = degrees.y * Math.PI / 180, z = degrees.z * Math.PI / 180;
            double x1 = v.x * Math.Cos(z) - v.y * Math.Sin(z), y1 = v.x * Math.Sin(z) + v.y * Math.Cos(z);
            double y2 = y1 * Math.Cos(x) - v.z * Math.Sin(x), z2 = y1 * Math.Sin(x) + v.z * Math.Cos(x);
            return new Vector3((float)(x1 * Math.Cos(y) + z2 * Math.Sin(y)), (float)y2, (float)(z2 * Math.Cos(y) - x1 * Math.Sin(y)));
        }
    }

    public static class Resources
    {
        /// <summary>A PNG under the shipped Resources folder as a sprite of its size; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file))
            {
                return null;
            }
            byte[] png = File.ReadAllBytes(file);
            Sprite sprite = Sprite.Create(null, new Rect(0, 0, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))), new Vector2(0.5f, 0.5f));
            sprite.name = Path.GetFileName(path);
            return sprite as T;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }
}
