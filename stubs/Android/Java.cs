// Stand-in for the Java bridge (Java.Lang) that TelviVex.Droid calls.
using System;
using System.Linq;

namespace Java.Lang
{
    public class Object
    {
        public Class Class => new Class(GetType());
    }

    public class Class : Object
    {
        public Class(Type type) => Type = type;

        internal Type Type { get; }

        public static Class FromType(Type type) => new Class(type);

        /// <summary>A Java method name (getToken) finds the .NET method of that name (GetToken).</summary>
        public Reflect.Method GetMethod(string name) =>
            new Reflect.Method(Type.GetMethods().First(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 0));
    }
}

namespace Java.Lang.Reflect
{
    public class Method : Java.Lang.Object
    {
        readonly System.Reflection.MethodInfo method;

        public Method(System.Reflection.MethodInfo method) => this.method = method;

        public object Invoke(Java.Lang.Object target) => method.Invoke(target, null);
    }
}
