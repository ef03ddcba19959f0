// Stand-in for the Unity engine object model: objects, components, GameObject, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool dead;
        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : _name;
            set { if (this is Component c && c.go != null) c.go.name = value; else _name = value; }
        }
        internal static bool alive(Object o) => (object)o != null && !o.dead;
        public static implicit operator bool(Object exists) => alive(exists);
        public static bool operator ==(Object x, Object y) => alive(x) && alive(y) ? ReferenceEquals(x, y) : !alive(x) && !alive(y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override string ToString() => dead ? "null" : name + " (" + GetType().FullName + ")";

        // Clones the whole GameObject of a component or GameObject (children included); another
        // Object (a material, a clip) is copied as it is.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = clone_tree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component c)) continue;
                copy_fields(c, pair.Value, map, 0);
                if (c is Behaviour b) ((Behaviour)pair.Value).enabled_flag = b.enabled_flag;
            }
            root.name = src.name + "(Clone)";
            root.transform.local_position = position;
            root.transform.local_rotation = rotation.normalized;
            Engine.sync_tree(root);
            return (T)map[original];
        }

        static GameObject clone_tree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            g.active_self = src.active_self;
            if (src.transform is RectTransform) g.replace_transform(new RectTransform());
            map[src] = g;
            map[src.transform] = g.transform;
            if (parent != null) g.transform.attach(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children) clone_tree(child.gameObject, g.transform, map);
            return g;
        }

        // As Unity's serializer: a game class keeps its public fields (not [NonSerialized] or
        // readonly) of a type that it serializes; a stand-in class (this assembly) all its fields.
        static void copy_fields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Non-public fields of a game class are always skipped here, even when marked
                    // `SerializeField`. Unity's serializer copies those fields too.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !own && (!f.IsPublic || f.IsInitOnly || !kept(f.FieldType, false))) continue;
                    f.SetValue(dst, copy(f.GetValue(src), map, depth));
                }
            }
        }

        static bool kept(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && kept(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !element && kept(t.GetGenericArguments()[0], true);
            if (t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        // A value as the clone gets it: references into the cloned hierarchy point at the copies,
        // arrays, lists and dictionaries are new, serializable plain objects are copied field by field.
        static object copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is Delegate || depth > 7) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(copy(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(copy(e, map, depth + 1));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = copy(e.Value, map, depth + 1);
                return nd;
            }
            bool own = t.Assembly == typeof(Object).Assembly;
            if (own && t.IsValueType || !own && !kept(t, false)) return v;
            object n = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            copy_fields(v, n, map, depth + 1);
            return n;
        }

        public static void Destroy(Object obj) { if (alive(obj)) Engine.destroy_later(obj); }
        public static void DestroyImmediate(Object obj) { Engine.destroy_now(obj, true); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            // Any object in a hierarchy marks its whole root as kept here. Unity's
            // `DontDestroyOnLoad` works only on root objects (or components on them) and only
            // warns when given a child.
            if (alive(g)) g.root.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                if (g is T found) return found;
                foreach (Component c in g.components) if (c is T t) return t;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public Transform transform => go?._transform;
        public GameObject gameObject => go;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
    }

    public class Behaviour : Component
    {
        internal bool enabled_flag = true;
        internal bool on; // OnEnable delivered and not yet OnDisable: enabled and active in the scene
        public bool enabled
        {
            get => enabled_flag;
            set { if (enabled_flag == value) return; enabled_flag = value; Engine.sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool active_self = true, asset, keep;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            attach(new Transform());
            Engine.objects.Add(this);
        }
        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => active_self;
        public bool activeInHierarchy => !dead && active_chain && !root.asset;
        internal bool active_chain => active_self && (_transform.parent_t == null || _transform.parent_t.go.active_chain);
        internal GameObject root { get { Transform t = _transform; while (t.parent_t != null) t = t.parent_t; return t.go; } }
        public void SetActive(bool value)
        {
            if (active_self == value) return;
            active_self = value;
            Engine.sync_tree(this);
        }

        internal void attach(Component c)
        {
            c.go = this;
            if (c is Transform t) _transform = t;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
        }
        // AddComponent<RectTransform>: the new transform takes the old one's place, parent and children.
        internal void replace_transform(Transform nt)
        {
            Transform old = _transform;
            nt.go = this;
            nt.local_position = old.local_position; nt.local_rotation = old.local_rotation; nt.local_scale = old.local_scale;
            nt.parent_t = old.parent_t;
            if (nt.parent_t != null) nt.parent_t.children[nt.parent_t.children.IndexOf(old)] = nt;
            nt.children = old.children;
            foreach (Transform c in nt.children) c.parent_t = nt;
            old.children = new List<Transform>(); old.parent_t = null; old.dead = true;
            components[components.IndexOf(old)] = nt;
            _transform = nt;
        }
        internal List<Component> in_children(bool include_inactive)
        {
            var all = new List<Component>();
            if (!include_inactive && !active_chain) return all;
            all.AddRange(components);
            foreach (Transform c in _transform.children) all.AddRange(c.go.in_children(include_inactive));
            return all;
        }
        static T[] of<T>(List<Component> list)
        {
            var r = new List<T>();
            foreach (Component c in list) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        static Component[] of(List<Component> list, Type type) => list.FindAll(c => type.IsInstanceOfType(c)).ToArray();

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }
        // By class name, the component's class or one it derives from.
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() => of<T>(components);
        public T[] GetComponentsInChildren<T>() => of<T>(in_children(false));
        public T[] GetComponentsInChildren<T>(bool includeInactive) => of<T>(in_children(includeInactive));
        public Component[] GetComponents(Type type) => of(components, type);
        public Component[] GetComponentsInChildren(Type t) => of(in_children(false), t);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => of(in_children(includeInactive), t);
        public T AddComponent<T>() where T : Component => (T)add(typeof(T));
        internal Component add(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.type != null && !r.type.IsAbstract && GetComponents(r.type).Length == 0) add(r.type);
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) replace_transform(new RectTransform());
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            attach(c);
            if (c is Behaviour b) Engine.sync(b);
            return c;
        }
        public void SendMessage(string methodName) { Engine.message(this, methodName, null, false, false); }
        public void SendMessage(string methodName, object value) { Engine.message(this, methodName, value, true, false); }
        public void BroadcastMessage(string methodName) { Engine.message(this, methodName, null, false, true); }
        public void BroadcastMessage(string methodName, object parameter) { Engine.message(this, methodName, parameter, true, true); }
        // The first active object of that name; "a/b" is b under a ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                Transform t = g._transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.go.name == parts[i]; i--) t = t.parent_t;
                if (i < 0 && (!name.StartsWith("/") || t == null)) return g;
            }
            return null;
        }
    }

    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 local_position, local_scale = Vector3.one;
        internal Quaternion local_rotation = Quaternion.identity;
        [NonSerialized] internal Transform parent_t;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent_t == null ? local_position : parent_t.localToWorldMatrix.MultiplyPoint3x4(local_position);
            set => local_position = parent_t == null ? value : parent_t.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Vector3 localPosition { get => local_position; set => local_position = value; }
        public Quaternion rotation
        {
            get => parent_t == null ? local_rotation : (parent_t.rotation * local_rotation).normalized;
            set => local_rotation = (parent_t == null ? value : Quaternion.Inverse(parent_t.rotation) * value.normalized).normalized;
        }
        public Quaternion localRotation { get => local_rotation; set => local_rotation = value.normalized; }
        public Vector3 localEulerAngles { get => local_rotation.eulerAngles; set => local_rotation = Quaternion.Euler(value); }
        public Vector3 localScale { get => local_scale; set => local_scale = value; }
        /// <summary>
        /// A component-wise product of the local scales up the chain, ignoring rotations. Unity
        /// derives `lossyScale` from the world matrix, so a rotated child under a non-uniformly
        /// scaled parent gets a different value there.
        /// </summary>
        public Vector3 lossyScale => parent_t == null ? local_scale : Vector3.Scale(parent_t.lossyScale, local_scale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Transform parent { get => parent_t; set => SetParent(value); }
        public int childCount => children.Count;
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 own = Matrix4x4.TRS(local_position, local_rotation, local_scale);
                return parent_t == null ? own : parent_t.localToWorldMatrix * own;
            }
        }
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Matrix4x4 own = Matrix4x4.inverse_trs(local_position, local_rotation, local_scale);
                return parent_t == null ? own : own * parent_t.worldToLocalMatrix;
            }
        }
        public Transform GetChild(int index) => children[index];
        // A direct child by name, inactive ones too; "a/b" goes down the path.
        public Transform FindChild(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t.children.Find(c => c.go.name == part)) == null) return null;
            return t;
        }
        // Keeps the world position, rotation and (as far as it can) scale.
        public void SetParent(Transform p)
        {
            if (p == parent_t) return;
            for (Transform a = p; a != null; a = a.parent_t) if (a == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            attach(p);
            position = pos;
            rotation = rot;
            if (p != null)
            {
                Vector3 ps = p.lossyScale;
                scale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
            }
            local_scale = scale;
            Engine.sync_tree(go);
        }
        internal void attach(Transform p)
        {
            parent_t?.children.Remove(this);
            parent_t = p;
            p?.children.Add(this);
        }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
        }
        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        /// <summary>
        /// Walks a copy of the child list taken at the start, so children reparented inside a
        /// `foreach` are all still visited. Unity's enumerator steps through the live children by
        /// index, so reparenting in the loop can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    // The UI transform, kept simple: anchoredPosition is the local position's x and y.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => local_position;
            set => local_position = new Vector3(value.x, value.y, local_position.z);
        }
        public Vector3 anchoredPosition3D { get => local_position; set => local_position = value; }
        /// <summary>
        /// `sizeDelta`, the anchors and the pivot are only stored here: setting them moves or
        /// resizes nothing. In Unity they define the rect and how `anchoredPosition` maps to the
        /// position.
        /// </summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
