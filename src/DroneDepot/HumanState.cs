/*
 * Plain data holder for a person's name, hire bonus and wage.
 */
using UnityEngine;

namespace DroneDepot
{
    public class HumanState
    {
        public string name { get; set; }
        public int hireBonus { get; set; }
        public int wage { get; set; }
    }
}
