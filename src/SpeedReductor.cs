using UnityEngine;

public class SpeedReductor : MonoBehaviour {


	void Start () {
	}


	/// <summary>
	/// Only Player-tagged objects slow down; they must carry PlayerExtras.
	/// </summary>
	void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag == "Player") {
			collision.gameObject.GetComponent<PlayerExtras> ().reduceSpeed ();
		}
	}

	// Update is called once per frame
	void Update () {
	}

}
