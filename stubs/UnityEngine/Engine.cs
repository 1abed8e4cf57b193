// Stand-in for the Unity engine (not Unity itself): the player loop. It calls Awake, OnEnable,
// OnDisable, Start, Update and OnDestroy, steps coroutines, rebuilds changed UI texts and
// destroys objects at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each host-driven frame runs Start, Update, coroutine steps, LateUpdate, text rebuilds and
    /// due destruction, in that order. FixedUpdate is never called in this stub, unlike Unity,
    /// which calls it on its fixed timestep.
    /// </summary>
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly string m_methodName;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        float m_wakeTime = -1f;
        object m_waitFor;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_methodName = methodName;
            m_stack.Push(routine);
        }

        internal void stop() { m_done = true; }

        bool waiting()
        {
            if (m_wakeTime >= 0f && Time.time < m_wakeTime) return true;
            m_wakeTime = -1f;
            if (m_waitFor is Coroutine) return !((Coroutine)m_waitFor).m_done;
            if (m_waitFor is WWW) return !((WWW)m_waitFor).waitDone();
            m_waitFor = null;
            return false;
        }

        /// <summary>Runs until the routine yields; what it yields says when it goes on.</summary>
        internal void step()
        {
            if (m_done || waiting()) return;
            m_waitFor = null;
            while (m_stack.Count > 0 && !m_done)
            {
                IEnumerator top = m_stack.Peek();
                if (!top.MoveNext())
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    m_stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is WaitForSeconds) m_wakeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
                else if (current is Coroutine || current is WWW) m_waitFor = current;
                return;
            }
            m_done = true;
        }
    }

    public static class Engine
    {
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        internal static readonly HashSet<UI.Graphic> s_dirtyGraphics = new HashSet<UI.Graphic>();
        internal static string s_sceneToLoad;

        internal static MethodInfo findMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                s_methods[key] = m;
            }
            return m;
        }

        static void call(Component c, string name)
        {
            MethodInfo m = findMethod(c.GetType(), name);
            if (m != null && m.GetParameters().Length == 0) invoke(m, c, null);
        }

        static void invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static bool sendTo(Component c, string name, object value)
        {
            MethodInfo m = findMethod(c.GetType(), name);
            if (m == null) return false;
            invoke(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        /// <summary>Awake once, then OnEnable while the component is enabled.</summary>
        internal static void activate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || c.m_destroyed) return;
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                call(b, "Awake");
                if (c.m_destroyed) return;
            }
            if (b.enabled && !b.m_onEnableCalled && b.gameObject.activeInHierarchy)
            {
                b.m_onEnableCalled = true;
                call(b, "OnEnable");
            }
        }

        internal static void deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.m_onEnableCalled) return;
            b.m_onEnableCalled = false;
            call(b, "OnDisable");
        }

        internal static void activateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray()) activate(c);
            foreach (Transform child in go.transform.m_children.ToArray()) activateTree(child.gameObject);
        }

        static void deactivateTree(GameObject go)
        {
            if (!go.m_activeSelf) return;
            foreach (Component c in go.m_components.ToArray()) deactivate(c);
            stopCoroutines(go);
            foreach (Transform child in go.transform.m_children.ToArray()) deactivateTree(child.gameObject);
        }

        internal static void hierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) activateTree(go);
            else
            {
                bool self = go.m_activeSelf;
                go.m_activeSelf = true;
                deactivateTree(go);
                go.m_activeSelf = self;
            }
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine co = new Coroutine(owner, routine, name);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            s_coroutines.Add(co);
            co.step();
            return co;
        }

        internal static void stopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner == (object)owner && (name == null || co.m_methodName == name)) co.stop();
            }
        }

        static void stopCoroutines(GameObject go)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner.m_gameObject == go) co.stop();
            }
        }

        internal static void destroyLater(Object obj, float t)
        {
            s_toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void destroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
                // refuses, logs an error that the Transform component may not be destroyed, and
                // leaves the object in place.
                if (c is Transform)
                {
                    destroyNow(c.gameObject);
                    return;
                }
                deactivate(c);
                if (c is Behaviour && ((Behaviour)c).m_awoken) call(c, "OnDestroy");
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
                if (c is MonoBehaviour) stopCoroutines((MonoBehaviour)c, null);
                return;
            }
            if (go.activeInHierarchy) deactivateTree(go);
            destroyTree(go);
            Transform parent = go.transform.m_parent;
            if (parent != null) parent.m_children.Remove(go.transform);
            go.transform.m_parent = null;
        }

        static void destroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) destroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is Behaviour && ((Behaviour)c).m_awoken) call(c, "OnDestroy");
                c.m_destroyed = true;
                if (c is MonoBehaviour) stopCoroutines((MonoBehaviour)c, null);
            }
            go.m_destroyed = true;
            GameObject.s_all.Remove(go);
        }

        static IEnumerable<Behaviour> liveBehaviours()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.m_destroyed && b.enabled && b.m_awoken && go.activeInHierarchy) yield return b;
                }
            }
        }

        /// <summary>One frame of the player loop, deltaTime seconds long.</summary>
        public static void frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (Behaviour b in liveBehaviours())
            {
                if (b.m_started || b.m_destroyed || !b.isActiveAndEnabled) continue;
                b.m_started = true;
                call(b, "Start");
            }
            foreach (Behaviour b in liveBehaviours())
            {
                if (b.m_started && !b.m_destroyed && b.isActiveAndEnabled) call(b, "Update");
            }
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (!co.m_done && co.m_owner) co.step();
            }
            s_coroutines.RemoveAll(co => co.m_done);
            foreach (Behaviour b in liveBehaviours())
            {
                if (b.m_started && !b.m_destroyed && b.isActiveAndEnabled) call(b, "LateUpdate");
            }
            rebuildGraphics();
            foreach (KeyValuePair<Object, float> pair in s_toDestroy.ToArray())
            {
                if (pair.Value > Time.time) continue;
                s_toDestroy.Remove(pair);
                if (pair.Key) destroyNow(pair.Key);
            }
            Input.endFrame();
            if (s_sceneToLoad != null) SceneManagement.SceneManager.loadNow();
        }

        /// <summary>What the canvas does before drawing: texts changed since the last frame rebuild their mesh.</summary>
        public static void rebuildGraphics()
        {
            foreach (UI.Graphic g in s_dirtyGraphics.ToArray())
            {
                s_dirtyGraphics.Remove(g);
                if (g && g.gameObject.activeInHierarchy) g.rebuild();
            }
        }

        /// <summary>Destroys every object and forgets all loop state (a new, empty world).</summary>
        public static void reset()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.transform.m_parent == null) destroyNow(go);
            }
            s_coroutines.Clear();
            s_toDestroy.Clear();
            s_dirtyGraphics.Clear();
            s_sceneToLoad = null;
        }
    }
}
