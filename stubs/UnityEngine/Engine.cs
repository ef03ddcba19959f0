// Stand-in for the Unity player itself: the scene builders, the frame loop and quitting, driven by the host.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // 1/60 s: Time.deltaTime of every frame.
        public static float frame_step = 1.0f / 60.0f;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>(); // live ones, prefabs too, in creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pending_scene;
        static bool in_frame;
        internal static int frames;

        // The host registers one builder per scene name; Application.LoadLevel runs it.
        public static void register_scene(string name, Action build) { scenes[name] = build; }

        // What Application.LoadLevel does: at the end of the frame, or at once outside a frame.
        public static void load_scene(string name)
        {
            if (in_frame) pending_scene = name;
            else load_now(name);
        }

        static void load_now(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Level '" + name + "' couldn't be loaded: no such scene."); return; }
            foreach (GameObject g in objects.ToArray())
                if (!g.dead && g.transform.parent_t == null && !g.asset && !g.keep) destroy_now(g, true);
            build();
        }

        // Runs one frame of the player loop.
        public static void frame()
        {
            in_frame = true;
            try
            {
                for (bool again = true; again;)
                {
                    again = false;
                    foreach (MonoBehaviour b in behaviours.ToArray())
                        if (b.on && !b.started) { b.started = again = true; send(b, "Start"); }
                }
                each("FixedUpdate");
                Physics.step();
                each("Update");
                Animator.step_all(frame_step);
                Animation.step_all(frame_step);
                each("LateUpdate");
                while (doomed.Count > 0)
                {
                    Object[] list = doomed.ToArray();
                    doomed.Clear();
                    foreach (Object o in list) destroy_now(o, true);
                }
                while (pending_scene != null)
                {
                    string n = pending_scene;
                    pending_scene = null;
                    load_now(n);
                }
            }
            finally { in_frame = false; }
            Input.settle();
            frames++;
        }

        static void each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.on && b.started) send(b, message);
        }

        // Set once Application.Quit has run (after OnApplicationQuit was sent).
        public static bool quit_requested { get; internal set; }

        internal static void quit()
        {
            if (quit_requested) return;
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.dead && b.go.activeInHierarchy) send(b, "OnApplicationQuit");
            // As the Unity player does on quitting, the preferences are written to disk.
            PlayerPrefs.Save();
            quit_requested = true;
        }

        // Every live GameObject of the running scene, active or not (prefabs are not), in creation order.
        public static IEnumerable<GameObject> all_objects => objects.FindAll(g => !g.root.asset);

        // The components of type T on the active objects of the scene, gathered before any of them runs.
        internal static List<T> in_scene<T>()
        {
            var all = new List<T>();
            foreach (GameObject go in all_objects)
                if (go.activeInHierarchy)
                    all.AddRange(go.GetComponents<T>());
            return all;
        }

        // The hierarchy becomes an asset out of the running scene: no messages, not found, inactive in
        // hierarchy. Objects parented under it later belong to it too, so a builder may make the root a
        // prefab first and build below it (components added before get their Awake, as in the scene).
        public static GameObject make_prefab(GameObject root)
        {
            root.transform.SetParent(null);
            root.asset = true;
            sync_tree(root);
            return root;
        }

        // Back to a fresh player: no objects, no scenes, time 0, input cleared, Random reseeded,
        // PlayerPrefs read again from their file. Tests call it before each run.
        public static void reset()
        {
            foreach (GameObject g in objects)
            {
                g.dead = true;
                foreach (Component c in g.components) c.dead = true;
            }
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
            scenes.Clear();
            pending_scene = null;
            in_frame = false;
            frames = 0;
            quit_requested = false;
            Input.clear();
            Random.reseed();
            PlayerPrefs.load();
        }

        // Awake when first active in the scene, then OnEnable/OnDisable as enabled and active change.
        internal static void sync(Behaviour b)
        {
            if (b.dead || b.go == null) return;
            bool active = b.go.activeInHierarchy;
            if (b is MonoBehaviour m && active && !m.awoken)
            {
                m.awoken = true;
                send(m, "Awake");
                if (b.dead) return;
                active = b.go.activeInHierarchy;
            }
            bool want = active && b.enabled_flag;
            if (want == b.on) return;
            b.on = want;
            if (b is MonoBehaviour mb) send(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void sync_tree(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) if (c is Behaviour b) sync(b);
            foreach (Transform t in g.transform.children.ToArray()) sync_tree(t.go);
        }

        internal static void destroy_later(Object o) { if (!doomed.Contains(o)) doomed.Add(o); }

        internal static void destroy_now(Object o, bool messages)
        {
            if (!Object.alive(o)) return;
            if (o is GameObject g)
            {
                var tree = new List<GameObject>();
                collect(g, tree);
                if (messages)
                {
                    foreach (GameObject x in tree)
                        foreach (Component c in x.components.ToArray()) if (c is Behaviour b && b.on) { b.on = false; if (b is MonoBehaviour m) send(m, "OnDisable"); }
                    foreach (GameObject x in tree)
                        foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour m && m.awoken) send(m, "OnDestroy");
                }
                g.transform.attach(null);
                foreach (GameObject x in tree)
                {
                    x.dead = true;
                    foreach (Component c in x.components) c.dead = true;
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (messages && c is Behaviour b && b.on) { b.on = false; if (b is MonoBehaviour m) send(m, "OnDisable"); }
                if (messages && c is MonoBehaviour mb && mb.awoken) send(mb, "OnDestroy");
                c.go?.components.Remove(c);
                c.dead = true;
            }
            else o.dead = true;
            objects.RemoveAll(x => x.dead);
            behaviours.RemoveAll(x => x.dead);
        }

        static void collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.children) collect(t.go, into);
        }

        // SendMessage / BroadcastMessage: every MonoBehaviour of an active object, disabled ones too.
        internal static void message(GameObject g, string name, object arg, bool has_arg, bool broadcast)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.dead) continue;
                MethodInfo m = find(b.GetType(), name, arg, has_arg);
                if (m != null) invoke(b, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            if (broadcast) foreach (Transform t in g.transform.children.ToArray()) message(t.go, name, arg, has_arg, true);
        }

        // A message without argument (Awake, Start, Update, ...).
        internal static void send(MonoBehaviour b, string name)
        {
            if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m)) methods[(b.GetType(), name)] = m = find(b.GetType(), name, null, false);
            if (m != null) invoke(b, m, null);
        }

        // By name on the class hierarchy, whatever its access; with an argument, a one-parameter method
        // that takes it first, else one without parameters.
        static MethodInfo find(Type t, string name, object arg, bool has_arg)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) none = m;
                    else if (has_arg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
                if (none != null) return none;
            }
            return null;
        }

        // As the player does, an exception in a script is logged and the frame goes on.
        static void invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }
}
