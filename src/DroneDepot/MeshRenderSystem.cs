/*
 * Turns entity positions into instanced mesh draws. Each registered brush pairs a mesh and
 * material with a renderer pool. PrepareRenderJob schedules one parallel job per brush, chained
 * after the given interpolation handle, which writes a transform matrix per renderer into the
 * brush's native buffer. CompleteRender waits on each job and submits the matrices in groups of up
 * to 1023, so the two must be called in that order every frame.
 */
using System.Collections.Generic;
using DroneDepot.Utility;
using DroneDepot.ECS;
using UnityEngine;
using UnityEngine.Experimental;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace DroneDepot
{
	public class MeshRenderSystem
	{
		/// <summary>
		/// Per-brush state carried from PrepareRenderJob to CompleteRender: the scheduled job and
		/// how many matrices it writes.
		/// </summary>
		private class Brush
		{
			public Mesh mesh;
			public Material mat;
			public ComponentPool<MeshRendererComponent> rendererPool;
			public JobHandle job;
			public int outputLength;
			public NativeArray<Matrix4x4> outputMatrices;
		}

		private ComponentPool<PositionComponent> positions;
		private readonly int batchSize;
		private List<Brush> brushes;

		// preallocated array here since we know how many instances we will draw
		// must be buffered from outputMatrices
		private Matrix4x4[] matricesSlice;

		public MeshRenderSystem(int batchSize, ComponentPool<PositionComponent> positions)
		{
			this.positions = positions;
			this.batchSize = batchSize;
			brushes = new List<Brush>();
			// 1023 is the per-call instance limit of Graphics.DrawMeshInstanced; native results
			// are copied into this managed array chunk by chunk.
			matricesSlice = new Matrix4x4[1023];
		}

		/// <summary>
		/// bufferCapacity must cover the largest renderer count the pool reaches, as the job writes
		/// one matrix per renderer into this persistent buffer; Dispose frees it.
		/// </summary>
		public void RegisterBrush(Mesh mesh, Material material, ComponentPool<MeshRendererComponent> rendererPool, int bufferCapacity)
		{
			var brush = new Brush
			{
				mesh = mesh,
				mat = material,
				rendererPool = rendererPool,
				outputMatrices = new NativeArray<Matrix4x4>(bufferCapacity, Allocator.Persistent),
			};

			brushes.Add(brush);
		}

		public void PrepareRenderJob(float scale, JobHandle interpolateHandle)
		{
			foreach (var brush in brushes)
			{
				// The count is stored so CompleteRender draws exactly the number of matrices this
				// job was scheduled to write.
				brush.outputLength = brush.rendererPool.Length;

				var _render = new Render
				{
					renderers = brush.rendererPool.GetComponents(),
					entities = brush.rendererPool.GetEntities(),
					positions = positions.GetComponents(),
					indices = positions.GetIndices(),
					output = brush.outputMatrices,
					scale = scale,
				};

				brush.job = _render.Schedule(brush.outputLength, batchSize, dependsOn: interpolateHandle);
			}
		}

		public void Dispose()
		{
			foreach (var brush in brushes)
			{
				brush.outputMatrices.Dispose();
			}
		}

		public void CompleteRender()
		{
			foreach (var brush in brushes)
			{
				brush.job.Complete();

				// Example: 2500 matrices give 2 full chunks plus a remainder of 454, so 3 draws of
				// 1023, 1023 and 454.
				int chunks = brush.outputLength / 1023;
				int remainder = brush.outputLength % 1023;

				if (remainder != 0) chunks++;

				// for each group of 1023 matrices, copy them into slice and render them on the renderer's mesh
				for (int i = 0; i < chunks; i++)
				{
					int start = i * 1023;
					int length = (i == chunks - 1 && remainder != 0) ? remainder: 1023;

					NativeArray<Matrix4x4>.Copy(brush.outputMatrices.GetSubArray(start, length), matricesSlice, length);

					Graphics.DrawMeshInstanced(brush.mesh, 0, brush.mat, matricesSlice, length);
				}
			}
		}

		[BurstCompile]
		private struct Render : IJobParallelFor
		{
			[ReadOnly] public ComponentAccessor<MeshRendererComponent> renderers;
			[ReadOnly] public EntityReader<MeshRendererComponent> entities;
			[ReadOnly] public ComponentAccessor<PositionComponent> positions;
			[ReadOnly] public IndexReader<PositionComponent> indices;
			[WriteOnly] public NativeSlice<Matrix4x4> output;
			[ReadOnly] public float scale;

			public void Execute(int i)
			{
				// Maps the renderer's entity to its slot in the position pool; positions are
				// scaled and drawn unrotated at a fixed size of 5.
				var entity = entities.ReadByInt(i);
				var pindex = indices.Read(entity);

				var position = (Vector3)(positions.Read(pindex).position * scale);
				var rotation = Quaternion.identity;

				output[i] = Matrix4x4.TRS(position, rotation, new Vector3(5, 5, 5));
			}
		}
	}
}
