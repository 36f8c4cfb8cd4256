/*
 * Moves entities along straight-line trajectories. DoInterpolation schedules a parallel job over
 * the trajectory pool. For each trajectory it looks up the owning entity's position component and
 * overwrites it with a point interpolated between start and end for the given time. The returned
 * handle can be passed to MeshRenderSystem.PrepareRenderJob so rendering waits for the new
 * positions.
 */
using DroneDepot.ECS;
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;
using Unity.Mathematics;

namespace DroneDepot
{
	public class TrajectorySystem
	{
		private readonly int batchsize;
		private readonly ComponentPool<TrajectoryComponent> trajectoryPool;
		private readonly ComponentPool<PositionComponent> positionPool;

		public TrajectorySystem(ComponentPool<TrajectoryComponent> trajectoryPool, ComponentPool<PositionComponent> positionPool, int batchsize)
		{
			this.batchsize = batchsize;
			this.trajectoryPool = trajectoryPool;
			this.positionPool = positionPool;
		}

		public JobHandle DoInterpolation(float time)
		{
			var _interpolate = new InterpolatePositions()
			{
				currentTime = time,
				trajectories = trajectoryPool.GetComponents(),
				entities = trajectoryPool.GetEntities(),
				positionIndices = positionPool.GetIndices(),
				positionComponents = positionPool.GetComponents(),
			};

			return _interpolate.Schedule(_interpolate.trajectories.Length, batchsize);
		}

		[BurstCompile]
		private struct InterpolatePositions : IJobParallelFor
		{
			[ReadOnly] public float currentTime;
			[ReadOnly] public ComponentAccessor<TrajectoryComponent> trajectories;
			[ReadOnly] public EntityReader<TrajectoryComponent> entities;
			[ReadOnly] public IndexReader<PositionComponent> positionIndices;
			/// <summary>
			/// Writes go to the index looked up for each entity rather than to i, which needs the
			/// parallel-for restriction lifted.
			/// </summary>
			[NativeDisableParallelForRestriction] [WriteOnly] public ComponentAccessor<PositionComponent> positionComponents;

			public void Execute(int i)
			{
				var trajectory = trajectories.ReadByInt(i);
				var start = trajectory.start;
				var end = trajectory.end;

				// start and end store a position in xyz and a timestamp in w. Example: start.w 2,
				// end.w 6 and time 4 give progress 0.5, the midpoint. Progress is not clamped, so
				// times outside the window extrapolate along the line.
				var time = end.w - start.w;

				var pathProgress = (currentTime - start.w) / time;

				// get entity being currently iterated over
				var sourceEntity = entities.ReadByInt(i);

				// find the position component that belongs to that entity
				var indexOfTarget = positionIndices.Read(sourceEntity);

				// write to the position component
				var newPosition = new PositionComponent
				{
					position = math.lerp(new float3(start.x, start.y, start.z), new float3(end.x, end.y, end.z), pathProgress)
				};

				positionComponents.Write(indexOfTarget, newPosition);
			}
		}
	}
}
