// Stand-in for the Unity engine (not Unity itself): objects, components and the transform
// hierarchy, with the lifecycle the game's scripts rely on (Awake, OnEnable/OnDisable, Start,
// Update, Destroy). Written from the calls the scripts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = isNull(a), bn = isNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !isNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroyed at the end of the current frame, as the engine does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyLater(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Engine.destroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject) return Cloner.clone((GameObject)original);
            // Any Object that is neither a GameObject nor a Component fails this cast with
            // InvalidCastException in this stub, while Unity's Instantiate also clones
            // ScriptableObjects.
            Component c = (Component)original;
            GameObject go = Cloner.clone(c.gameObject);
            // When the GameObject holds two components of the same type, this stub returns the
            // clone's first one, while Unity returns the copy of the exact component that was
            // passed in.
            return go.GetComponents<Component>().First(x => x.GetType() == c.GetType());
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> res = new List<T>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.activeInHierarchy) res.AddRange(go.m_components.OfType<T>());
            }
            return res.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_keepOnLoad;
        [NonSerialized] internal bool m_isAsset;
        [NonSerialized] Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform in this stub, while Unity gives a plain
            // Transform to objects that are not UI objects.
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            s_all.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        /// <summary>
        /// The tag starts as null in this stub, while Unity starts every GameObject tagged
        /// "Untagged".
        /// </summary>
        public string tag { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.gameObject.m_activeSelf || t.gameObject.m_isAsset) return false;
                }
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.hierarchyChanged(this, was);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_all)
            {
                // This stub only compares the whole name, while Unity's GameObject.Find reads a
                // name that contains '/' as a path through the hierarchy.
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // A UI object's transform already is a RectTransform.
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && GetComponent(t) == null) AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (activeInHierarchy) Engine.activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> res = new List<T>();
            collect(this, includeInactive, res);
            return res.ToArray();
        }

        static void collect<T>(GameObject go, bool includeInactive, List<T> res)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            res.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                collect(child.gameObject, includeInactive, res);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // As in the engine, messages are not sent to inactive objects.
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is Behaviour && Engine.sendTo(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_onEnableCalled;
        [NonSerialized] internal bool m_started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!gameObject.activeInHierarchy) return;
                if (value) Engine.activate(this);
                else Engine.deactivate(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.startCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.findMethod(GetType(), methodName);
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Engine.startCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.stopCoroutines(this, methodName); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stop(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // This stub only constructs the object, while Unity's CreateInstance also calls Awake
            // and OnEnable on the new ScriptableObject.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 m_LocalPosition;
        public Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // This stub ignores worldPositionStays and keeps localPosition, so the world position
            // moves with the new parent; Unity, given true (the one-argument default), adjusts the
            // local values so that the world position stays the same.
            if (parent == m_parent) return;
            bool was = gameObject.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            Engine.hierarchyChanged(gameObject, was);
        }

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>World position: the local positions summed up the hierarchy (no rotation).</summary>
        public Vector3 position
        {
            // Parent scale is ignored as well, while Unity scales the child's offset by its
            // parents' scale: under a parent at (10,0,0) with scale 2, a local (1,0,0) gives
            // (11,0,0) here and (12,0,0) in Unity.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>A name, or a path "a/b" of names, searched among the children.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => c.gameObject.name == part && !c.m_destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }

    /// <summary>
    /// The rect follows the engine's rules: its size is the parent's size times the anchors'
    /// spread plus sizeDelta, and its origin sits at minus the pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        public Vector2 m_SizeDelta = new Vector2(100f, 100f);
        public Vector3 m_AnchoredPosition;

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = new Vector3(value.x, value.y, m_AnchoredPosition.z); } }
        public Vector3 anchoredPosition3D { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        Rect parentRect
        {
            get
            {
                RectTransform p = m_parent as RectTransform;
                return p == null ? new Rect() : p.rect;
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = parentRect;
                float w = p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = parentRect;
            int i = (int)axis;
            float parentSize = i == 0 ? p.width : p.height;
            Vector2 d = m_SizeDelta;
            d[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = d;
        }

        /// <summary>The pivot's place in the parent's rect: anchor reference point plus anchoredPosition.</summary>
        public override Vector3 localPosition
        {
            get
            {
                Rect p = parentRect;
                float x = p.x + p.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) + m_AnchoredPosition.x;
                float y = p.y + p.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) + m_AnchoredPosition.y;
                return new Vector3(x, y, m_AnchoredPosition.z);
            }
            set
            {
                Vector3 delta = value - localPosition;
                m_AnchoredPosition += delta;
            }
        }
    }

    /// <summary>Deep copy of a hierarchy, as Instantiate does: serialized fields are copied and
    /// references into the original point into the clone.</summary>
    static class Cloner
    {
        public static GameObject clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = cloneTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component) copyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            if (copy.activeInHierarchy) Engine.activateTree(copy);
            return copy;
        }

        static GameObject cloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.m_activeSelf = original.activeSelf;
            copy.tag = original.tag;
            map[original] = copy;
            foreach (Component c in original.m_components)
            {
                if (c.m_destroyed) continue;
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                if (!(c is Transform)) copy.m_components.Add(cc);
                map[c] = cc;
            }
            if (parent != null)
            {
                copy.transform.m_parent = parent;
                parent.m_children.Add(copy.transform);
            }
            foreach (Transform child in original.transform.m_children)
            {
                cloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void copyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!isSerialized(f)) continue;
                    f.SetValue(to, copyValue(f.GetValue(from), f.GetValue(to), map));
                }
            }
        }

        static bool isSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object copyValue(object value, object existing, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Array)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(copyValue(a.GetValue(i), null, map), i);
                return copy;
            }
            if (value is IList && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object o in (IList)value) copy.Add(copyValue(o, null, map));
                return copy;
            }
            if (value is UnityEngine.Events.UnityEventBase)
            {
                UnityEngine.Events.UnityEventBase copy = (UnityEngine.Events.UnityEventBase)Activator.CreateInstance(type, true);
                copy.copyPersistentFrom((UnityEngine.Events.UnityEventBase)value, o => (Object)copyValue(o, null, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                copyFields(value, copy, type, map);
                return copy;
            }
            return existing;
        }
    }
}
