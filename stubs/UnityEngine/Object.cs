// Stand-in for Unity's UnityEngine.Object: identity, Unity's null for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int s_nextId;
        internal int m_id = Interlocked.Increment(ref s_nextId);
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal string m_name = "";

        public string name
        {
            get => this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
            set
            {
                if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value;
                else m_name = value;
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_id;
        // Dictionaries and sets of engine objects, and test asserts, use these.
        public override int GetHashCode() => m_id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        private static bool IsNull(Object o) => o is null || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        /// <summary>There is only one scene, which is never unloaded: nothing to do.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Clones a GameObject (or a component's GameObject) under parent, keeping its local placement.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (var o in EngineLoop.EnumerateObjects(typeof(T), includeInactive)) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineLoop.EnumerateObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public enum HideFlags { HideAndDontSave = 61 }

    /// <summary>
    /// Instantiate: clones a GameObject hierarchy as Unity does. Each component is a new instance
    /// (field initialisers run) into which the serialized fields are copied (public or
    /// [SerializeField], not [NonSerialized]; for the engine stand-ins' own types every field).
    /// References to objects inside the cloned hierarchy are remapped to their clones; lists,
    /// arrays, [Serializable] classes and the stand-ins' own plain classes are copied; delegates
    /// are not.
    /// </summary>
    internal static class Cloner
    {
        private static readonly string[] s_engineNamespaces = { "UnityEngine", "TMPro", "DG.Tweening", "LeTai" };

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null || original.m_destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CloneStructure(srcGo, map, pairs);
            root.m_name = srcGo.m_name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            root.m_transform.SetParentInternal(parent);
            EngineLoop.Register(root, true);
            EngineLoop.RefreshActive(root);
            return map[original];
        }

        private static GameObject CloneStructure(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(true);
            go.m_name = src.m_name;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed) continue;
                Component nc;
                if (c is Transform t)
                {
                    nc = go.m_transform;
                    ((Transform)nc).CopyLocalFrom(t);
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.m_gameObject = go;
                    go.m_components.Add(nc);
                    if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                }
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.m_transform.m_children)
            {
                if (child.m_gameObject.m_destroyed) continue;
                var cgo = CloneStructure(child.m_gameObject, map, pairs);
                cgo.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cgo.m_transform);
            }
            return go;
        }

        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            foreach (var p in s_engineNamespaces)
                if (ns.StartsWith(p, StringComparison.Ordinal)) return true;
            return false;
        }

        private static bool EngineBookkeeping(Type declaring)
            => declaring == typeof(Object) || declaring == typeof(Component) || declaring == typeof(Behaviour)
               || declaring == typeof(MonoBehaviour) || declaring == typeof(Transform);

        /// <summary>Copies the fields of src into dst (same type) by Unity's rules.</summary>
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (EngineBookkeeping(t)) continue;
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (TryCopy(f.GetValue(src), map, depth, engine, out object v)) f.SetValue(dst, v);
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, bool engine, out object result)
        {
            result = value;
            switch (value)
            {
                case null: return true;
                case Delegate: result = null; return false;
                case Object o: result = map.TryGetValue(o, out var m) ? m : o; return true;
                case string: return true;
                case Array arr:
                {
                    var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                    for (int i = 0; i < arr.Length; i++)
                        if (TryCopy(arr.GetValue(i), map, depth + 1, engine, out var e)) copy.SetValue(e, i);
                    result = copy;
                    return true;
                }
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return true;
            if (depth > 10) return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    if (TryCopy(item, map, depth + 1, engine, out var e)) list.Add(e);
                result = list;
                return true;
            }
            if (type.IsValueType)
            {
                if (IsEngineType(type)) return true;
                object boxed = Activator.CreateInstance(type);
                CopyFields(value, boxed, map, depth + 1);
                result = boxed;
                return true;
            }
            // [Serializable] classes are copied as Unity does; so is the plain state of the stand-ins.
            if ((type.IsDefined(typeof(SerializableAttribute), false) || (engine && IsEngineType(type)))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return engine; // other stand-in state is shared; other game state is not serialized by Unity
        }
    }
}
