// Stand-in for Unity.Jobs (Unity engine job system): IJobParallelFor, JobHandle and Schedule. Jobs run
// synchronously on the calling thread when scheduled, so every handle is already complete.
namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        /// <summary>Waits for the job; the job ran when it was scheduled, so there is nothing to wait for.</summary>
        public void Complete()
        {
        }
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>Runs Execute for every index 0..arrayLength-1, after dependsOn.</summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            dependsOn.Complete();
            for (int i = 0; i < arrayLength; i++)
                jobData.Execute(i);
            return default;
        }
    }
}
