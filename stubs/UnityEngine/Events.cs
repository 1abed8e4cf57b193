// Stand-in for the Unity engine (not Unity itself): UnityEvent. Listeners added in code are
// runtime listeners; the host's Inspector wiring adds persistent ones (an object and a method
// name), which Instantiate copies into the clone as the engine's serialization does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Invoke calls the persistent (Inspector-wired) listeners first and then the ones added in
    /// code with AddListener. This stub has no RemoveListener or RemoveAllListeners, which Unity's
    /// UnityEvent offers for listeners added in code.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
            public bool hasArgument;
        }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Inspector wiring: the method, by name, on an object of the scene or prefab.</summary>
        public void addPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Inspector wiring with a fixed argument.</summary>
        public void addPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        internal void copyPersistentFrom(UnityEventBase other, Func<Object, Object> map)
        {
            m_PersistentCalls = new List<PersistentCall>();
            foreach (PersistentCall call in other.m_PersistentCalls)
            {
                m_PersistentCalls.Add(new PersistentCall { target = map(call.target), methodName = call.methodName, argument = call.argument, hasArgument = call.hasArgument });
            }
        }

        protected void invokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.target) continue;
                MethodInfo m = null;
                int count = call.hasArgument ? 1 : dynamicArgs.Length;
                foreach (MethodInfo candidate in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (candidate.Name == call.methodName && candidate.GetParameters().Length == count) m = candidate;
                }
                if (m == null && !call.hasArgument) m = call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes);
                object[] args = call.hasArgument ? new[] { call.argument } : (m.GetParameters().Length == 0 ? null : dynamicArgs);
                try
                {
                    m.Invoke(call.target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_calls.Add(call); }

        public void Invoke()
        {
            invokePersistent(new object[0]);
            foreach (UnityAction call in m_calls.ToArray()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            invokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg0);
        }
    }
}
