using System;
using UnityEngine;


[Serializable]
public class CollisionSettings
{
    public bool grounded = false;
    public bool debugRay = true; // toggle gizmos 
    /// <summary>
    /// A longer ray gives more grounding margin but risks passing through walls.
    /// </summary>
    public float groundRayDistance = 1.5f; // Distance of the raycast that detect grounded state, the higher the more margin, but increase chance to walk through wall (small tolerance is good)
    public float wallRayDistance = 1.5f; // Same but for wall
    public Vector3 groundNormal = Vector3.zero; // Set every update based on the ground normal hit by the groundRay
    /// <summary>
    /// Negative, so movement continues on surfaces slightly past flat before stopping.
    /// </summary>
    public float epsilonGroundNormal = -0.07f; // angle where the movement stop being applied based on groundNormal
    /// <summary>
    /// Must include the layers of ground surfaces, or the ground ray never hits.
    /// </summary>
    public LayerMask groundLayerMask; // ground layer, SHOULD BE the same as layer than the ground surfaces
    public RaycastHit groundHit; // hit point of the groundRay

    public bool wallCollision = false;
    /// <summary>
    /// Must include the layers of wall surfaces, or wall collision is never detected.
    /// </summary>
    public LayerMask wallLayerMask; // wall layer, SHOULD BE the same as layer than the wall surfaces
    public RaycastHit wallHit;  // hit point of the wallRay

    public WheelContact fw; //avant 
    public WheelContact bw; //arrière
    public float coeff;
}
