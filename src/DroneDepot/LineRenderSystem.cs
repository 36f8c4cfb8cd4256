/*
 * Turns line-renderer components into instanced draws of billboard line segments. Each registered
 * brush pairs a material with a component pool and its own persistent start and end buffers.
 * PrepareRenderJob schedules a Burst parallel job that copies each component's two endpoints into
 * those buffers. CompleteRender then waits for the job and draws the segments in chunks of up to
 * 1023 instances, passing the endpoints through a MaterialPropertyBlock. Each frame
 * PrepareRenderJob must run before CompleteRender, and Dispose frees the buffers. A static brush
 * is filled only once, but it is still drawn every frame from the buffers it keeps.
 */
using Unity.Mathematics;
using UnityEngine;
using Shapes;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using System.Collections.Generic;
using System;
using DroneDepot.ECS;

namespace DroneDepot {

    public class LineRenderSystem
    {
        // IJobParallelFor bursted for line renderer start and end points (short, fat line segments)
        [BurstCompile]
        private struct Render : IJobParallelFor
        {
            [ReadOnly] public ComponentAccessor<LineRendererComponent> renderers;
            [WriteOnly] public NativeSlice<float4> outputStarts;
            [WriteOnly] public NativeSlice<float4> outputEnds;
            /// <summary>
            /// Writes the i-th component's endpoints to slot i, with w set to 0, so the buffers
            /// follow the pool's own order.
            /// </summary>
            public void Execute(int i)
            {
                LineRendererComponent renderer = renderers.ReadByInt(i);
                outputStarts[i] = new float4(renderer.positionA, 0);
                outputEnds[i] = new float4(renderer.positionB, 0);
            }
        }

        private class Brush
        {
            public Mesh mesh;
            public Material mat;
            public ComponentPool<LineRendererComponent> rendererPool; // ref
            public JobHandle job;
            public int outputLength;
            public NativeArray<float4> outputStarts;
            public NativeArray<float4> outputEnds;
            public NativeArray<Matrix4x4> outputMatrices;
            public MaterialPropertyBlock properties;
            public byte is_static; // if this is nonzero renderer should index this brush only once then set to 2
        }

        private readonly int batchSize;
        private List<Brush> brushes;

        readonly Matrix4x4[] matricesSlice;
        readonly Vector4[] startsSlice;
        readonly Vector4[] endsSlice;

        public LineRenderSystem(int batchSize)
        {
            this.batchSize = batchSize;
            brushes = new List<Brush>();

            // 1023 is the most instances one DrawMeshInstanced call accepts. These arrays are
            // reused for every chunk, and every instance gets an identity transform.
            matricesSlice = new Matrix4x4[1023];
            startsSlice = new Vector4[1023];
            endsSlice = new Vector4[1023];
            for (int i = 0; i < matricesSlice.Length; ++i)
            {
                matricesSlice[i] = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
            }
        }

        public void RegisterBrush(Material material, ComponentPool<LineRendererComponent> rendererPool, bool is_static, int bufferCapacity)
        {
            Brush brush = new Brush();

            brush.mesh = ShapesMeshUtils.GetLineMesh(LineGeometry.Billboard, LineEndCap.Square);
            brush.mat = material;
            brush.rendererPool = rendererPool;
            brush.outputMatrices = new NativeArray<Matrix4x4>(bufferCapacity, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            brush.outputStarts = new NativeArray<float4>(bufferCapacity, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            brush.outputEnds = new NativeArray<float4>(bufferCapacity, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            brush.properties = new MaterialPropertyBlock();
            // false becomes 0, which means dynamic; true becomes 1, which means static and not yet
            // filled.
            brush.is_static = Convert.ToByte(is_static);

            brushes.Add(brush);
        }

        public void PrepareRenderJob()
        {
            foreach(Brush brush in brushes)
            {
                // Dynamic brushes (0) are rebuilt every frame. A static brush (1) is rebuilt only
                // on its first call. After that, brush.job and outputLength keep their values from
                // that pass.
                if(brush.is_static < 2)
                {
                    brush.outputLength = brush.rendererPool.GetComponents().Length;
                    // The buffers are fixed at bufferCapacity, for example 65535 for routes, so a
                    // pool that grows past them is rejected here.
                    if(brush.outputLength > brush.outputStarts.Length)
                    {
                        throw new ArgumentException("Too many renderer components for the brush buffer capacity");
                    }

                    Render job = new Render
                    {
                        renderers = brush.rendererPool.GetComponents(),
                        outputStarts = brush.outputStarts,
                        outputEnds = brush.outputEnds
                    };
                    // there are enough renderers to prepare a job for
                    brush.job = job.Schedule(brush.rendererPool.Length, batchSize);
                }
                if(brush.is_static == 1)
                {
                    brush.is_static = 2;
                }
            }
        }

        public void Dispose()
        {
            foreach(Brush brush in brushes)
            {
                brush.outputStarts.Dispose();
                brush.outputEnds.Dispose();
                brush.outputMatrices.Dispose();
            }
        }
        public void CompleteRender()
        {
            foreach (Brush brush in brushes)
            {
                // The job must finish before its output is read. For a static brush the handle was
                // already completed on an earlier frame.
                brush.job.Complete();
                if (brush.outputLength > 0)
                {
                    // Worked example: outputLength 2500 gives 2 full chunks and a remainder of
                    // 454, so 3 chunks of 1023, 1023 and 454 instances.
                    int chunks = brush.outputLength / 1023;
                    int remainder = brush.outputLength % 1023;
                    if (remainder != 0)
                    {
                        chunks++;
                    }

                    for (int chunk = 0; chunk < chunks; chunk++)
                    {
                        int start = chunk * 1023;
                        int length = (chunk == chunks - 1 && remainder != 0) ? remainder : 1023;

                        // The float4 data is reinterpreted as Vector4, which has the same layout,
                        // and copied into the managed slices that SetVectorArray needs. Entries
                        // past length are left from earlier chunks, but they are not drawn.
                        NativeArray<Vector4>.Copy(brush.outputStarts.GetSubArray(start, length).Reinterpret<Vector4>(), startsSlice, length);
                        NativeArray<Vector4>.Copy(brush.outputEnds.GetSubArray(start, length).Reinterpret<Vector4>(), endsSlice, length);
                        brush.properties.SetVectorArray(ShapesMaterialUtils.propPointStart, startsSlice);
                        brush.properties.SetVectorArray(ShapesMaterialUtils.propPointEnd, endsSlice);

                        // Each submesh of the line mesh needs its own instanced call.
                        for (int subMeshNo=0;subMeshNo<brush.mesh.subMeshCount;subMeshNo++)
                        {
                            Graphics.DrawMeshInstanced(brush.mesh, subMeshNo, brush.mat, matricesSlice, length, brush.properties, UnityEngine.Rendering.ShadowCastingMode.Off, false);
                        }
                    }
                }
            }
        }
    }

}
