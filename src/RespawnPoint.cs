using UnityEngine;

public class RespawnPoint : MonoBehaviour {

    public Vector3 point;
    /// <summary>
    /// Moving enemies get a respawn point 5 units back in x so the player does not reappear on
    /// them.
    /// </summary>
    public bool ennemyMobile = false; // si true, décale le point de 5 en arrière sur l'axe x

    // Use this for initialization
    void Start() {
        if (ennemyMobile) {
            this.point = new Vector3(transform.position.x - 5, transform.position.y, transform.position.z);
        }
    }

    void OnCollisionEnter(Collision C) {
    }
}
