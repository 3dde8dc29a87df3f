/*
 * Tracks whether this object touches any collider: entering or staying sets inCollision, and
 * leaving clears it.
 */
using UnityEngine;

public class WheelContact : MonoBehaviour
{

    public bool inCollision = false;

    private void Start()
    {
    }

    void OnCollisionEnter(Collision col)
    {
        inCollision = true;
    }

    void OnCollisionExit(Collision col)
    {
        inCollision = false;
    }



    void OnCollisionStay(Collision collisionInfo)
    {
        inCollision = true;
    }

}
