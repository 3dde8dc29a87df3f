using UnityEngine;
using UnityEngine.UI;

public class GetScore : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        // The authenticated branch is empty, so nothing happens on start.
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
        }
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
