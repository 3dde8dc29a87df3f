/*
 * Hides this object's mesh at startup by disabling its renderer.
 */
using UnityEngine;

public class WaypointMaterialChange : MonoBehaviour
{

    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

}
