// Stand-in for the Outlines asset (object outlines for Unity): Outline marks an object to outline in
// one of the effect's colours; OutlineEffect on the camera keeps the line thickness and fill. Draws nothing.
using UnityEngine;

namespace Outlines
{
    public class Outline : MonoBehaviour
    {
        /// <summary>Index of the effect's outline colour.</summary>
        public int color;
    }

    public class OutlineEffect : MonoBehaviour
    {
        public float lineThickness = 1f;
        public float fillAmount;
    }
}
