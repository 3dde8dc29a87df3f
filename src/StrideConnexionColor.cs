/*
 * Each frame, colours this object's Text green or red depending on whether the player's
 * Bluetooth-type stride sensor is connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrideConnexionColor : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
        // With no Player-tagged object, nothing changes this frame.
        if (GameObject.FindGameObjectWithTag("Player") != null)
        {
            ANT_Mobile_Stride_HR strideANT = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();

            // For any other stride type, the text keeps whatever colour it already had.
            if (strideANT.estBLE() || strideANT.strideType == (int)Preferences.typeStrideConnect.zwiftBluetooth
                || strideANT.strideType == (int)Preferences.typeStrideConnect.stravaBluetooth
                || strideANT.strideType == (int)Preferences.typeStrideConnect.fitshowBluetooth)
            {
                if (strideANT.strideConnected)
                {
                    GetComponent<Text>().color = Color.green;
                }
                else
                {
                    GetComponent<Text>().color = Color.red;
                }
            }

        }
	}
}
