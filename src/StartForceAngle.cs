/*
 * On entry, a MoveOnPath3 with sensDirect gets angleForce set to angle and enabled; otherwise it
 * is disabled.
 */
using UnityEngine;

public class StartForceAngle : MonoBehaviour
{
	public float angle;

	void OnTriggerEnter (Collider other) {
		MoveOnPath3 mop = other.GetComponent <MoveOnPath3> ();
		if (mop != null) {
			if (mop.sensDirect) {
				mop.angleForceActive = true;
				mop.angleForce = angle;
			} else {
				mop.angleForceActive = false;
			}
		}
	}

}
