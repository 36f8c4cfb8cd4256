/*
 * The substructures belonging to the structure on the same GameObject are spawned and unspawned
 * here.
 */
using UnityEngine;

namespace DroneDepot
{
    public class Multiblock : MonoBehaviour
    {
        public Structure[] substructures;

        public void BuildSubStructures()
        {
            Structure structureThis = GetComponent<Structure>();
            
            foreach(var substructure in substructures)
            {
                // Each substructure is spawned as its own prefab on the grid cell under its world
                // position, facing the owner's forward direction.
                substructure.Spawn(substructure, structureThis.grid.GetCell(structureThis.grid.WorldToCoords(substructure.transform.TransformPoint(Vector3.zero), 0)), structureThis.forward);
            }
        }
        
        public void UnspawnSubstructures()
        {
            Debug.Log("unspawn substructures");
            foreach(var substructure in substructures)
            {
                substructure.Unspawn();
                // Destroy removes only the substructure component, and Destroy(this) at the end
                // removes just this Multiblock component once the owner has been unspawned.
                Destroy(substructure);
            }
            GetComponent<Structure>().Unspawn();
            Destroy(this);
        }
    }
}
