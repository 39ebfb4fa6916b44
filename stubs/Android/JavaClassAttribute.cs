// Stands in for the Java class path of the Android host: names the Java class a C# class of the
// host stand-in answers for, so that AndroidJavaClass / AndroidJavaObject find it by that name.
using System;

namespace AndroidHost
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The Java class name, e.g. "com.unity3d.player.UnityPlayer" (nested classes with '$').
        /// </summary>
        public string name { get; private set; }
    }
}
