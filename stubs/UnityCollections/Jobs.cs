// Stand-in for Unity's Unity.Jobs and Unity.Burst (called members only): jobs run in place, Burst marks nothing.
using System;

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    /// <summary>The handle of a job that has already run (jobs run when scheduled).</summary>
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>Runs <c>Execute(i)</c> for every index from 0 to <paramref name="arrayLength"/> - 1, in place.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            if (arrayLength < 0) throw new ArgumentOutOfRangeException(nameof(arrayLength));
            if (innerloopBatchCount <= 0) throw new ArgumentOutOfRangeException(nameof(innerloopBatchCount));
            dependsOn.Complete();
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
            return default;
        }

        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Struct)]
    public sealed class NoAliasAttribute : Attribute { }
}
