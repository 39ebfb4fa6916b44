// Stand-in for Unity's player loop (not a Unity API): runs frames of 1/60 s over the scene
// objects (posted actions, Start, Update, coroutines, Invoke calls, LateUpdate, end-of-frame
// coroutines, destruction), delivers the lifecycle messages, and resets everything for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const float FrameLength = 1f / 60f;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Coroutine> s_EndOfFrame = new List<Coroutine>();
        internal static double s_Time;
        internal static int s_FrameCount;

        private static readonly List<Action> s_Posted = new List<Action>();
        private static readonly List<DestroyEntry> s_DestroyQueue = new List<DestroyEntry>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        private sealed class DestroyEntry
        {
            public Object target;
            public double time;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float repeatRate;
            public bool cancelled;
        }

        /// <summary>
        /// Set by Application.Quit.
        /// </summary>
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Exceptions thrown by scripts inside messages, coroutines, Invoke calls and posted
        /// actions. As in Unity they are logged and the frame goes on; they are kept here too.
        /// </summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// Runs the action at the start of the next frame (any thread may post).
        /// </summary>
        public static void Post(Action action)
        {
            lock (s_Posted)
            {
                s_Posted.Add(action);
            }
        }

        /// <summary>
        /// Runs one frame and advances the clock by 1/60 s.
        /// </summary>
        public static void RunFrame()
        {
            s_FrameCount++;
            // The clock is the frame count divided by 60, unrelated to wall time, so frame 90
            // reads 1.5 s. Unity's Time.time follows the real time each frame took.
            s_Time = s_FrameCount / 60.0;

            Action[] posted;
            lock (s_Posted)
            {
                posted = s_Posted.ToArray();
                s_Posted.Clear();
            }
            foreach (Action action in posted)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }

            // Unlike Unity's player loop, no FixedUpdate, physics, OnGUI, rendering or
            // OnApplicationQuit step runs in a frame.
            RunStarts();
            RunMessage(m => m.update);
            CoroutineRunner.RunReady();
            RunInvokes();
            RunMessage(m => m.lateUpdate);
            CoroutineRunner.RunEndOfFrame();
            RunDestroyQueue();
        }

        /// <summary>
        /// Destroys every object and clears the engine's state: clock, queues, coroutines, and
        /// the static state of the stand-ins (PlayerPrefs reloads from the current data folder,
        /// Resources cache, active scene, logger switch ...). Scene registrations are kept.
        /// </summary>
        public static void Reset()
        {
            // OnDestroy handlers may make new objects: destroy a few rounds, then drop the rest.
            for (int round = 0; round < 5 && s_Objects.Count > 0; round++)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_EndOfFrame.Clear();
            s_DestroyQueue.Clear();
            s_Invokes.Clear();
            lock (s_Posted)
            {
                s_Posted.Clear();
            }
            s_Time = 0.0;
            s_FrameCount = 0;
            QuitRequested = false;
            Exceptions.Clear();
            foreach (MethodInfo reset in ResetMethods())
            {
                reset.Invoke(null, null);
            }
        }

        private static List<MethodInfo> s_ResetMethods;

        /// <summary>
        /// Every engine stand-in type (namespace UnityEngine...) that keeps static state declares
        /// a static ResetState() method; Reset calls them all.
        /// </summary>
        private static List<MethodInfo> ResetMethods()
        {
            if (s_ResetMethods == null)
            {
                s_ResetMethods = new List<MethodInfo>();
                foreach (Type type in typeof(EngineLoop).Assembly.GetTypes())
                {
                    if (type.Namespace == null || !(type.Namespace == "UnityEngine" || type.Namespace.StartsWith("UnityEngine.")))
                    {
                        continue;
                    }
                    MethodInfo reset = type.GetMethod("ResetState", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (reset != null && !type.ContainsGenericParameters)
                    {
                        s_ResetMethods.Add(reset);
                    }
                }
            }
            return s_ResetMethods;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static IEnumerable<Object> FindActiveObjects(Type type)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- components and activation ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component.s_PendingOwner = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Component.s_PendingOwner = null;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }
            if (type == typeof(Transform))
            {
                Debug.LogError("Can't add component 'Transform' because it already exists.");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + type + " is not a component type that can be added.");
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && (object)go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component c = CreateComponent(go, type);
            if (go.activeInHierarchy)
            {
                AwakeAndEnable(c);
            }
            return c;
        }

        /// <summary>
        /// Replaces a plain Transform by a RectTransform, keeping the hierarchy and the pose.
        /// </summary>
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            RectTransform existing = go.m_Transform as RectTransform;
            if ((object)existing != null)
            {
                return existing;
            }
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            rt.SetLocalPosition(old.m_LocalPosition);
            old.m_Destroyed = true;
            return rt;
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.m_Destroyed)
                {
                    AwakeAndEnable(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                GameObject childGo = child.m_GameObject;
                if (!childGo.m_Destroyed && childGo.activeInHierarchy)
                {
                    Activate(childGo);
                }
            }
        }

        private static void AwakeAndEnable(Component c)
        {
            if (c is Transform)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, Messages.Get(c.GetType()).awake);
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
            {
                return;
            }
            Behaviour b = c as Behaviour;
            if (!c.m_EnabledCalled && ((object)b == null || b.m_Enabled))
            {
                c.m_EnabledCalled = true;
                Messages.Call(c, Messages.Get(c.GetType()).onEnable);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        private static void Disable(Component c)
        {
            if (c.m_EnabledCalled)
            {
                c.m_EnabledCalled = false;
                Messages.Call(c, Messages.Get(c.GetType()).onDisable);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || (object)b.m_GameObject == null || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled)
            {
                AwakeAndEnable(b);
            }
            else
            {
                Disable(b);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null && go.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_DestroyQueue.Add(new DestroyEntry { target = obj, time = s_Time + delay });
        }

        private static void RunDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<DestroyEntry> due = s_DestroyQueue.FindAll(e => e.time <= s_Time + 1e-6);
                if (due.Count == 0)
                {
                    return;
                }
                s_DestroyQueue.RemoveAll(e => due.Contains(e));
                foreach (DestroyEntry entry in due)
                {
                    DestroyNow(entry.target);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroying)
            {
                return;
            }
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(go, subtree);
            foreach (GameObject g in subtree)
            {
                g.m_Destroying = true;
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    Disable(c);
                }
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    StopComponent(c);
                    if (c.m_Awoken)
                    {
                        Messages.Call(c, Messages.Get(c.GetType()).onDestroy);
                    }
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
            foreach (GameObject g in subtree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                }
                s_Objects.Remove(g);
            }
        }

        private static void CollectSubtree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectSubtree(child.m_GameObject, result);
            }
        }

        private static void DestroyComponent(Component c)
        {
            Disable(c);
            StopComponent(c);
            if (c.m_Awoken)
            {
                Messages.Call(c, Messages.Get(c.GetType()).onDestroy);
            }
            if ((object)c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            c.m_Destroyed = true;
        }

        private static void StopComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvokes(mb, null);
            }
        }

        // ---- Start, Update, LateUpdate ----

        private static bool IsRunning(Component c)
        {
            if (c.m_Destroyed || c is Transform)
            {
                return false;
            }
            Behaviour b = c as Behaviour;
            return (object)b == null || b.m_Enabled;
        }

        private static void RunStarts()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Started || !c.m_Awoken || !IsRunning(c) || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    object result = Messages.Call(c, Messages.Get(c.GetType()).start);
                    if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunMessage(Func<Messages.TypeMessages, MethodInfo> pick)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Started || !IsRunning(c) || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    MethodInfo method = pick(Messages.Get(c.GetType()));
                    if (method != null)
                    {
                        Messages.Call(c, method);
                    }
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeatRate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = s_Time + delay, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry entry in s_Invokes)
            {
                if (ReferenceEquals(entry.owner, owner) && (method == null || entry.method == method))
                {
                    entry.cancelled = true;
                }
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.cancelled || entry.time > s_Time + 1e-6)
                {
                    continue;
                }
                if (entry.owner.m_Destroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.time += entry.repeatRate;
                }
                else
                {
                    entry.cancelled = true;
                }
                MethodInfo method = Messages.Find(entry.owner.GetType(), entry.method, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called.");
                    continue;
                }
                Messages.Call(entry.owner, method);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }
    }

    /// <summary>
    /// Finds script methods by name (private ones too, as Unity does) and calls them, logging
    /// what they throw.
    /// </summary>
    internal static class Messages
    {
        internal sealed class TypeMessages
        {
            public MethodInfo awake;
            public MethodInfo onEnable;
            public MethodInfo start;
            public MethodInfo update;
            public MethodInfo lateUpdate;
            public MethodInfo onDisable;
            public MethodInfo onDestroy;
        }

        private static readonly Dictionary<Type, TypeMessages> s_Types = new Dictionary<Type, TypeMessages>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static TypeMessages Get(Type type)
        {
            TypeMessages messages;
            if (!s_Types.TryGetValue(type, out messages))
            {
                messages = new TypeMessages
                {
                    awake = Find(type, "Awake", 0),
                    onEnable = Find(type, "OnEnable", 0),
                    start = Find(type, "Start", 0),
                    update = Find(type, "Update", 0),
                    lateUpdate = Find(type, "LateUpdate", 0),
                    onDisable = Find(type, "OnDisable", 0),
                    onDestroy = Find(type, "OnDestroy", 0)
                };
                s_Types[type] = messages;
            }
            return messages;
        }

        /// <summary>
        /// The instance method of that name taking that many parameters, searched from the type
        /// up through its bases.
        /// </summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>
        /// For SendMessage-style calls: the one-parameter method accepting the value, else the
        /// parameterless one.
        /// </summary>
        internal static MethodInfo FindForValue(Type type, string name, object value)
        {
            MethodInfo zero = Find(type, name, 0);
            MethodInfo one = Find(type, name, 1);
            if (one != null)
            {
                Type p = one.GetParameters()[0].ParameterType;
                bool accepts = value == null ? !p.IsValueType : p.IsInstanceOfType(value);
                if (!accepts || (value == null && zero != null))
                {
                    one = null;
                }
            }
            return one ?? zero;
        }

        internal static object Call(Component target, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            return Invoke(method, target, null);
        }

        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                EngineLoop.ReportException(e);
                return null;
            }
        }
    }
}
