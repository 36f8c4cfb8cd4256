using DroneDepot;
using UnityEngine;

public class Substructure : MonoBehaviour
{
    /// <summary>
    /// The structure this object is part of
    /// </summary>
    public Structure multiblock;

    public void UnspawnParent()
    {
        Debug.Log("unspawn parent");
        // Does nothing when this part belongs to no structure.
        if(multiblock)
            multiblock.GetComponent<Multiblock>().UnspawnSubstructures();
    }
    
}
