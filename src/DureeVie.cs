/*
 * Destroys its GameObject once the fixed-step time summed since Start passes dureeVie.
 */
using UnityEngine;

public class DureeVie : MonoBehaviour {
    public float dureeVie;
    float tempsVie;

	// Use this for initialization
	void Start () {
        tempsVie = 0;
	}
	
	void FixedUpdate () {
        tempsVie += Time.deltaTime;
        if(tempsVie > dureeVie)
        {
            Destroy(gameObject);
        }
    }

    void Update () {

    }
}
