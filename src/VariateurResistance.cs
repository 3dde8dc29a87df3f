/*
 * Trigger zone that passes its value as trainer resistance to a Player-tagged object whose stride
 * type is 8 or 9.
 */
using UnityEngine;

public class VariateurResistance : MonoBehaviour {

    public float value;

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            if(collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().strideType == 8 || collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().strideType == 9)
            {
                collision.gameObject.GetComponent<ANT_Mobile_Stride_HR>().setTrainerResistanceValue(value);
            }
        }
    }
}
