// Stands in for Unity's JNI bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper): a Java
// class name maps to a C# class of the Android host stand-in marked with [JavaClass], and members
// are called by name through reflection. An unknown class or member throws, as JNI does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using AndroidHost;

namespace UnityEngine
{
    /// <summary>
    /// What a failed Java call raises: class or member not found, or an exception thrown by the
    /// called member.
    /// </summary>
    public sealed class AndroidJavaException : Exception
    {
        private string mJavaStackTrace;

        public AndroidJavaException(string message, string javaStackTrace) : base(message)
        {
            mJavaStackTrace = javaStackTrace;
        }

        public override string StackTrace
        {
            get { return string.IsNullOrEmpty(mJavaStackTrace) ? base.StackTrace : mJavaStackTrace + Environment.NewLine + base.StackTrace; }
        }
    }

    /// <summary>
    /// A reference to a Java object: here a C# object of the host stand-in (or a plain value such
    /// as a byte array), with its class for the static members.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private static Dictionary<string, Type> sClasses;

        private object mObject;
        private Type mClass;
        private GCHandle mRawHandle;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClass = FindClass(className);
            object[] javaArgs = Unwrap(args);
            ConstructorInfo constructor = null;
            foreach (ConstructorInfo candidate in mClass.GetConstructors())
            {
                if (Matches(candidate.GetParameters(), javaArgs))
                {
                    constructor = candidate;
                    break;
                }
            }
            if (constructor == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " takes " + javaArgs.Length + " arguments", string.Empty);
            }
            mObject = Invoke(() => constructor.Invoke(javaArgs));
        }

        protected AndroidJavaObject(Type javaClass, object javaObject)
        {
            mClass = javaClass;
            mObject = javaObject;
        }

        internal static AndroidJavaObject Wrap(object javaObject)
        {
            if (javaObject == null)
            {
                return null;
            }
            AndroidJavaObject wrapped = javaObject as AndroidJavaObject;
            if (wrapped != null)
            {
                return wrapped;
            }
            return new AndroidJavaObject(javaObject.GetType(), javaObject);
        }

        internal object javaObject
        {
            get { return mObject; }
        }

        protected static Type FindClass(string className)
        {
            if (sClasses == null)
            {
                Dictionary<string, Type> classes = new Dictionary<string, Type>();
                foreach (Type type in typeof(AndroidJavaObject).Assembly.GetTypes())
                {
                    JavaClassAttribute attribute = type.GetCustomAttribute<JavaClassAttribute>();
                    if (attribute != null)
                    {
                        classes[attribute.name] = type;
                    }
                }
                sClasses = classes;
            }

            Type found;
            if (className == null || !sClasses.TryGetValue(className.Replace('/', '.'), out found))
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className, string.Empty);
            }
            return found;
        }

        public void Call(string methodName, params object[] args)
        {
            CallMethod(methodName, false, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return FromJava<ReturnType>(CallMethod(methodName, false, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            CallMethod(methodName, true, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return FromJava<ReturnType>(CallMethod(methodName, true, args));
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return FromJava<FieldType>(GetField(fieldName, false));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return FromJava<FieldType>(GetField(fieldName, true));
        }

        /// <summary>
        /// A handle to the object, or zero for a null reference; AndroidJNIHelper reads arrays
        /// back from it.
        /// </summary>
        public IntPtr GetRawObject()
        {
            if (mObject == null)
            {
                return IntPtr.Zero;
            }
            if (!mRawHandle.IsAllocated)
            {
                mRawHandle = GCHandle.Alloc(mObject);
            }
            return GCHandle.ToIntPtr(mRawHandle);
        }

        public void Dispose()
        {
            // This only frees the handle from GetRawObject, so the wrapped object stays callable,
            // whereas Unity's Dispose releases the Java reference itself.
            if (mRawHandle.IsAllocated)
            {
                mRawHandle.Free();
            }
        }

        private object CallMethod(string methodName, bool isStatic, object[] args)
        {
            if (!isStatic && mObject == null)
            {
                throw new AndroidJavaException("java.lang.NullPointerException: " + methodName + " called on a class", string.Empty);
            }

            object[] javaArgs = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            Type type = isStatic ? mClass : mObject.GetType();
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name == methodName && Matches(method.GetParameters(), javaArgs))
                {
                    object target = isStatic ? null : mObject;
                    return Invoke(() => method.Invoke(target, javaArgs));
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + methodName + " with " + javaArgs.Length + " arguments", string.Empty);
        }

        private object GetField(string fieldName, bool isStatic)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            Type type = isStatic || mObject == null ? mClass : mObject.GetType();
            object target = isStatic ? null : mObject;

            FieldInfo field = type.GetField(fieldName, flags);
            if (field != null && (isStatic || target != null))
            {
                return field.GetValue(target);
            }
            // Java has only fields, but when no field matches this stub also reads a public C#
            // property of that name.
            PropertyInfo property = type.GetProperty(fieldName, flags);
            if (property != null && property.GetIndexParameters().Length == 0 && (isStatic || target != null))
            {
                return Invoke(() => property.GetValue(target));
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + type.Name + "." + fieldName, string.Empty);
        }

        private static object[] Unwrap(object[] args)
        {
            if (args == null)
            {
                return new object[] { null };
            }
            object[] javaArgs = new object[args.Length];
            for (int i = 0; i < args.Length; ++i)
            {
                AndroidJavaObject wrapped = args[i] as AndroidJavaObject;
                javaArgs[i] = wrapped != null ? wrapped.mObject : args[i];
            }
            return javaArgs;
        }

        private static bool Matches(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; ++i)
            {
                Type parameterType = parameters[i].ParameterType;
                if (args[i] == null ? parameterType.IsValueType : !parameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                throw new AndroidJavaException(inner.GetType().FullName + ": " + inner.Message, inner.StackTrace);
            }
        }

        internal static T FromJava<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)Wrap(value);
            }
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            // Unity puts the return type into the method signature, so a mismatched ReturnType
            // fails the lookup there; here the value is converted instead.
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>
    /// A Java class by name, for its static members.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// Reads a Java array (a raw object from GetRawObject) into a C# array; object elements come
        /// back as AndroidJavaObject.
        /// </summary>
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            Array source = (Array)GCHandle.FromIntPtr(array).Target;
            Type elementType = typeof(ArrayType).GetElementType();
            Array result = Array.CreateInstance(elementType, source.Length);
            for (int i = 0; i < source.Length; ++i)
            {
                object element = source.GetValue(i);
                result.SetValue(elementType == typeof(AndroidJavaObject) ? AndroidJavaObject.Wrap(element) : element, i);
            }
            return (ArrayType)(object)result;
        }
    }
}
