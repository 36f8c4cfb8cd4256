/*
 * Once spawned, this rebuilds a conveyor system every frame from the conveyor directly behind this
 * driver and updates the system's speed. It then shows the result as one of three materials on the
 * stress light. Because the system is recreated each frame, none of its state carries over between
 * frames.
 */
using UnityEngine;

namespace DroneDepot
{
    public class Driver : Structure
    {
        public float standardSpeed = 1f;
        public float maxPower = 6f;
        public float efficiency = 0.9f;
        public Material[] materials = new Material[3];
        public static float minPowerPerKg = 0.3f;
        
        public ConveyorSystem system;
        public Renderer stressLight;

        public void Update()
        {
            if (!isSpawned)
                return;
            system = new ConveyorSystem();
            // The cell behind is found by stepping one cell against forward from this structure's
            // own cell coordinates.
            Cell backwardNeighbor = grid.GetCell(GetCell().coords + (-forward));
            
            if(backwardNeighbor.hasStructure && backwardNeighbor.structure.GetComponent<Conveyor>())
                system.ComputeConnectivity(backwardNeighbor.structure);

            system.UpdateSpeed();

            // Material slot 1 of the stress light takes materials[0] at or above standardSpeed,
            // materials[1] for any lower positive speed, and materials[2] otherwise. With
            // standardSpeed 1, a speed of 0.4 gives materials[1].
            if (system.speed >= standardSpeed)
            {
                // Renderer.sharedMaterials returns a copy of the array, so it is edited and assigned
                // back for the change to take effect; the shared materials make no instances.
                var mats = stressLight.sharedMaterials;
                mats.SetValue(materials[0], 1);
                stressLight.sharedMaterials = mats;
            }
            else if (system.speed > 0)
            {
                var mats = stressLight.sharedMaterials;
                mats.SetValue(materials[1], 1);
                stressLight.sharedMaterials = mats;
            }
            else
            {
                var mats = stressLight.sharedMaterials;
                mats.SetValue(materials[2], 1);
                stressLight.sharedMaterials = mats;
            }
        }
    }
}
