/*
 * On entering the trigger, a MoveOnPath3 moving in the direct direction has its angle force
 * switched off. One going the other way gets it switched on with this angle negated, so 15 becomes
 * -15.
 */
using UnityEngine;

public class EndForceAngle : MonoBehaviour {

    public float angle;
	void OnTriggerEnter(Collider other)
    {
        MoveOnPath3 playerMoveOnPath = other.GetComponent<MoveOnPath3>();
        if(playerMoveOnPath != null)
        {
            if (playerMoveOnPath.sensDirect)
            {
                playerMoveOnPath.angleForceActive = false;
            }
            else
            {
                playerMoveOnPath.angleForceActive = true;
                playerMoveOnPath.angleForce = -this.angle;
            }
        }
     }
}
