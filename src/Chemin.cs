/*
 * Collects a path's waypoints in Awake. GetComponentsInChildren returns the object's own Transform
 * first, so that entry is skipped and the children fill targets from index 0.
 */
using UnityEngine;

public class Chemin : MonoBehaviour
{
    public Transform[] targets;

    // Use this for initialization
    void Awake()
    {
        Transform[] pathTransforms = GetComponentsInChildren<Transform>();
        targets = new Transform[pathTransforms.Length - 1];
        for(int i = 1; i < pathTransforms.Length; i++)
        {
            targets[i - 1] = pathTransforms[i];
        }
    }
		
}
