using UnityEngine;

/// <summary>
/// Spins this object continuously around Z with a looping iTween named "working".
/// </summary>
public class rotationSimple : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

        iTween.RotateBy(gameObject, iTween.Hash("z", 1, "easeType", "linear", "loopType", "loop", "name", "working"));
    }

    // Update is called once per frame
    void Update()
    {

    }


}
