/*
 * Keeps this object on the position of aSuivre at every fixed step and destroys itself once that
 * target is gone.
 */
using UnityEngine;

public class FollowEnemy : MonoBehaviour {

    public Object aSuivre;
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {
        GameObject ennemi;
        ennemi = (GameObject)aSuivre;
        try
        {
            // A destroyed or null target makes this access throw, and the catch removes the
            // follower.
            transform.position = new Vector3(ennemi.transform.position.x, ennemi.transform.position.y, ennemi.transform.position.z);
        }
        catch
        {
            Destroy(gameObject);
        }
	}

    void Update () {

    }
}
