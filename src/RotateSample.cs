using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TFB;

public class RotateSample : MonoBehaviour
{

    public bool stravaUpload = false;
    public bool mailSend;
    public bool googleSaved;
    public float tempsAffichage;
    public bool augmenterTemps;
    public bool animationStopped;
    public GameObject boutonMain;
    public GameObject boutonReplay;
    // Use this for initialization
    void Start()
    {
        iTween.RotateBy(gameObject, iTween.Hash("z", 1, "easeType", "linear", "loopType", "loop", "name", "working"));
        tempsAffichage = 0f;
        boutonMain.SetActive(false);
        boutonReplay.SetActive(false);

#if (!PLATFORM_ANDROID && !PLATFORM_IOS && !UNITY_EDITOR)
        stravaUpload = true;
#elif UNITY_EDITOR
        stravaUpload = true;
#else
        stravaUpload = !(PlayerPrefs.GetInt("stravaAuto", 0) == 1);
    
#endif
    }

    // Update is called once per frame
    void Update()
    {
        if ((mailSend && stravaUpload && googleSaved) || (tempsAffichage > 60f))
        {
            if (!animationStopped)
            {
                animationStopped = true;
                try
                {
                    iTween.StopByName("working");
                }
                catch
                {
                    Debug.Log("Itween working animation not found");
                }
            }
            boutonMain.SetActive(true);
            if (!RetainedUserPicksScript.Instance.multiplayerGame)
            {
                boutonReplay.SetActive(true);
            }
            if (GameObject.Find("CommentaireResults").GetComponent<Text>() != null)
            {
                GameObject.Find("CommentaireResults").GetComponent<Text>().text = string.Empty;
            }

        }
    }

    // lancer affichage du temps depuis la fin de course
    public void topDepartAffichage()
    {
        augmenterTemps = true;

    }

    void FixedUpdate()
    {
        if (augmenterTemps)
        {
            tempsAffichage = tempsAffichage + Time.fixedDeltaTime;
        }
    }
}
