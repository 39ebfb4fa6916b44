// Stands in for Unity's UnityEngine.Events.UnityEventBase: the persistent calls bound in a prefab
// ("path:Type.Method") plus the listeners added at run time. Persistent calls run first, found by
// name through reflection, then the run-time listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized] private List<Delegate> m_RuntimeCalls = new List<Delegate>();

        // A copy made without running constructors has no list yet.
        private List<Delegate> RuntimeCalls
        {
            get { return m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>()); }
        }

        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void RemoveAllListeners()
        {
            RuntimeCalls.Clear();
        }

        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.m_PersistentCalls = new List<PersistentCall>();
            foreach (PersistentCall call in m_PersistentCalls)
            {
                copy.m_PersistentCalls.Add(new PersistentCall { target = remap(call.target), methodName = call.methodName });
            }
            // Listeners added at run time are not serialized, so a copy starts without them.
            copy.m_RuntimeCalls = new List<Delegate>();
            return copy;
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                RuntimeCalls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            // Removes only the first equal listener in this stub, while Unity's RemoveListener
            // removes every added call with the same target and method.
            RuntimeCalls.Remove(call);
        }

        protected Delegate[] PrepareRuntimeCalls()
        {
            return RuntimeCalls.ToArray();
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.methodName))
                {
                    continue;
                }
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName, args);
                if (method == null)
                {
                    continue;
                }
                object[] callArgs = method.GetParameters().Length == 0 ? new object[0] : args;
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            MethodInfo withoutArgs = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == args.Length && args.Length > 0 && ArgumentsFit(ps, args))
                    {
                        return m;
                    }
                    if (ps.Length == 0 && withoutArgs == null)
                    {
                        withoutArgs = m;
                    }
                }
            }
            return withoutArgs;
        }

        private static bool ArgumentsFit(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
