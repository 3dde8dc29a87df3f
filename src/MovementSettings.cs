using System;
using UnityEngine;

[Serializable]
public class MovementSettings
{
    public bool sliding = false;
    public bool isBike = false;
    public float movementSpeed = 12.0f; //multiplier of the movement
    public Vector3 movementDirection = new Vector3(1, 0, 0); // Direction of the movement
    [Range(0, 1)]
    public float groundedVelocityInfluence = 4.0f; // Acceleration when grounded
    [Range(0, 1)]
    public float airVelocityInfluence = 0.5f; //Acceleration in the air
    /// <summary>
    /// Slopes steeper than this angle, in degrees, push the player down.
    /// </summary>
    public float slideLimit = 35; // Limit of the slope in degree, the upper, the hard the player will fall.
    /// <summary>
    /// Much larger than movementSpeed, so its scale is that of a force, not a velocity.
    /// </summary>
    public float slideForce = 5000; //Force of the slope over the player
    public string slideTag = "Slide"; //Tag used to detect slopes
    public bool velocityMovement = true; // if true will force the player to go forward (useful for FPS)
    public float maxHigh;
    public Niveau _niveau;
    public PlayerExtras _playerExtras;
    public ANT_Mobile_Stride_HR _antStride;
}
