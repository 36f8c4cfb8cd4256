/*
 * Holds a position, a snap value and a size for an item; nothing here updates them.
 */
using DroneDepot;
using Unity.Mathematics;
using UnityEngine;

public class Conveyable : MonoBehaviour
{
    public float atPosition { get; set; }
    public float atSnap { get; set; }
    public float size = 0.5f;
}
