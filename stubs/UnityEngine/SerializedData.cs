// Stand-in for Unity's serializer rules, shared by Instantiate, the prefab view loader and
// JsonUtility: which fields are serialized (public or [SerializeField], not [NonSerialized],
// of a serializable type) and how a serialized value is copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class SerializedData
    {
        /// <summary>
        /// Unity gives up on nested serializable classes past this depth.
        /// </summary>
        internal const int MaxDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        private static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

        /// <summary>
        /// The engine's own base classes; their fields are state of the stand-in, not serialized data.
        /// </summary>
        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)
                || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        /// <summary>
        /// The serialized fields of the type, base classes first.
        /// </summary>
        internal static FieldInfo[] GetFields(Type type)
        {
            FieldInfo[] fields;
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out fields))
                {
                    return fields;
                }
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> result = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    if (!IsSerializableType(f.FieldType))
                    {
                        continue;
                    }
                    result.Add(f);
                }
            }
            fields = result.ToArray();
            lock (s_Fields)
            {
                s_Fields[type] = fields;
            }
            return fields;
        }

        internal static bool IsUnityEvent(Type t)
        {
            return typeof(UnityEventBase).IsAssignableFrom(t);
        }

        /// <summary>
        /// The element type of T[] or List&lt;T&gt;, else null.
        /// </summary>
        internal static Type CollectionElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSimple(Type t)
        {
            return (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string);
        }

        internal static bool IsSerializableType(Type t)
        {
            bool result;
            lock (s_Serializable)
            {
                if (s_Serializable.TryGetValue(t, out result))
                {
                    return result;
                }
                s_Serializable[t] = false;
            }
            result = ComputeSerializable(t);
            lock (s_Serializable)
            {
                s_Serializable[t] = result;
            }
            return result;
        }

        private static bool ComputeSerializable(Type t)
        {
            if (IsSimple(t) || typeof(Object).IsAssignableFrom(t) || IsUnityEvent(t))
            {
                return true;
            }
            Type element = CollectionElementType(t);
            if (element != null)
            {
                return CollectionElementType(element) == null && IsSerializableType(element);
            }
            // Unity keeps a field of interface or abstract type when it carries
            // [SerializeReference]. That attribute is not looked at here, so such a field is never
            // serialized.
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// True for value types holding no references (copied as they are).
        /// </summary>
        private static bool IsPlainValue(Type t)
        {
            bool result;
            lock (s_Plain)
            {
                if (s_Plain.TryGetValue(t, out result))
                {
                    return result;
                }
            }
            result = t.IsValueType && !ContainsReferences(t, 0);
            lock (s_Plain)
            {
                s_Plain[t] = result;
            }
            return result;
        }

        private static bool ContainsReferences(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum)
            {
                return false;
            }
            if (!t.IsValueType || depth > MaxDepth)
            {
                return true;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (ContainsReferences(f.FieldType, depth + 1))
                {
                    return true;
                }
            }
            return false;
        }

        internal static object CreateInstance(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// Copies the serialized fields of source into target (both of the given type).
        /// </summary>
        internal static void CopyFields(object source, object target, Type type, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in GetFields(type))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, remap, depth));
            }
        }

        /// <summary>
        /// A copy of a serialized value as Unity's serializer gives it: strings, arrays and lists
        /// and serializable classes are never null; engine object references go through remap.
        /// </summary>
        internal static object CopyValue(object value, Type type, Func<Object, Object> remap, int depth)
        {
            if (type == typeof(string))
            {
                return value ?? string.Empty;
            }
            if (IsSimple(type))
            {
                return value;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object obj = value as Object;
                return (object)obj == null ? null : remap(obj);
            }
            if (IsUnityEvent(type))
            {
                UnityEventBase ev = value as UnityEventBase;
                return ev == null ? CreateInstance(type) : ev.CloneRemapped(remap);
            }
            Type element = CollectionElementType(type);
            if (element != null)
            {
                IList items = value as IList;
                int count = items == null ? 0 : items.Count;
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++)
                    {
                        array.SetValue(CopyValue(items[i], element, remap, depth + 1), i);
                    }
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    list.Add(CopyValue(items[i], element, remap, depth + 1));
                }
                return list;
            }
            if (type.IsValueType)
            {
                if (IsPlainValue(type))
                {
                    return value;
                }
                object boxed = value ?? CreateInstance(type);
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, f.GetValue(boxed));
                }
                CopyFields(boxed, copy, type, remap, depth + 1);
                return copy;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            object result = CreateInstance(type);
            if (value != null && type.IsInstanceOfType(value))
            {
                CopyFields(value, result, type, remap, depth + 1);
            }
            else
            {
                CopyFields(result, result, type, remap, depth + 1);
            }
            return result;
        }
    }
}
