// Stand-in for Unity's GameObject and Transform: the hierarchy, activation, component lookup and
// SendMessage/BroadcastMessage by reflection (public or private methods, with or without one argument).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, kept;
        readonly Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] types) : this(name, true)
        {
            foreach (Type t in types) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            trans = new Transform();
            trans.owner = this;
            components.Add(trans);
            if (register) EngineHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return trans; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeFlag && (trans.parentT == null || trans.parentT.owner.activeInHierarchy); }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineHost.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            EngineHost.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Tree())
                if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }
        /// <summary>
        /// Parents are searched here whether they are active or not, while Unity's
        /// GetComponentInParent without an includeInactive argument skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parentT)
            {
                T c = t.owner.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>This object and all its descendants, parents first.</summary>
        internal List<GameObject> Tree()
        {
            List<GameObject> list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].trans.children) list.Add(child.owner);
            return list;
        }

        public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
        public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Messages.Send(new[] { this }, method, value, value != null, options);
        }
        public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
        public void BroadcastMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<GameObject> targets = Tree().FindAll(g => g.activeInHierarchy);
            Messages.Send(targets, method, value, value != null, options);
        }

        /// <summary>Finds an active object by name, or by path "a/b/c" (a leading '/' means a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.trans;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parentT;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!fromRoot || t.parentT == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.AllObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Euler values are kept as given after wrapping, with no round trip through a quaternion,
        /// so they read back as set; Unity can read back a different but equivalent triple.
        /// </summary>
        Vector3 euler;
        /// <summary>Read back in the 0 to 360 range, as Unity does.</summary>
        public Vector3 localEulerAngles { get { return euler; } set { euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); } }
        static float Wrap(float angle) { angle %= 360f; if (angle < 0) angle += 360f; return angle >= 360f ? 0f : angle; }

        internal Transform() { }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
        /// <summary>
        /// Root objects always report index 0 here, and the two sibling setters leave roots
        /// untouched; in Unity, root objects keep an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        public void SetAsLastSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Add(this); } }
        public void SetAsFirstSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Insert(0, this); } }
        public bool IsChildOf(Transform other) { for (Transform t = this; t != null; t = t.parentT) if (t == other) return true; return false; }

        /// <summary>World position: the parent's position plus localPosition (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }
        public Vector3 eulerAngles
        {
            // Parent and local angles are added axis by axis, which agrees with composed rotations
            // only when both turn about the same single axis; Unity multiplies the rotations.
            get { return parentT == null ? localEulerAngles : Wrap3(parentT.eulerAngles + localEulerAngles); }
            set { localEulerAngles = parentT == null ? value : value - parentT.eulerAngles; }
        }

        static Vector3 Wrap3(Vector3 v) { return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// With worldPositionStays only position and Euler angles are kept; Unity also adjusts
        /// localScale so the world scale stays the same.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position, worldEuler = eulerAngles;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) { position = world; eulerAngles = worldEuler; }
            EngineHost.SyncTree(owner);
        }

        /// <summary>A child by name or path "a/b", inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }
        /// <summary>
        /// The delta is added to localPosition unchanged, while Unity's Translate(Vector3) defaults
        /// to Space.Self and turns the delta by the object's rotation.
        /// </summary>
        public void Translate(Vector3 delta) { localPosition += delta; }
    }

    /// <summary>Calls methods by name on components, as Unity's messages and lifecycle do.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The most derived methods of that name: [0] without parameters, [1] with one.</summary>
        static MethodInfo[] Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                found = new MethodInfo[2];
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        int n = m.GetParameters().Length;
                        if (m.Name == name && n < 2 && found[n] == null && !m.IsGenericMethodDefinition) found[n] = m;
                    }
                cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Has(object target, string name)
        {
            MethodInfo[] m = Find(target.GetType(), name);
            return m[0] != null || m[1] != null;
        }

        /// <summary>Calls target.name(value) or target.name(); returns what it returned. Exceptions
        /// from game code are logged, as Unity does, and the frame goes on.</summary>
        internal static object Invoke(object target, string name, object value, bool hasValue)
        {
            MethodInfo[] m = Find(target.GetType(), name);
            MethodInfo method = hasValue ? (m[1] ?? m[0]) : (m[0] ?? m[1]);
            if (method == null) return null;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { hasValue ? value : DefaultOf(method.GetParameters()[0].ParameterType) };
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                EngineHost.Exception(e.InnerException ?? e);
                return null;
            }
        }

        static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed || !(c is MonoBehaviour) || !Has(c, name)) continue;
                    received = true;
                    Invoke(c, name, value, hasValue);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    /// <summary>Instantiate: copies a hierarchy and points references into the original at the copy.</summary>
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
                return (Object)typeof(object).GetMethod("MemberwiseClone", Flags).Invoke(original, null);

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineHost.BeginBuild();
            try
            {
                foreach (GameObject go in source.Tree())
                {
                    GameObject copy = new GameObject(go.name, true);
                    copy.activeFlag = go.activeFlag;
                    copy.tag = go.tag;
                    map[go] = copy;
                    map[go.transform] = copy.transform;
                    copy.transform.localPosition = go.transform.localPosition;
                    copy.transform.localScale = go.transform.localScale;
                    copy.transform.localEulerAngles = go.transform.localEulerAngles;
                    if (go != source) copy.transform.SetParent((Transform)map[go.transform.parent], false);
                    foreach (Component c in go.components)
                    {
                        if (c is Transform || c.destroyed) continue;
                        Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                        cc.owner = copy;
                        copy.components.Add(cc);
                        map[c] = cc;
                    }
                }
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map);
                        if (c is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                    }
                GameObject root = (GameObject)map[source];
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
            }
            finally
            {
                EngineHost.EndBuild();
            }
            return (Object)map[original];
        }

        /// <summary>Copies the fields the game declared (not the engine's bookkeeping): references into
        /// the copied hierarchy are remapped, lists and arrays get their own remapped copy.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            // Every declared instance field is copied, including private and non-serialized ones,
            // while Unity's Instantiate copies only serialized fields.
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Any other reference, such as an instance of a plain class, is shared by the original
            // and the copy, while Unity copies serializable plain classes by value.
            return value;
        }
    }
}
