/*
 * Holds one public Vector3, vectorTeleportation. Start and Update do nothing.
 */
using UnityEngine;

public class Teleportation : MonoBehaviour {

    public Vector3 vectorTeleportation;
	void Start () {
		
	}
	
	void Update () {
		
	}
}
