using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// The depot's cells, one world unit wide: x and z are cells, y is the floor. Cell centres sit
    /// at whole world coordinates, floors floorHeight apart.
    /// </summary>
    public class DepotGrid
    {
        public const float floorHeight = 3f;

        /// <summary>
        /// The eight cells around a cell, going round, so each touches the one before.
        /// </summary>
        public static readonly Vector3Int[] surroundDirs =
        {
            new Vector3Int(1, 0, 0), new Vector3Int(1, 0, 1), new Vector3Int(0, 0, 1), new Vector3Int(-1, 0, 1),
            new Vector3Int(-1, 0, 0), new Vector3Int(-1, 0, -1), new Vector3Int(0, 0, -1), new Vector3Int(1, 0, -1),
        };

        public DepotState depot { get; private set; }
        public int width { get; private set; }
        public int depth { get; private set; }
        public int floors { get; private set; }

        readonly Cell[,,] grid;

        public IEnumerable<Cell> cells
        {
            get
            {
                foreach (var cell in grid)
                {
                    yield return cell;
                }
            }
        }

        public DepotGrid(DepotState depot, int width, int depth, int floors)
        {
            this.depot = depot;
            this.width = width;
            this.depth = depth;
            this.floors = floors;

            grid = new Cell[width, floors, depth];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < floors; y++)
                    for (int z = 0; z < depth; z++)
                        grid[x, y, z] = new Cell(new Vector3Int(x, y, z)) { grid = this };

            // Walking goes to the four cells beside, on the same floor.
            foreach (var cell in grid)
            {
                for (int i = 0; i < surroundDirs.Length; i += 2)
                {
                    var neighbor = GetCell(cell.coords + surroundDirs[i]);
                    if (neighbor != null)
                    {
                        cell.neighbors.Add(neighbor);
                    }
                }
            }
        }

        public bool IsInBounds(Vector3Int coords)
        {
            return coords.x >= 0 && coords.x < width && coords.y >= 0 && coords.y < floors && coords.z >= 0 && coords.z < depth;
        }

        /// <summary>
        /// Null outside the grid.
        /// </summary>
        public Cell GetCell(Vector3Int coords)
        {
            return IsInBounds(coords) ? grid[coords.x, coords.y, coords.z] : null;
        }

        public Vector3Int WorldToCoords(Vector3 world)
        {
            return WorldToCoords(world, Mathf.FloorToInt(world.y / floorHeight + 0.5f));
        }

        /// <summary>
        /// The nearest cell centre on the given floor; a point on a border goes to the higher cell.
        /// </summary>
        public Vector3Int WorldToCoords(Vector3 world, int floor)
        {
            return new Vector3Int(Mathf.FloorToInt(world.x + 0.5f), floor, Mathf.FloorToInt(world.z + 0.5f));
        }

        /// <summary>
        /// Takes fractional coords too (a zone's mean cell).
        /// </summary>
        public Vector3 CoordsToWorld(Vector3 coords)
        {
            return new Vector3(coords.x, coords.y * floorHeight, coords.z);
        }

        /// <summary>
        /// The structure's cell must be free, or hold an object the structure can take in, and so
        /// must the cells of its worker slots; the structure's own object (when rotating it) counts
        /// as free.
        /// </summary>
        public bool CanBuild(PendingStructure pending)
        {
            if (!pending.isValid || pending.cell == null)
            {
                return false;
            }

            var self = pending.gameObject;
            var depotObject = pending.cell.depotObject;
            if (depotObject != null && !IsPartOf(depotObject, self))
            {
                // The placed copy is asked when there is one: it is awake, the prefab may not be.
                var builder = self != null ? self.GetComponent<Structure>() : pending.prefab;
                if (depotObject is Structure || !(builder is IDepotObjectContainer container) || !container.CanAddObject(depotObject, Vector3Int.zero))
                {
                    return false;
                }
            }
            if (pending.cell.slot != null && !IsPartOf(pending.cell.slot, self))
            {
                return false;
            }

            foreach (var slot in pending.prefab.GetComponentsInChildren<WorkerSlot>(true))
            {
                var slotCell = GetCell(pending.cell.coords + slot.GetOffset(pending.rotation));
                if (slotCell == null
                    || (slotCell.hasStructure && !IsPartOf(slotCell.structure, self))
                    || (slotCell.slot != null && !IsPartOf(slotCell.slot, self)))
                {
                    return false;
                }
            }
            return true;
        }

        static bool IsPartOf(Component component, GameObject self)
        {
            if (self == null)
            {
                return false;
            }
            var structure = component.GetComponentInParent<Structure>();
            return structure != null && structure.gameObject == self;
        }

        /// <summary>
        /// Shortest walk over the four neighbours around blocking cells, from and to included; null
        /// when there is none.
        /// </summary>
        public List<Cell> GetPath(Cell from, Cell to)
        {
            var cameFrom = new Dictionary<Cell, Cell> { { from, null } };
            var queue = new Queue<Cell>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current == to)
                {
                    var path = new List<Cell>();
                    for (var step = to; step != null; step = cameFrom[step])
                    {
                        path.Insert(0, step);
                    }
                    return path;
                }
                foreach (var next in current.neighbors)
                {
                    if (!next.doesBlockPath && !cameFrom.ContainsKey(next))
                    {
                        cameFrom[next] = current;
                        queue.Enqueue(next);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each step turns 90 degrees clockwise seen from above.
        /// </summary>
        public static Quaternion GetQuaternion(int rotation)
        {
            return Quaternion.Euler(0f, 90f * Mod4(rotation), 0f);
        }

        /// <summary>
        /// GetQuaternion(rotation) * Vector3.forward as a grid step.
        /// </summary>
        public static Vector3Int GetForward(int rotation)
        {
            switch (Mod4(rotation))
            {
                case 0: return new Vector3Int(0, 0, 1);
                case 1: return new Vector3Int(1, 0, 0);
                case 2: return new Vector3Int(0, 0, -1);
                default: return new Vector3Int(-1, 0, 0);
            }
        }

        /// <summary>
        /// GetQuaternion(rotation) * Vector3.right as a grid step.
        /// </summary>
        public static Vector3Int GetRight(int rotation)
        {
            return GetForward(rotation + 1);
        }

        static int Mod4(int rotation)
        {
            return ((rotation % 4) + 4) % 4;
        }
    }
}
