// Stand-in for the game engine's core types (UnityEngine). No engine runs here: these hold the scene's
// objects and values, and Engine.cs runs them as the engine would. Renderer and audio parts only hold
// their values; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a is null || b is null ? !(a ?? b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is dropped in this stub, unlike Unity, which gives the copy
            // that rotation.
            return Engine.Copy(original, null, position);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Copy(original, parent, null);
        }

        /// <summary>
        /// Only a GameObject can be passed here, because a component fails the cast in this stub.
        /// Unity's Destroy takes a component too and removes just that component.
        /// </summary>
        public static void Destroy(Object obj) { Engine.Destroy((GameObject)obj); }

        /// <summary>
        /// The same cast applies here: a component throws in this stub, while Unity keeps that
        /// component's GameObject across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true, kept, asset;

        public string tag = "Untagged";
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.go = this;
            components.Add(c);
            Engine.Wake(new[] { this });
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Activated(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    /// <summary>
    /// World position and place in the hierarchy.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>
        /// This is a plain world position with no link to the parent. Moving a parent leaves its
        /// children where they are in this stub, unlike Unity, where children move with their
        /// parent.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    // Only its anchored position is used.
    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { routine.done = true; }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.routine == routine)) c.done = true;
        }

        public void Invoke(string methodName, float time) { if (this) Engine.invokes.Add((this, methodName, Time.time + time)); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal int frame;
        internal bool endOfFrame, done;
    }

    public sealed class WaitForEndOfFrame { }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 d = target - current;
            float length = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
            if (length <= maxDistanceDelta) return target;
            return new Vector2(current.x + d.x / length * maxDistanceDelta, current.y + d.y / length * maxDistanceDelta);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static bool operator ==(Vector2 a, Vector2 b) { Vector2 d = a - b; return d.x * d.x + d.y * d.y < 1e-10f; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public static bool operator ==(Vector3Int a, Vector3Int b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3Int a, Vector3Int b) { return !(a == b); }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        /// <summary>
        /// The struct has no fields, so identity carries no rotation at all here, unlike Unity's
        /// identity, whose w is 1.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Time
    {
        public static float timeScale = 1;

        // Scaled game time since the start.
        public static float time { get; internal set; }
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
    }

    public static class Input
    {
        internal static bool buttonUp;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only the left button (0) is ever reported as released in this stub; Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && buttonUp; }
    }

    /// <summary>
    /// Screen points are world points here, so a tap maps to the point tapped.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main { get { return Engine.Active.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.tag == "MainCamera"); } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        // The player setting for the app's package name.
        public static string identifier = "com.example.tilepuzzle";

        /// <summary>
        /// Prints the address instead of opening it as Unity does; the tests count these printed
        /// lines.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }

        public static void Quit()
        {
            Console.WriteLine("Quit");
            Engine.quit = true;
        }
    }

    /// <summary>
    /// Saved settings and progress, kept in a small file of KEY=VALUE lines.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string file;

        // Opens the prefs kept in path (a missing file is empty); null keeps them in memory only.
        public static void Open(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.LastIndexOf('=');
                values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out int v) ? v : defaultValue; }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            // Every SetInt rewrites the whole file at once in this stub, whereas Unity keeps
            // changes in memory until PlayerPrefs.Save or until the application quits.
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// Cells of one unit with the grid at the origin.
    /// </summary>
    public class Grid : Component
    {
        public Vector3Int WorldToCell(Vector3 position) { return new Vector3Int((int)Math.Floor(position.x), (int)Math.Floor(position.y), 0); }

        public Vector3 GetCellCenterWorld(Vector3Int cell) { return new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0); }
    }

    /// <summary>
    /// A box trigger of the given size, centred on its transform.
    /// </summary>
    public class Collider2D : Component
    {
        public Vector2 size;

        internal virtual bool Overlaps(Vector2 centre, Vector2 boxSize) { return Overlap(transform.position, size, centre, boxSize); }

        // Strict: boxes that only touch don't overlap.
        internal static bool Overlap(Vector2 a, Vector2 sizeA, Vector2 b, Vector2 sizeB)
        {
            return Math.Abs(a.x - b.x) * 2 < sizeA.x + sizeB.x && Math.Abs(a.y - b.y) * 2 < sizeA.y + sizeB.y;
        }
    }

    // Marks the moving body; only a body's collider triggers the others.
    public class Rigidbody2D : Component { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public Color color;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Component
    {
        public bool mute;
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute { }
}
