/*
 * Allocates the assigned prefab pool at startup and spawns 100 objects from it.
 */
using DroneDepot.Utility;
using UnityEngine;

namespace DroneDepot
{
  public class ObjectViewBehaviour : MonoBehaviour
  {
    public PrefabPoolGO pool;

    void Start()
    {
      pool.Allocate();
      for(int i = 0; i < 100; i++)
        pool.Spawn();
    }


  }
}
