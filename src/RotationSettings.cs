using System;
using UnityEngine;

[Serializable]
public class RotationSettings
{
    public float rotationSpeed = 5; //multiplier of the rotation.
    [Range(0, 1)]
    public float airRotation = 0.1f; // multiplier of rotation in the air
    /// <summary>
    /// Null means no rotation target is set.
    /// </summary>
    public Vector3? rotationDirection = null; // Direction to where rotate the player
    public bool velocityRotation = false; // if true will make the player face his movementDirection.
    /// <summary>
    /// When set, it takes the place of the computed look direction.
    /// </summary>
    public Vector3? overrideVector = null; // override the look direction and force it. use for example in MovementController when StopRun is active.
}
