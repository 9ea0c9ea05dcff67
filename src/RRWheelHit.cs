/*
 * A value type that groups one wheel contact's collider, point, normal, forward and sideways
 * directions, force, and the forward and sideways slip values.
 */
using UnityEngine;

public struct RRWheelHit
{
    public Collider collider;
    public Vector3 point;
    public Vector3 normal;
    public Vector3 forwardDir;
    public Vector3 sidewaysDir;
    public Vector3 force;
    public float forwardSlip;
    public float sidewaysSlip;
    public float debugSidewaysSlip;
    public float debugForwardSlip;

}
