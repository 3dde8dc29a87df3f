using UnityEngine;

public class FreeriderBadge : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Player" && !(GameObject.Find("Interface") == null) && Preferences.Instance.ridingMode)
        {
            GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Great, you ride as a professionnal freerider !");
        }
    }
    // Update is called once per frame
    void Update () {
		
	}
}
