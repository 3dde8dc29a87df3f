/*
 * Serializable data holding waypoint targets, indices of the next two waypoints, spline position,
 * rotation and direction, and jump fields, with no behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class PathSettings
{
    public Transform[] targets;
    public int nextWaypoint = 1;
    public int nextNextWaypoint = 2;

    public float impulse = 10;
    public float rotationMax = 45;
    public int currentWaypoint;
    public Vector3 splinePosition;
    public Vector3 oldSplinePosition;
    public Quaternion splineRotation;
    public Vector3 splineDirection;

    public bool demiTourEffectue = true;

    public bool jump;
    public float ti;
    public Vector3 P1, P3;

    public bool freiner;
}
