/*
 * Gives other code a static handle to the depot camera rig and converts screen points into world
 * points at the rig's depth.
 */
using UnityEngine;

namespace DroneDepot
{
    public class DepotCamera : MonoBehaviour
    {
        public static DepotCamera I;

        [Header("Pointers")]
        public Camera camera;
        public GrabSpring grabSpring;

        /// <summary>
        /// The camera's negated local z: a camera at local z -10 gives 10, the depth passed to
        /// ScreenToWorldPoint.
        /// </summary>
        public float cameraDist => -camera.transform.localPosition.z;

        public Vector2 position
        {
            get => transform.position;
            // Setting moves the rig only in x and y and keeps its current z.
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        private void Awake()
        {
            I = this;
        }

        public Vector3 GetCenter()
        {
            return GetWorldPos(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        }

        public Vector3 GetWorldPos(Vector2 screenPos)
        {
            return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cameraDist));
        }
    }
}
