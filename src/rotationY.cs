using UnityEngine;

public class rotationY : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

        // One full turn around Y every three seconds, looping.
        iTween.RotateBy(gameObject, iTween.Hash("y", 1,
            "time", 3f, "easeType", "linear", "loopType", "loop"));
    }

    // Update is called once per frame
    void Update()
    {

    }


}
