// Stand-in for the engine's player loop, which no engine runs here: scene loading through registered
// builders, the lifecycle calls (Awake, Start, Update), coroutines, Invoke, scaled time, trigger
// messages, taps and button presses. The start (example/) and the tests drive it; the scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> buildIndex = new Dictionary<int, string>();
        static HashSet<(Collider2D body, Collider2D other)> touching = new HashSet<(Collider2D, Collider2D)>();
        static string pendingScene;
        static Vector3? tap;
        static bool building;
        static int frame;

        public static bool quit;
        public static string activeScene { get; private set; }

        public static IEnumerable<GameObject> Active { get { return objects.Where(o => o.activeInHierarchy).ToList(); } }

        public static void AddScene(string name, int index, Action build)
        {
            builders[name] = build;
            buildIndex[index] = name;
        }

        public static void LoadScene(int index) { LoadScene(buildIndex.TryGetValue(index, out string name) ? name : "#" + index); }

        // The load itself happens at the end of the frame.
        public static void LoadScene(string name)
        {
            if (builders.ContainsKey(name)) pendingScene = name;
            else Console.WriteLine("Error: scene '" + name + "' is not in the build");
        }

        // An asset outside any scene: it gets no calls; Instantiate puts an active copy into the scene.
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            objects.Remove(go);
            go.asset = true;
            return go;
        }

        public static GameObject Find(string name) { return Active.FirstOrDefault(o => o.name == name); }

        // Clears every object, routine and setting, as a fresh start of the engine.
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) Destroy(go);
            touching.Clear();
            pendingScene = activeScene = null;
            tap = null;
            quit = false;
            Time.time = 0;
            Time.timeScale = 1;
        }

        // Taps a world point: for the next frame the mouse is there and its button comes up. Runs that frame.
        public static void Tap(Vector3 position)
        {
            tap = position;
            Frame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !quit; i++) Frame();
        }

        /// <summary>
        /// A UI button press: calls a public method of the active object's behaviours, with the
        /// argument converted to the method's parameter.
        /// </summary>
        public static void Press(string name, string method, object arg)
        {
            GameObject go = Find(name);
            var calls = from b in go ? go.components.OfType<MonoBehaviour>() : Enumerable.Empty<MonoBehaviour>()
                        from m in b.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                        let p = m.GetParameters()
                        where m.Name == method && p.Length == (arg == null ? 0 : 1)
                            && (arg == null || !(arg is string) || p[0].ParameterType == typeof(string))
                        orderby arg == null || p[0].ParameterType == arg.GetType() ? 0 : 1
                        select (b, m, p);
            if (!calls.Any())
            {
                Console.WriteLine("No button " + name + " " + method);
                return;
            }
            var (behaviour, info, parameters) = calls.First();
            Try(() => info.Invoke(behaviour, arg == null ? new object[0] : new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) }));
        }

        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            Input.buttonUp = tap.HasValue;
            if (tap.HasValue) Input.mousePosition = tap.Value;
            tap = null;

            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && !b.started))
            {
                if (!Live(b)) continue;
                b.started = true;
                Send(b, "Start");
            }
            Physics();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) if (Live(b)) Send(b, "Update");
            Resume(false);
            foreach (var call in invokes.Where(i => i.due <= Time.time).ToList())
                if (invokes.Remove(call)) Send(call.owner, call.method);
            Resume(true);
            Input.buttonUp = false;
            if (pendingScene != null) Load();
        }

        static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => !o.kept && o.transform.parent == null).ToList()) Destroy(go);
            activeScene = name;
            int first = objects.Count;
            building = true;
            builders[name]();
            building = false;
            Wake(objects.Skip(first).ToList());
        }

        static List<MonoBehaviour> Behaviours() { return Active.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList(); }

        static bool Live(MonoBehaviour b) { return b && !b.gameObject.asset && b.gameObject.activeInHierarchy; }

        static IEnumerable<GameObject> Tree(GameObject go) { return new[] { go }.Concat(go.transform.children.SelectMany(t => Tree(t.gameObject))); }

        // Awake, once, for each behaviour that is active and not yet awake; while a scene is built, after it.
        internal static void Wake(IEnumerable<GameObject> gos)
        {
            if (building) return;
            foreach (MonoBehaviour b in gos.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (b.awoken || !Live(b)) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        internal static void Activated(GameObject go)
        {
            if (go.activeInHierarchy) Wake(Tree(go));
            else foreach (Coroutine c in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy)) c.done = true;
        }

        internal static void Destroy(GameObject go)
        {
            foreach (GameObject o in Tree(go).ToList())
            {
                o.destroyed = true;
                foreach (Component c in o.components) c.destroyed = true;
                objects.Remove(o);
            }
            go.transform.parent = null;
            foreach (Coroutine c in coroutines.Where(c => !c.owner)) c.done = true;
            invokes.RemoveAll(i => !i.owner);
        }

        /// <summary>
        /// Copies the object with its children and components. Each copied component is new and
        /// gets the original's public fields; references into the original's hierarchy point into the copy.
        /// </summary>
        internal static T Copy<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            foreach (var pair in map.Where(p => p.Key is Component))
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            if (position.HasValue)
            {
                Vector3 shift = position.Value - source.transform.position;
                foreach (GameObject o in Tree(copy)) o.transform.position += shift;
            }
            Wake(Tree(copy));
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType());
                made.go = go;
                go.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, map).transform.parent = go.transform;
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object made)) return made;
            if (!(value is Object[] array)) return value;
            Array copy = (Array)array.Clone();
            for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array[i], map), i);
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs a coroutine to its next yield: null resumes next frame, WaitForEndOfFrame at the end of this one.
        static void Step(Coroutine c)
        {
            bool more = false;
            Try(() => more = c.routine.MoveNext());
            c.done |= !more;
            c.endOfFrame = more && c.routine.Current is WaitForEndOfFrame;
            c.frame = frame;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.endOfFrame == endOfFrame && (endOfFrame || c.frame < frame)) Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        // Enter when an overlap of a body with another collider begins, Stay while it lasts, Exit when it ends.
        static void Physics()
        {
            var now = new HashSet<(Collider2D body, Collider2D other)>();
            List<Collider2D> colliders = Active.SelectMany(o => o.components.OfType<Collider2D>()).ToList();
            foreach (Collider2D body in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null))
                foreach (Collider2D other in colliders.Where(c => c.gameObject != body.gameObject && c.Overlaps(body.transform.position, body.size)))
                    now.Add((body, other));
            foreach (var pair in now) Message(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p))) Message(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Message((Collider2D body, Collider2D other) pair, string method)
        {
            foreach (MonoBehaviour b in pair.body.gameObject.components.OfType<MonoBehaviour>().ToList()) if (Live(b)) Send(b, method, pair.other);
            foreach (MonoBehaviour b in pair.other.gameObject.components.OfType<MonoBehaviour>().ToList()) if (Live(b)) Send(b, method, pair.body);
        }

        // Calls a message method by name, private ones too, as the engine does.
        static void Send(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(i => i.Name == method && i.GetParameters().Length == args.Length);
            if (m != null) Try(() => m.Invoke(b, args));
        }

        // A script's exception is logged and the frame goes on, as in the engine.
        static void Try(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + ((e as TargetInvocationException)?.InnerException ?? e));
            }
        }
    }
}
