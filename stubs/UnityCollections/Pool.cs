// Stand-in for Unity's UnityEngine.Pool (ObjectPool, CollectionPool, ListPool, DictionaryPool) and the render
// pipeline core's UnityEngine.Rendering.DictionaryPool (called members only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        PooledObject<T> Get(out T v);
        void Release(T element);
        void Clear();
    }

    /// <summary>Gives the object back to its pool when disposed (for <c>using</c> blocks).</summary>
    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T m_ToReturn;
        private readonly IObjectPool<T> m_Pool;

        public PooledObject(T value, IObjectPool<T> pool)
        {
            m_ToReturn = value;
            m_Pool = pool;
        }

        void IDisposable.Dispose() => m_Pool.Release(m_ToReturn);
    }

    /// <summary>A stack of released objects handed out again before new ones are created.</summary>
    public class ObjectPool<T> : IObjectPool<T>, IDisposable where T : class
    {
        private readonly Stack<T> m_Stack;
        private readonly Func<T> m_CreateFunc;
        private readonly Action<T> m_ActionOnGet, m_ActionOnRelease, m_ActionOnDestroy;
        private readonly bool m_CollectionCheck;
        private readonly int m_MaxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            m_Stack = new Stack<T>(defaultCapacity);
            m_CreateFunc = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
            m_ActionOnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck;
            m_MaxSize = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountActive => CountAll - CountInactive;
        public int CountInactive { get { lock (m_Stack) return m_Stack.Count; } }

        public T Get()
        {
            T element;
            lock (m_Stack)
            {
                if (m_Stack.Count == 0)
                {
                    element = m_CreateFunc();
                    CountAll++;
                }
                else
                {
                    element = m_Stack.Pop();
                }
            }
            m_ActionOnGet?.Invoke(element);
            return element;
        }

        public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);

        public void Release(T element)
        {
            lock (m_Stack)
            {
                if (m_CollectionCheck && m_Stack.Contains(element))
                    throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            m_ActionOnRelease?.Invoke(element);
            lock (m_Stack)
            {
                if (m_Stack.Count < m_MaxSize)
                {
                    m_Stack.Push(element);
                    return;
                }
                CountAll--;
            }
            m_ActionOnDestroy?.Invoke(element);
        }

        public void Clear()
        {
            T[] dropped;
            lock (m_Stack)
            {
                dropped = m_Stack.ToArray();
                m_Stack.Clear();
                CountAll -= dropped.Length;
            }
            if (m_ActionOnDestroy != null)
                foreach (T item in dropped) m_ActionOnDestroy(item);
        }

        public void Dispose() => Clear();
    }

    /// <summary>A shared pool of collections, cleared when released.</summary>
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        internal static readonly ObjectPool<TCollection> s_Pool =
            new ObjectPool<TCollection>(() => new TCollection(), null, l => l.Clear());

        public static TCollection Get() => s_Pool.Get();

        public static PooledObject<TCollection> Get(out TCollection value) => s_Pool.Get(out value);

        public static void Release(TCollection toRelease) => s_Pool.Release(toRelease);
    }

    public class ListPool<T> : CollectionPool<List<T>, T> { }

    public class HashSetPool<T> : CollectionPool<HashSet<T>, T> { }

    public class DictionaryPool<TKey, TValue> : CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>> { }
}

namespace UnityEngine.Rendering
{
    /// <summary>The render pipeline core's dictionary pool; it shares the pool of UnityEngine.Pool's.</summary>
    public class DictionaryPool<TKey, TValue> : UnityEngine.Pool.CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>> { }
}
