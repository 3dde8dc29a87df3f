/*
 * Each frame, copies the Player-tagged object's PlayerExtras kSpeed into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Kspeed : MonoBehaviour {

    void Start () {
		
	}
	
	void Update ()
    {
        float kspeed = GameObject.FindWithTag("Player").GetComponent<PlayerExtras>().kSpeed;
        GetComponent<Text>().text = kspeed.ToString();
    }
}
