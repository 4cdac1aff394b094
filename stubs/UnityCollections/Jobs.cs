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
        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>Runs <c>Execute(i)</c> for every index from 0 to <paramref name="arrayLength"/> - 1, in place.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
            return default;
        }
    }
}

namespace Unity.Burst
{
    public sealed class BurstCompileAttribute : Attribute { }

    public sealed class NoAliasAttribute : Attribute { }
}
