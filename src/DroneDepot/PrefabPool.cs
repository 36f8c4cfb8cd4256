/*
 * Hands out and takes back copies of one prefab: Spawn reuses an inactive copy from the free stack
 * or instantiates a new one, activates it and records it in the spawned list. Despawn deactivates
 * and restacks a copy only if that list held it, so repeated or foreign despawns do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Reuses copies of a prefab under a container (this object when none is set). Spawned copies
    /// are active and kept in spawn order; despawned ones wait inactive.
    /// </summary>
    public class PrefabPool : MonoBehaviour
    {
        public GameObject prefab;
        public Transform container;

        readonly List<GameObject> spawned = new List<GameObject>();
        readonly Stack<GameObject> free = new Stack<GameObject>();

        public T Spawn<T>() where T : Component
        {
            var parent = container != null ? container : transform;
            GameObject copy;
            if (free.Count > 0)
            {
                copy = free.Pop();
            }
            else
            {
                copy = Instantiate(prefab, parent, false);
                copy.name = prefab.name;
            }

            // Moves the copy to the end of its parent's children, so on-screen order follows spawn
            // order even for reused copies.
            copy.transform.SetAsLastSibling();
            copy.SetActive(true);
            spawned.Add(copy);
            return copy.GetComponent<T>();
        }

        public void Despawn(GameObject copy)
        {
            if (!spawned.Remove(copy))
            {
                return;
            }
            copy.SetActive(false);
            free.Push(copy);
        }

        public void Despawn<T>(T item) where T : Component
        {
            Despawn(item.gameObject);
        }

        public void DespawnAll()
        {
            // Loops over a snapshot because each Despawn removes its copy from spawned during the
            // loop.
            foreach (var copy in spawned.ToArray())
            {
                Despawn(copy);
            }
        }
    }
}
