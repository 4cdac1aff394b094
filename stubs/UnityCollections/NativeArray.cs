// Stand-in for Unity's Unity.Collections and Unity.Collections.LowLevel.Unsafe (called members only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public enum Allocator { None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    /// <summary>New native arrays are always cleared.</summary>
    public enum NativeArrayOptions { ClearMemory = 1 }

    public sealed class ReadOnlyAttribute : Attribute { }

    public sealed class WriteOnlyAttribute : Attribute { }

    /// <summary>
    /// A fixed-length array of unmanaged elements in native memory. Copies share the memory; Dispose frees it.
    /// </summary>
    public unsafe struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal void* m_Buffer;
        internal int m_Length;
        internal Allocator m_AllocatorLabel;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            if (RuntimeHelpers.IsReferenceOrContainsReferences<T>()) throw new ArgumentException($"{typeof(T)} is not unmanaged");
            nuint bytes = (nuint)((long)length * Unsafe.SizeOf<T>());
            // Memory is always zeroed here, whatever the options say; Unity leaves it unzeroed for
            // NativeArrayOptions.UninitializedMemory, which this stub does not define.
            m_Buffer = NativeMemory.AllocZeroed(bytes);
            m_Length = length;
            m_AllocatorLabel = allocator;
            NativeAllocations.Add(m_Buffer);
        }

        public bool IsCreated => m_Buffer != null;
        public int Length => m_Length;

        public T this[int index]
        {
            get { CheckIndex(index); return Unsafe.Read<T>((byte*)m_Buffer + (long)index * Unsafe.SizeOf<T>()); }
            set { CheckIndex(index); Unsafe.Write((byte*)m_Buffer + (long)index * Unsafe.SizeOf<T>(), value); }
        }

        private void CheckIndex(int index)
        {
            // Both checks run on every access here; Unity runs them only when collection safety
            // checks are on, as in the editor and in development builds.
            if (!NativeAllocations.IsLive(m_Buffer)) throw new ObjectDisposedException("NativeArray", "The NativeArray has been deallocated");
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        public void Dispose()
        {
            // A copy whose memory another copy freed throws, as Unity's safety checks do, instead of freeing twice.
            if (!NativeAllocations.IsLive(m_Buffer)) throw new ObjectDisposedException("NativeArray", "The NativeArray is already disposed");
            // A reinterpreted view (allocator None) does not own its memory.
            if (m_AllocatorLabel != Allocator.None)
            {
                NativeAllocations.Remove(m_Buffer);
                NativeMemory.Free(m_Buffer);
            }
            m_Buffer = null;
            m_Length = 0;
        }

        /// <summary>The same bytes seen as elements of <typeparamref name="U"/>, which must have the same size.</summary>
        public NativeArray<U> Reinterpret<U>() where U : struct
        {
            if (Unsafe.SizeOf<U>() != Unsafe.SizeOf<T>())
                throw new InvalidOperationException($"Types {typeof(T)} ({Unsafe.SizeOf<T>()} bytes) and {typeof(U)} ({Unsafe.SizeOf<U>()} bytes) differ in size");
            if (RuntimeHelpers.IsReferenceOrContainsReferences<U>()) throw new ArgumentException($"{typeof(U)} is not unmanaged");
            return new NativeArray<U> { m_Buffer = m_Buffer, m_Length = m_Length, m_AllocatorLabel = Allocator.None };
        }

        public NativeSlice<T> Slice(int start, int length)
        {
            if (start < 0 || length < 0 || start > m_Length - length) throw new ArgumentOutOfRangeException(nameof(length));
            return new NativeSlice<T>((byte*)m_Buffer + (long)start * Unsafe.SizeOf<T>(), length);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The blocks allocated and not yet freed, so a stale copy is caught instead of freeing twice.</summary>
    internal static unsafe class NativeAllocations
    {
        private static readonly HashSet<IntPtr> live = new HashSet<IntPtr>();

        public static void Add(void* p) { lock (live) live.Add((IntPtr)p); }
        public static void Remove(void* p) { lock (live) live.Remove((IntPtr)p); }
        public static bool IsLive(void* p) { if (p == null) return false; lock (live) return live.Contains((IntPtr)p); }
    }

    /// <summary>A view of consecutive elements of a native array.</summary>
    public unsafe struct NativeSlice<T> where T : struct
    {
        internal readonly byte* m_Buffer;
        internal readonly int m_Length;

        internal NativeSlice(void* buffer, int length)
        {
            m_Buffer = (byte*)buffer;
            m_Length = length;
        }

        public int Length => m_Length;

        public T this[int index]
        {
            get { CheckIndex(index); return Unsafe.Read<T>(m_Buffer + (long)index * Unsafe.SizeOf<T>()); }
            set { CheckIndex(index); Unsafe.Write(m_Buffer + (long)index * Unsafe.SizeOf<T>(), value); }
        }

        /// <summary>
        /// A slice checks only the index here. It keeps no tie to its array, so reading or writing
        /// after the array is disposed is not caught, unlike Unity's safety-checked NativeSlice.
        /// </summary>
        private void CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }
    }

    public static class ListExtensions
    {
        public static NativeArray<T> ToNativeArray<T>(this List<T> list, Allocator allocator) where T : struct
        {
            var array = new NativeArray<T>(list.Count, allocator);
            for (int i = 0; i < list.Count; i++) array[i] = list[i];
            return array;
        }

        /// <summary>Removes the element at <paramref name="index"/> by moving the last element into its place.</summary>
        public static void RemoveAtSwapBack<T>(this List<T> list, int index)
        {
            int last = list.Count - 1;
            list[index] = list[last];
            list.RemoveAt(last);
        }
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        /// <summary>The size in bytes of one <typeparamref name="T"/> as laid out in memory.</summary>
        public static int SizeOf<T>() where T : struct => System.Runtime.CompilerServices.Unsafe.SizeOf<T>();

        public static void MemCpy(void* destination, void* source, long size) =>
            Buffer.MemoryCopy(source, destination, size, size);
    }

    public static unsafe class NativeArrayUnsafeUtility
    {
        public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct
        {
            if (!NativeAllocations.IsLive(nativeArray.m_Buffer)) throw new ObjectDisposedException("NativeArray", "The NativeArray has been deallocated");
            return nativeArray.m_Buffer;
        }
    }
}
