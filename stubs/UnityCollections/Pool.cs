// Stand-in for Unity's UnityEngine.Pool (IObjectPool, PooledObject, CollectionPool) and the render pipeline
// core's UnityEngine.Rendering.DictionaryPool (called members only).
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

        internal PooledObject(T value, IObjectPool<T> pool)
        {
            m_ToReturn = value;
            m_Pool = pool;
        }

        void IDisposable.Dispose() => m_Pool.Release(m_ToReturn);
    }

    /// <summary>A shared pool of collections, cleared when released.</summary>
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly Pool s_Pool = new Pool();

        public static TCollection Get() => s_Pool.Get();

        public static PooledObject<TCollection> Get(out TCollection value) => s_Pool.Get(out value);

        public static void Release(TCollection toRelease) => s_Pool.Release(toRelease);

        /// <summary>A stack of released collections handed out again before new ones are made.</summary>
        private sealed class Pool : IObjectPool<TCollection>
        {
            private readonly Stack<TCollection> m_Stack = new Stack<TCollection>();

            public int CountInactive { get { lock (m_Stack) return m_Stack.Count; } }

            public TCollection Get()
            {
                lock (m_Stack) return m_Stack.Count > 0 ? m_Stack.Pop() : new TCollection();
            }

            public PooledObject<TCollection> Get(out TCollection v) => new PooledObject<TCollection>(v = Get(), this);

            public void Release(TCollection element)
            {
                lock (m_Stack)
                {
                    if (m_Stack.Contains(element))
                        throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
                    element.Clear();
                    m_Stack.Push(element);
                }
            }

            public void Clear()
            {
                lock (m_Stack) m_Stack.Clear();
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>The render pipeline core's dictionary pool.</summary>
    public class DictionaryPool<TKey, TValue> : UnityEngine.Pool.CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>> { }
}
