using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot.Utility
{
    /// <summary>
    /// A pool of plain GameObject copies: Allocate makes allocateCount inactive copies ahead of
    /// time, and Spawn hands out an active one, making more when they run out.
    /// </summary>
    public class PrefabPoolGO : MonoBehaviour
    {
        public GameObject prefab;
        public Transform container;
        public int allocateCount = 100;

        readonly Stack<GameObject> free = new Stack<GameObject>();

        public void Allocate()
        {
            for (int i = free.Count; i < allocateCount; i++)
            {
                var copy = CreateCopy();
                copy.SetActive(false);
                free.Push(copy);
            }
        }

        public GameObject Spawn()
        {
            var copy = free.Count > 0 ? free.Pop() : CreateCopy();
            copy.SetActive(true);
            return copy;
        }

        GameObject CreateCopy()
        {
            var copy = Instantiate(prefab, container != null ? container : transform, false);
            copy.name = prefab.name;
            return copy;
        }
    }
}
