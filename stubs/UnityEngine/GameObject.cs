// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (the component model).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene object: a name, an active flag, a transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_activeInHierarchy;
        internal bool m_destroying;

        /// <summary>
        /// Any string is kept as the tag here, while Unity throws when the tag being set is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject(string name)
        {
            m_name = name ?? "";
            // Every object gets a RectTransform in this stub, while Unity's new GameObject gets a
            // plain Transform, so a check for RectTransform succeeds on any object here.
            m_transform = new RectTransform { m_gameObject = this };
            m_components.Add(m_transform);
            EngineLoop.Register(this, false);
            EngineLoop.RefreshActive(this);
        }

        /// <summary>Bare object for Instantiate: not registered, not active yet.</summary>
        internal GameObject(bool forClone)
        {
            m_transform = new RectTransform { m_gameObject = this };
            m_components.Add(m_transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            EngineLoop.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (m_destroyed) throw new InvalidOperationException("The GameObject has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: {type.Name} is not a component that can be added.");
                return null;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {name} because such a component is already added.");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            EngineLoop.RegisterComponent(c);
            EngineLoop.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            Collect(this, false, results, false);
        }

        /// <summary>Depth first, the object itself first; inactive objects only when asked.</summary>
        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (go.m_destroyed || (!includeInactive && !go.m_activeInHierarchy)) return false;
            foreach (var c in go.m_components)
            {
                if (!c.m_destroyed && c is T t)
                {
                    results.Add(t);
                    if (firstOnly) return true;
                }
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (Collect(child.m_gameObject, includeInactive, results, firstOnly) && firstOnly) return true;
            return false;
        }
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        [NonSerialized] internal bool m_awoken, m_on, m_started;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_gameObject.GetComponentsInChildren(results);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null && !m_destroyed) EngineLoop.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.m_activeInHierarchy && !m_destroyed;
    }

    /// <summary>Base of scripts: receives Unity's messages and runs coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts the routine: it runs at once up to its first yield. As in Unity it refuses (and
        /// logs an error) when the GameObject is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || m_gameObject == null || !m_gameObject.m_activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    }
}
