/*
 * This keeps a point on the camera ray under the pointer and, each frame, moves the current grab
 * entity's hover transform to that point.
 */
using Outlines;
using UnityEngine;

namespace DroneDepot
{
    public class GrabSpring : MonoBehaviour
    {
        [Range(0, 1)]
        public float grabDist = 0.25f;
        
        public DepotCamera depotCamera;
        public IDepotGrabEntity grabEntity { get; set; }

        public void SetScreenPosition(Vector2 screenPos)
        {
            Ray ray = depotCamera.camera.ScreenPointToRay(screenPos);
            // The point sits at (1 - grabDist) of the camera distance. With cameraDist 20 and
            // grabDist 0.25, it lies 15 units along the ray.
            transform.position = ray.GetPoint(depotCamera.cameraDist * (1 - grabDist));
        }

        void Update()
        {
            if (grabEntity == null)
                return;
            
            grabEntity.hoverTransform.position = transform.position;
        }
    }
}
