// Stands in for Unity's UnityEngine.Events.UnityEvent and UnityEvent<T0>: Invoke runs the
// persistent calls, then the listeners added with AddListener, in the order added.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            Delegate[] calls = PrepareRuntimeCalls();
            InvokePersistent(new object[0]);
            foreach (Delegate call in calls)
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            Delegate[] calls = PrepareRuntimeCalls();
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate call in calls)
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
