using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class GeneralSettings
{
    /// <summary>
    /// When true, gravity follows the ground hit normal instead of the fixed direction.
    /// </summary>
    public bool gravityOverrideOnSurface = false; //active the calculation of the gravity from the normal hit when grounded
    public float gravityForce = 10.0f;
    public Vector3 gravityDirection = Vector3.down;
    [HideInInspector]
    public Vector3 gravityCurrentDirection = Vector3.down; //floating direction of the gravity, use for animation for example
    public bool onMovingPlatform = false;
    public string movingPlatformTag = "Moving Platform";
    [HideInInspector]
    public bool forceInfluence = false;
}
