/*
 * This structure accepts any object, stops it from being grabbed, eases it toward sinkTarget, and
 * then unspawns and destroys it. Objects are never stored, so GetObjects always returns an empty
 * array and RemoveObject does nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class ObjectSink : Structure, IDepotObjectContainer
    {
        public Transform sinkTarget;
        
        public Action<DepotObject> onObjectAdded { get; set; }
        public Action<DepotObject> onObjectRemoved { get; set; }

        public DepotObject[] GetObjects()
        {
            return new DepotObject[0];
        }

        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            return true;
        }

        public void AddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            if (depotObject.isGrabbable)
            {
                depotObject.grabbable.canGrab = false;
            }
            onObjectAdded?.Invoke(depotObject);
            
            StartCoroutine(SnapToFloorCo(depotObject));
        }

        public void RemoveObject(DepotObject depotObject)
        {
        }

        IEnumerator SnapToFloorCo(DepotObject depotObject)
        {
            Vector3 startPos = depotObject.transform.position;
            Vector3 goalPos = sinkTarget.position;
            // Objects travel at a fixed 5 units per second, so one 10 units away takes 2 seconds.
            // At zero distance the loop is skipped and the object is removed inside the AddObject
            // call, because a coroutine runs up to its first yield immediately.
            float snapTime = (depotObject.transform.position - sinkTarget.position).magnitude / 5f;
            float t = 0;
            while (t < snapTime)
            {
                t += Time.deltaTime;
                // Clamping makes the last step land exactly on goalPos even when t overshoots
                // snapTime.
                float time = Mathf.Clamp01(t / snapTime);

                depotObject.transform.position = Vector3.Lerp(startPos, goalPos, VoHelp.SmoothInHard(time));
                yield return null;
            }
            
            depotObject.Unspawn();
            Destroy(depotObject.gameObject);
        }
    }
}
