/*
 * Records the starting rotation and, while no Player-tagged object touches it, eases the object
 * back toward that rotation each frame.
 */
using UnityEngine;

public class ResetRotation : MonoBehaviour
{
    private Quaternion initialRotation;

    public float speed = 1.0f;
    public bool on = true;

    private void Start()
    {
        initialRotation = transform.rotation;
    }


    void Update()
    {
        // With on left at its default true, no easing happens until a Player contact has ended.
        if(!on && transform.rotation != initialRotation)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, initialRotation, speed * Time.deltaTime);
        }
    }

    private void OnCollisionEnter(Collision C)
    {
        if (C.transform.tag == "Player")
            on = true;
    }
    private void OnCollisionExit(Collision C)
    {
        if (C.transform.tag == "Player")
            on = false;
    }
}
