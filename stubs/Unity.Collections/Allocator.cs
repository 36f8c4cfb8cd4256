// Stand-in for Unity.Collections' Allocator, NativeArrayOptions and job-safety field attributes
// (Unity Collections package). Every allocator takes memory from System.Runtime.InteropServices.NativeMemory;
// the attributes are markers for the job safety system and change nothing here.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 0,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class WriteOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute
    {
    }

    internal static unsafe class NativeAlloc
    {
        public static void* Alloc(long bytes, NativeArrayOptions options)
        {
            return options == NativeArrayOptions.ClearMemory
                ? System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)bytes)
                : System.Runtime.InteropServices.NativeMemory.Alloc((nuint)bytes);
        }

        public static void Free(void* ptr)
        {
            System.Runtime.InteropServices.NativeMemory.Free(ptr);
        }
    }
}
