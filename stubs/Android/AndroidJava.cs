// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy, AndroidJavaException; called members only). A Java class name resolves to a
// stand-in "Java" class: a plain C# class registered below whose public members are the Java
// methods and fields, found by name and argument count. Java exceptions are AndroidJavaExceptions.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>A Java exception seen from C#.</summary>
    public sealed class AndroidJavaException : Exception
    {
        internal AndroidJavaException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>A reference to a Java object (or, for <see cref="AndroidJavaClass"/>, a Java class).</summary>
    public class AndroidJavaObject
    {
        /// <summary>The Java classes this device knows, by Java name.</summary>
        private static readonly Dictionary<string, Type> classes = new()
        {
            ["com.unity3d.player.UnityPlayer"] = typeof(com.unity3d.player.UnityPlayer),
            ["com.m3839.sdk.unity.UnityMiddleware"] = typeof(com.m3839.sdk.unity.UnityMiddleware),
        };

        private readonly Type javaClass;
        private readonly object javaObject;

        private protected AndroidJavaObject(Type javaClass, object javaObject)
        {
            this.javaClass = javaClass;
            this.javaObject = javaObject;
        }

        /// <summary>Wraps a stand-in Java object handed to C#.</summary>
        internal static AndroidJavaObject Wrap(object javaObject)
        {
            return javaObject == null ? null : new AndroidJavaObject(javaObject.GetType(), javaObject);
        }

        private protected static Type FindClass(string className)
        {
            if (classes.TryGetValue(className, out var type)) return type;
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args, false);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return FromJava<T>(Invoke(methodName, args, false));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return FromJava<T>(Invoke(methodName, args, true));
        }

        public T GetStatic<T>(string fieldName)
        {
            var field = javaClass.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)
                ?? throw new AndroidJavaException($"java.lang.NoSuchFieldError: {javaClass.Name}.{fieldName}");
            return FromJava<T>(field.GetValue(null));
        }

        private object Invoke(string name, object[] args, bool isStatic)
        {
            if (!isStatic && javaObject == null) throw new AndroidJavaException("java.lang.NullPointerException: instance call on a class");
            // A wrapped object is handed to Java as the object itself.
            args = Array.ConvertAll(args, a => a is AndroidJavaObject o ? o.javaObject : a);
            foreach (var method in javaClass.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance)))
            {
                if (method.Name != name || !Binds(method, args)) continue;
                try
                {
                    return method.Invoke(javaObject, args);
                }
                catch (TargetInvocationException e)
                {
                    throw FromJava(e.InnerException);
                }
            }

            throw new AndroidJavaException($"java.lang.NoSuchMethodError: {javaClass.Name}.{name} for {args.Length} arguments");
        }

        /// <summary>Whether the arguments fit the method's parameters (same count, assignable types).</summary>
        internal static bool Binds(MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return false;
            }

            return true;
        }

        private static T FromJava<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)Wrap(value);
            return value == null ? default : (T)value;
        }

        private static Exception FromJava(Exception e)
        {
            if (e is AndroidJavaException) ExceptionDispatchInfo.Capture(e).Throw();
            return new AndroidJavaException("java.lang.RuntimeException: " + e.Message, e);
        }
    }

    /// <summary>A reference to a Java class, for its static methods and fields.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }
    }

    /// <summary>
    /// A C# object implementing a Java interface: the Java side calls <see cref="Invoke"/> with the
    /// Java method's name, and the C# method of that name (and argument count) answers.
    /// </summary>
    public class AndroidJavaProxy
    {
        private readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            // Java objects reach C# wrapped; strings and numbers as they are.
            var fromJava = Array.ConvertAll(args, a => a == null || a is string || a.GetType().IsPrimitive ? a : AndroidJavaObject.Wrap(a));
            foreach (var method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != methodName || !AndroidJavaObject.Binds(method, fromJava)) continue;
                try
                {
                    return AndroidJavaObject.Wrap(method.Invoke(this, fromJava));
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }

            throw new Exception($"No such proxy method: {javaInterface}.{methodName} for {args.Length} arguments");
        }
    }
}
