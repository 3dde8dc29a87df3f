/*
 * Holds one inspector-assigned Transform, joueur, and has no behaviour of its own.
 */
using UnityEngine;

public class PlayerInfoDisplay : MonoBehaviour {

    public Transform joueur;

}
