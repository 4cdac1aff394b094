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
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The Java classes this device knows, by Java name.</summary>
        private static readonly Dictionary<string, Type> classes = new()
        {
            ["com.unity3d.player.UnityPlayer"] = typeof(com.unity3d.player.UnityPlayer),
            ["com.m3839.sdk.unity.UnityMiddleware"] = typeof(com.m3839.sdk.unity.UnityMiddleware),
        };

        private readonly Type javaClass;
        private object javaObject;
        private bool disposed;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaClass = FindClass(className);
            args = ToJava(args ?? Array.Empty<object>());
            try
            {
                javaObject = Activator.CreateInstance(javaClass, args);
            }
            catch (MissingMethodException)
            {
                throw new AndroidJavaException($"java.lang.NoSuchMethodError: no constructor of {className} for {args.Length} arguments");
            }
            catch (TargetInvocationException e)
            {
                throw FromJava(e.InnerException);
            }
        }

        private protected AndroidJavaObject(Type javaClass, object javaObject)
        {
            this.javaClass = javaClass;
            this.javaObject = javaObject;
        }

        /// <summary>Wraps a stand-in Java object handed to C#.</summary>
        internal static AndroidJavaObject Wrap(object javaObject)
        {
            return javaObject == null ? null : javaObject as AndroidJavaObject ?? new AndroidJavaObject(javaObject.GetType(), javaObject);
        }

        private protected static Type FindClass(string className)
        {
            if (className != null && classes.TryGetValue(className, out var type)) return type;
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

        public T Get<T>(string fieldName)
        {
            return FromJava<T>(GetField(fieldName, false));
        }

        public T GetStatic<T>(string fieldName)
        {
            return FromJava<T>(GetField(fieldName, true));
        }

        public void Dispose()
        {
            disposed = true;
            javaObject = null;
        }

        private object Target(bool isStatic)
        {
            if (disposed) throw new ObjectDisposedException(nameof(AndroidJavaObject));
            if (!isStatic && javaObject == null) throw new AndroidJavaException("java.lang.NullPointerException: instance call on a class");
            return isStatic ? null : javaObject;
        }

        private object GetField(string name, bool isStatic)
        {
            object target = Target(isStatic);
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var field = javaClass.GetField(name, flags);
            if (field != null) return field.GetValue(target);
            var property = javaClass.GetProperty(name, flags);
            if (property != null) return property.GetValue(target);
            throw new AndroidJavaException($"java.lang.NoSuchFieldError: {javaClass.Name}.{name}");
        }

        private object Invoke(string name, object[] args, bool isStatic)
        {
            object target = Target(isStatic);
            args = ToJava(args ?? Array.Empty<object>());
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            foreach (var method in javaClass.GetMethods(flags))
            {
                if (method.Name != name || !TryBind(method.GetParameters(), args, out var bound)) continue;
                try
                {
                    return method.Invoke(target, bound);
                }
                catch (TargetInvocationException e)
                {
                    throw FromJava(e.InnerException);
                }
            }

            throw new AndroidJavaException($"java.lang.NoSuchMethodError: {javaClass.Name}.{name} for {args.Length} arguments");
        }

        /// <summary>Matches arguments to parameters, converting numbers as JNI would.</summary>
        internal static bool TryBind(ParameterInfo[] parameters, object[] args, out object[] bound)
        {
            bound = null;
            if (parameters.Length != args.Length) return false;
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                object arg = args[i];
                if (arg == null ? type.IsValueType : !type.IsInstanceOfType(arg))
                {
                    if (arg == null || !type.IsPrimitive || !arg.GetType().IsPrimitive) return false;
                    arg = Convert.ChangeType(arg, type);
                }

                values[i] = arg;
            }

            bound = values;
            return true;
        }

        /// <summary>Arguments as the Java side sees them: a wrapped object becomes the object itself.</summary>
        private static object[] ToJava(object[] args)
        {
            var result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                result[i] = args[i] is AndroidJavaObject o ? o.Target(false) : args[i];
            }

            return result;
        }

        private static T FromJava<T>(object value)
        {
            if (value == null) return default;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)Wrap(value);
            if (value is T t) return t;
            return (T)Convert.ChangeType(value, typeof(T));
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
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args ??= Array.Empty<object>();
            var fromJava = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object arg = args[i];
                fromJava[i] = arg == null || arg is string || arg.GetType().IsPrimitive ? arg : AndroidJavaObject.Wrap(arg);
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !AndroidJavaObject.TryBind(method.GetParameters(), fromJava, out var bound)) continue;
                    try
                    {
                        object result = method.Invoke(this, bound);
                        return result is string || result?.GetType().IsPrimitive == true ? null : AndroidJavaObject.Wrap(result);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }

            throw new Exception($"No such proxy method: {javaInterfaceName}.{methodName} for {args.Length} arguments");
        }
    }
}
