/*
 * Turns this object and each descendant by 90 degrees about its own up axis.
 */
using UnityEngine;

public class Rot90 : MonoBehaviour {

    public void childrenRotation90() {
        Transform[] trans = GetComponentsInChildren<Transform>();
        for (var i = 0; i < trans.Length; i++) {
            trans[i].Rotate(trans[i].up, 90, Space.World);
        }
    }
}
