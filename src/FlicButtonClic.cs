/*
 * Connects the game to a physical button through an Android Java manager class and turns its
 * presses into player actions. Start creates the Java manager for the button id saved in
 * PlayerPrefs, connects when the saved active flag is set and copies the Java click counters.
 * FixedUpdate then polls those counters and calls OnJump, onDemiTour or onPetard whenever one has
 * grown. The other public methods forward pairing and connection requests to the Java side, and
 * OnDestroy disconnects and releases the Java references.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlicButtonClic : MonoBehaviour
{
    private AndroidJavaClass jcReceveur;
    private AndroidJavaObject receveur;
    private AndroidJavaClass jcActivite;
    private AndroidJavaRunnable javaRunnable;
    private AndroidJavaObject playerActivityContext;
    /// <summary>
    /// Local copies of the Java click counters; an action fires only when the Java value is higher
    /// than its copy.
    /// </summary>
    public int nbSimpleClics;
    public int nbDbleClics;
    public int nbHoldClics;
    public string idButton = "00:11:22:33:44:55";
    public string nomBouton = string.Empty;
    public bool flicButtonActive;

    // Use this for initialization
    void Start()
    {
        idButton = PlayerPrefs.GetString("flicButtonId", String.Empty);
        nbSimpleClics = 0;
        nbDbleClics = 0;
        nbHoldClics = 0;
        // The Java bridge is built only when no instance reference exists yet.
        if (receveur == null)
        {
            using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The current Unity activity is kept as the Android context for the manager and as
                // the target of runOnUiThread calls.
                playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            jcReceveur = new AndroidJavaClass("com.tordalor.bike.flicbuttonservice.FlicManageur");
            jcReceveur.CallStatic("createInstance", idButton);
            receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
            receveur.Call("setContext", playerActivityContext);
            jcReceveur.CallStatic("setButtonId", idButton);
            try
            {
                // PlayerPrefs.GetInt returns 0 for a missing key, so the button counts as active
                // only when the stored value is exactly 1; the catch also falls back to inactive.
                flicButtonActive = (PlayerPrefs.GetInt("flicButtonActive") == 1);
            }
            catch
            {
                flicButtonActive = false;
            }
            if (flicButtonActive)
            {
                this.connectToBoutonAvecAdresse();
            }
            // Syncing the counters after setup keeps presses the Java side counted before this
            // point from triggering actions.
            nbSimpleClics = jcReceveur.GetStatic<int>("nbClics");
            nbDbleClics = jcReceveur.GetStatic<int>("nbDbleClics");
            nbHoldClics = jcReceveur.GetStatic<int>("nbHold");
            idButton = jcReceveur.GetStatic<String>("buttonId");
            Debug.Log("Dans Unity :" + idButton);
        }

    }

    void FixedUpdate()
    {
        

        if (jcReceveur != null && receveur != null)
        {
            
            // When several presses arrive between two fixed steps, the counter jumps to the latest
            // value and the action fires once.
            if (jcReceveur.GetStatic<int>("nbClics") > nbSimpleClics)
            {
                nbSimpleClics = jcReceveur.GetStatic<int>("nbClics");
                // A single click calls OnJump, a double click onDemiTour and a hold onPetard, so
                // AdvancedJump and PlayerExtras must sit on this GameObject.
                this.GetComponent<AdvancedJump>().OnJump();
            }
            if (jcReceveur.GetStatic<int>("nbDbleClics") > nbDbleClics)
            {
                nbDbleClics = jcReceveur.GetStatic<int>("nbDbleClics");
                this.GetComponent<PlayerExtras>().onDemiTour();
            }
            if (jcReceveur.GetStatic<int>("nbHold") > nbHoldClics)
            {
                nbHoldClics = jcReceveur.GetStatic<int>("nbHold");
                this.GetComponent<PlayerExtras>().onPetard();
            }
        }
    }

    public void grab()
    {
        if (jcReceveur != null)
        {
            jcReceveur.CallStatic("grabButtonActivity");
        }
    }

    public void connectToBoutonAvecAdresse()
    {
        
        string buttonIdLocal;
        try
        {
            buttonIdLocal = PlayerPrefs.GetString("flicButtonId");
        }
        catch
        {
            buttonIdLocal = String.Empty;
        }

        // Nothing is sent when no id has been saved.
        if(jcReceveur != null && !buttonIdLocal.Equals(String.Empty))
        {
            jcReceveur.CallStatic("connectToBoutonAvecAdresse", buttonIdLocal);
        }
    }

    public void flicGrabButton()
    {
        if (jcReceveur != null)
        {
            // The Java call is posted to the Android UI thread through runOnUiThread instead of
            // running on Unity's thread.
            playerActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    jcReceveur.CallStatic("grabButton");
                })
            );
        }
    }

    public void manualConnect()
    {
        if (jcReceveur != null)
        {
            playerActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                jcReceveur.CallStatic("manualConnect");
            }));
        }
    }

    void Update()
    {
        

    }

    public void OnDestroy()
    {
        // The button is disconnected first, then each Java reference that exists is disposed.
        if (jcReceveur != null)
        {
            jcReceveur.CallStatic("disconnectFromBouton");
        }
        if (playerActivityContext != null)
        {
            playerActivityContext.Dispose();
        }
        if (receveur != null)
        {
            receveur.Dispose();
        }
        if (jcReceveur != null)
        {
            jcReceveur.Dispose();
        }
        if (jcActivite != null)
        {
            jcActivite.Dispose();
        }
    }
}
