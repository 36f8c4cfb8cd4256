/*
 * Groups connected conveyors and the drivers that power them, then computes one shared belt speed
 * and each driver's power draw. ComputeConnectivity floods outward from one structure across
 * mutually connected conveyors, marking each with this system and collecting drivers placed
 * directly behind them. UpdateSpeed then divides the drivers' total effective power among all
 * carried objects, capped by the slowest driver's standard speed. Conveyors read that speed every
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DroneDepot
{
    public class ConveyorSystem
    {
        /// <summary>
        /// Sets, so a conveyor or driver reached by two paths is stored only once.
        /// </summary>
        private HashSet<Conveyor> conveyors;
        private HashSet<Driver> drivers;

        public bool dirty = false;

        public float speed = 0;

        public ConveyorSystem()
        {
            conveyors = new HashSet<Conveyor>();
            drivers = new HashSet<Driver>();
        }
        
        public void ComputeConnectivity( Structure structure)
        {
            //~ searching for conveyors from one node
            HashSet<Structure> structures = new HashSet<Structure>();
            structures.Add(structure);
            
            // A work list of structures still to visit. Each pass takes one out, and the system
            // mark on each conveyor stops visited ones from being expanded again.
            do 
            {
                Structure toExamine = structures.Last();
                structures.Remove(toExamine);

                if (toExamine.GetComponent<Conveyor>())
                {
                    Conveyor conveyor = toExamine.GetComponent<Conveyor>();
                    if (conveyor.system != this)
                    {
                        //~ if conveyor is not yet indexed, index it and extend search to its neighbours
                        conveyors.Add( conveyor);
                        conveyor.system = this;

                        foreach (Vector3Int connection in conveyor.getConveyorConnections())
                        {
                            //~ if there is a structure, that is conveyor and is connected to current conveyor, examine it
                            if (toExamine.grid.GetCell(conveyor.cell.coords + connection).hasStructure)
                            {
                                Conveyor nextConveyor = toExamine.grid.GetCell(conveyor.cell.coords + connection).structure.GetComponent<Conveyor>();
                                if (nextConveyor != null)
                                {
                                    foreach(Vector3Int nextConnection in nextConveyor.getConveyorConnections())
                                    {
                                        // A neighbour is queued only if one of its own connection
                                        // points leads back to this conveyor's cell, so a belt
                                        // pointing elsewhere is not merged.
                                        if (toExamine.grid.GetCell(conveyor.cell.coords) == toExamine.grid.GetCell(nextConveyor.cell.coords + nextConnection))
                                        {
                                            structures.Add( conveyor.grid.GetCell(conveyor.cell.coords + connection).structure);
                                        }                                        
                                    }
                                }
                            }
                        }

                        foreach (Vector3Int connection in conveyor.getDriverConnections())
                        {
                            if (toExamine.grid.GetCell(conveyor.cell.coords + connection).hasStructure)
                            {
                                Structure nextStructure = conveyor.grid.GetCell(conveyor.cell.coords + connection).structure;
                                if (nextStructure.GetComponent<Driver>())
                                {
                                    Driver driver = nextStructure.GetComponent<Driver>();
                                    // A driver counts only if the cell behind it, against its
                                    // forward direction, is this conveyor's cell.
                                    Vector3Int shift = driver.GetCell().coords - driver.forward;
                                    if (shift == toExamine.GetCell().coords)
                                    {
                                        drivers.Add( driver);
                                    }
                                }
                            }
                        }
                    }
                }
            } while (structures.Count > 0);
        }
        
        public void UpdateSpeed()
        {
            // The lowest standard speed among the drivers becomes the cap. With no drivers it
            // stays at float.MaxValue, but total power is then 0.
            float maxAllowedSpeed = float.MaxValue;
            float totalPower = 0;
            float totalObjects = 0;

            foreach (Driver driver in drivers)
            {
                if (driver.standardSpeed < maxAllowedSpeed)
                {
                    maxAllowedSpeed = driver.standardSpeed;
                }
                // Effective power is maxPower scaled by efficiency; for example, two drivers of
                // power 10 at efficiency 0.5 and 1 give 15.
                totalPower += driver.maxPower * driver.efficiency;
            }

            foreach (Conveyor conveyor in conveyors)
            {
                totalObjects += conveyor.GetObjects().Count();
            }

            if (totalPower == 0)
            {
                //~ no drivers
                this.speed = 0f;
            }
            else if (totalObjects == 0)
            {
                //~ no objects on conveyors
                this.speed = maxAllowedSpeed;
            }
            else 
            {
                float speed = totalPower / totalObjects;
                // Below minPowerPerKg per object the belt stops completely instead of crawling.
                if (speed < Driver.minPowerPerKg)
                {
                    speed = 0f;
                }
                // The power per item is the belt speed, capped at the lowest standard speed of any
                // motor. With power 10, 5 items and a lowest speed of 3: 10/5 = 2.
                this.speed = speed;
                if (this.speed < 0f)
                {
                    this.speed = 0f;
                }
                if (this.speed > maxAllowedSpeed)
                {
                    this.speed = maxAllowedSpeed;
                }
            }

            foreach(Driver driver in drivers)
            {
                // Draw is objects times speed, shared evenly and divided by efficiency, then
                // rounded. For example, 5 objects at speed 2 over 2 drivers gives 5 each, and 10
                // for a driver at efficiency 0.5. With no objects the draw is 0 even though the
                // speed sits at its cap.
                driver.powerUsagePerTick = Mathf.RoundToInt((totalObjects * this.speed / drivers.Count) * (1f/driver.efficiency));
            }
        }
    }
}
