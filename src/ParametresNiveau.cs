/*
 * Holds three inspector-settable level values and has no logic; gemCrees starts false.
 */
using UnityEngine;

public class ParametresNiveau : MonoBehaviour {

	public float distancetour;
	public int num;
	public bool gemCrees = false;
}
