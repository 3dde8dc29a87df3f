using UnityEngine;

public class BMXWheel : MonoBehaviour{
    public float vitesse;
    public bool rear;

	void Start () {
        // Setting the speed to a constant overrides any value set in the Inspector.
        vitesse = 10;
        // The looping iTween rotation is started once; it then runs by itself.
        iTween.RotateBy(this.gameObject, iTween.Hash("x", vitesse, "easeType", "linear", "loopType", "loop", "name", "working1"));
	}
	
	// Update is called once per frame
	void Update () {
    }
}
