using UnityEngine;

public class StopAnimal : MonoBehaviour {

	/// <summary>
	/// Every collision is logged; only Animal-tagged objects are destroyed.
	/// </summary>
	void OnCollisionEnter(Collision C){
		Debug.Log ("Collision animal : " + C.gameObject.tag);
		if (C.gameObject.tag == "Animal") {
			Destroy (C.gameObject);
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
