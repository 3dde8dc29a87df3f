using UnityEngine;

public class BMXWheel : MonoBehaviour{
    public float vitesse;
    public bool rear;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Setting the speed to a constant every frame overrides any value set in the Inspector.
        vitesse = 10;
        // Starts a looping iTween rotation on every frame rather than once in Start.
        iTween.RotateBy(this.gameObject, iTween.Hash("x", vitesse, "easeType", "linear", "loopType", "loop", "name", "working1"));
    }
}
