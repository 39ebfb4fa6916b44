// Stand-in for UnityEngine.Object: the base of every engine object. It carries the identity and
// the destroyed state (a destroyed object compares equal to null), and the static Destroy,
// Instantiate, DontDestroyOnLoad and FindObject(s)OfType entry points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;

        [NonSerialized]
        private int m_InstanceID;

        [NonSerialized]
        private string m_Name = string.Empty;

        [NonSerialized]
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public string name
        {
            get
            {
                Component component = this as Component;
                if ((object)component != null && (object)component.m_GameObject != null)
                {
                    return component.m_GameObject.m_Name;
                }
                return m_Name;
            }
            set
            {
                Component component = this as Component;
                if ((object)component != null && (object)component.m_GameObject != null)
                {
                    component.m_GameObject.m_Name = value;
                    return;
                }
                m_Name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextInstanceID;
            copy.m_Destroyed = false;
            return copy;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if ((object)obj == null && other != null)
            {
                return false;
            }
            return this == obj;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        private static bool IsAlive(Object obj)
        {
            return (object)obj != null && !obj.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null;
            bool yNull = (object)y == null;
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return !IsAlive(x);
            }
            if (xNull)
            {
                return !IsAlive(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        /// <summary>
        /// Destroys the object at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj, 0f);
        }

        /// <summary>
        /// Destroys the object at the end of the frame in which the delay has passed.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>
        /// Keeps a root object (or the root object of a component) when another scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component component)
            {
                go = component.gameObject;
            }
            if ((object)go == null)
            {
                return;
            }
            if ((object)go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object obj in EngineLoop.FindActiveObjects(typeof(T)))
            {
                result.Add((T)obj);
            }
            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object obj in EngineLoop.FindActiveObjects(type))
            {
                return obj;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineLoop.FindActiveObjects(type)).ToArray();
        }
    }
}
