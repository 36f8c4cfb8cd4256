/*
 * Moves conveyable objects along a Bezier belt and hands them to the container in the next cell.
 * Each Update reads the belt speed from the conveyor system and finds the container beyond the
 * curve's last point. It then walks the objects from the front back, advancing each by the same
 * step but stopping it short of the object ahead or of the belt end. Positions are fractions of
 * the curve length from 0 to 1, and the list is kept sorted by position so its last entry is the
 * front object. Objects enter from behind or, on straight belts only, from the side at the
 * midpoint.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace DroneDepot
{
	public class Conveyor : Structure, IDepotObjectContainer
	{
		public bool stopObjects = false;

		public BezierCurve conveyLine;
		public ScrollTexture belt;

		public enum direction
		{
			forward,
			left,
			right
		}
		public direction turnAngle = direction.forward;

		/// <summary>
		/// Overwritten every Update with the system's speed, or with 0 when the conveyor belongs to
		/// no system.
		/// </summary>
		private float speed = 1f;
		
		/// this stuff below is set when added to conveyor system
		public ConveyorSystem system;
		protected List<DepotObject> depotObjects;
		/// <summary>
		/// Curve length in world units, measured once in Awake and used to turn object sizes into
		/// fractions of the belt.
		/// </summary>
		private float availableLength;
		private bool stopped = false;

		private Vector3Int outputDirection;

		public bool canDropOnFloor = true;

		public Action<DepotObject> onObjectAdded { get; set; }
		public Action<DepotObject> onObjectRemoved { get; set; }

		protected override void Awake()
		{
			base.Awake();
			depotObjects = new List<DepotObject>();
			availableLength = conveyLine.GetLength();
		}

		protected virtual void Update()
		{
			if (!isSpawned) return;
			
			// Recomputed each frame from the turn setting; a left turn outputs along the negative
			// of right.
			switch (turnAngle)
			{
				case direction.forward:
					outputDirection = forward;
					break;
				case direction.left:
					outputDirection = -right;
					break;
				case direction.right:
					outputDirection = right;
					break;
			}

			if (system != null) 
			{
				speed = system.speed;
			} 
			else 
			{
				speed = 0;
			}

			if (belt)
			{
				belt.speed = 0.35f * speed;
			}
			
			int n = depotObjects.Count;
			if (n == 0) return;

			DepotObject lastObject = depotObjects[n - 1];
			
			//check if object can be passed to next conveyor
			IDepotObjectContainer nextContainer = null;
			// Looks half a unit past the curve's end point, in the output direction, to find the
			// cell the belt feeds. The y coordinate is then forced to 0.
			Vector3Int nextCoords = cell.grid.WorldToCoords( (Vector3)outputDirection*0.5f + conveyLine.transform.TransformPoint(conveyLine.points.ElementAt(conveyLine.points.Count - 1)), 0);
			nextCoords.y = 0;
			Cell nextCell = cell.grid.GetCell( nextCoords);
			if (nextCell != null) 
			{
				IDepotObjectContainer topContainer = nextCell.GetTopContainer();
				// With canDropOnFloor off, a cell ahead whose top container is the bare cell
				// blocks transfer.
				if (topContainer == nextCell && !canDropOnFloor)
				{
					nextContainer = null;
				}
				else if (topContainer.CanAddObject( lastObject, outputDirection) )
				{
					nextContainer = topContainer;
				}
			}

			// Decides whether the front object may run up to position 1 and leave. Setting
			// stopObjects holds everything on the belt.
			bool canTransfer = nextContainer != null && !stopObjects && nextContainer.CanAddObject( lastObject, outputDirection);
            
			// The step is a fraction of the belt per frame: speed 2 on a belt 4 units long at 0.02
			// s per frame gives 2 / 4 * 0.02 = 0.01.
			float step = speed / availableLength * Time.deltaTime;
			for (int i = n-1; i >= 0; i--) 
			{
				DepotObject depotObject = depotObjects[i];
				Conveyable conveyable = depotObjects[i].conveyable;
                Conveyable prevConveyable = i < n - 1 ? depotObjects[i + 1].conveyable : null;

				float maxPos;
				if (prevConveyable != null) 
				{
					// Each object stops where its edge meets the one ahead. For example, with
					// length 4, the object ahead at 0.5 and both sizes 1: (2 - 0.5 - 0.5) / 4 =
					// 0.25.
					maxPos = ((prevConveyable.atPosition * availableLength) - (prevConveyable.size * 0.5f) - (conveyable.size * 0.5f)) / availableLength;
				}
				else
				{
					// When blocked, the front object stops with its leading edge at the belt end
					// instead of its centre.
					if (!canTransfer)
					{
                        //Last conveyable and can't go further
                        maxPos = (availableLength - (conveyable.size*0.5f))/ availableLength;
					}
					else
					{
                        //Last conveyable and can go further
                        maxPos = 1f;
					}
				}
                
				if (conveyable.atPosition + step > maxPos)
				{
					conveyable.atPosition = maxPos;
                    MoveConveyable(conveyable);
                    // Only the front object can leave, and only once clamped at 1. Decrementing n
                    // makes the object behind it count as the new front for the rest of the loop.
                    if (canTransfer && i == n - 1)
					{
						RemoveObject(depotObject);
						n--;
						if (!(nextContainer is Conveyor))
						{
							conveyable.atSnap = 0;
						}
						nextContainer.AddObject( depotObject, outputDirection);
					}
				} 
				else 
				{
					conveyable.atPosition += step;
                    MoveConveyable(conveyable);
                }
                
				// atSnap grows by frame time and is the Lerp factor in MoveConveyable. An object
				// that enters with atSnap 0 therefore eases toward the curve for about one second,
				// then follows it exactly.
				depotObject.conveyable.atSnap += Time.deltaTime;
			}
		}

		private void MoveConveyable(Conveyable conveyable)
		{
            Vector3 conveyablePosition = conveyLine.GetPoint(conveyable.atPosition, true);
            conveyable.transform.position = Vector3.Lerp(conveyable.transform.position, conveyablePosition, conveyable.atSnap);
		}

        public DepotObject[] GetObjects()
		{
			return depotObjects.ToArray();
		}

		public virtual bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
		{
			if (!depotObject.isConveyable) return false;
			// Size is converted to a fraction of the belt so it can be compared with atPosition.
			float size = depotObject.conveyable.size / availableLength;
			
			if (addDirection == -forward)
			{
				//can't add object by conveyor center
				return false;
			}

			if (addDirection == forward)
			{
				// Entry from behind needs the zone around position 0 clear, half the object's size
				// on either side.
				return IsSpotAvailable(size * -0.5f, size * 0.5f);
			} 
			else 
			{
				if (forward == outputDirection)
				{
					// Side entry is allowed only on straight belts, and it needs the middle of the
					// belt clear.
					return IsSpotAvailable(0.5f - (size * 0.5f), 0.5f + (size * 0.5f));
                }
				return false;
			}
		}
		
		public virtual void AddObject( DepotObject depotObject, Vector3Int addDirection)
		{
			if (addDirection == forward) 
			{
                depotObject.conveyable.atPosition = 0;
			}
			else 
			{
				if (forward == outputDirection)
				{
                    depotObject.conveyable.atPosition = 0.5f;
                    depotObject.conveyable.atSnap = 0f;
                }
				else 
				{
                    depotObject.conveyable.atPosition = 0;
                    Debug.LogError("trying to insert object into curved conveyor from wrong side");
				}
			}
			depotObjects.Add( depotObject);
			// Re-sorting keeps the front object last, which Update relies on, because a side
			// insert at 0.5 may land between existing objects.
			depotObjects.Sort( (DepotObject o1, DepotObject o2) => o1.conveyable.atPosition.CompareTo(o2.conveyable.atPosition));
            depotObject.containers.Add( this);
            onObjectAdded?.Invoke(depotObject);
        }

        public void RemoveObject( DepotObject depotObject)
        {
            depotObjects.Remove( depotObject);
            depotObject.containers.Remove( this);
            onObjectRemoved?.Invoke(depotObject);
        }

		//~ global coordinates
		public Vector3Int[] getConveyorConnections()
		{
			return new Vector3Int[]{-forward, outputDirection};
		}
		
		//~ this returns not cells itself but global shifted coordinates for the conveyor slots
		public Vector3Int[] getDriverConnections()
		{
			Vector3Int[] shifts = new Vector3Int[2];
			
			// A straight belt takes drivers on both sides. A curved belt takes them opposite its
			// output and on its forward side.
			if (outputDirection == forward)
			{
				shifts[0] = right;
				shifts[1] = -right;
			} 
			else 
			{
				shifts[0] = -outputDirection;
				shifts[1] = forward;
			}
			return shifts;
		}

		protected virtual bool IsSpotAvailable( float min, float max)
		{
			// An unspawned conveyor reports every range as free.
			if (!isSpawned) return true;
			
			foreach (DepotObject depotObject in this.depotObjects)
			{
				float position = depotObject.conveyable.atPosition;
				float size = depotObject.conveyable.size / availableLength;
				
				float objectMin = position - (size * 0.5f);
				float objectMax = position + (size * 0.5f);

				// A range is blocked if either edge of an existing object lies inside [min, max],
				// or if the object covers the whole range.
				if (objectMin >= min && objectMin <= max) return false;
				if (objectMax >= min && objectMax <= max) return false;
				
				if (objectMin <= min && objectMax >= max) return false;
			}
			return true;
		}
	}
}
