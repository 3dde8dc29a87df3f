/*
 * Pairing screen for the same Java button manager: it creates the manager with an empty id and
 * watches for a found button. On each fixed step while the Java boutonTrouve flag is above zero,
 * the found id and name go into t1 and t2 and the manager is asked to save the button. Click
 * counters are only tracked here and trigger no game actions. When the sensor uses BLE, grab
 * checks the location permission before opening the Java pairing activity.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SA.Android.Manifest;
using SA.Android.App;
using SA.Android.Widget;
using SA.Android.Content.Pm;
using SA.Android.SupportV4.App;

public class FlicSearch : MonoBehaviour
{
    private AndroidJavaClass jcReceveur;
    private AndroidJavaObject receveur;
    private AndroidJavaClass jcActivite;
    private AndroidJavaRunnable javaRunnable;
    private AndroidJavaObject playerActivityContext;
    public int nbSimpleClics;
    public int nbDbleClics;
    public int nbHoldClics;
    public InputField t1;
    public Text t2;
    public int boutonTrouve;
    public string idButton = "00:11:22:33:44:55";
    public string nomBouton = string.Empty;

    // Use this for initialization
    void Start()
    {
        // Starts empty so the manager instance is created without a known button.
        idButton = string.Empty;
        nbSimpleClics = 0;
        nbDbleClics = 0;
        nbHoldClics = 0;
        if (receveur == null)
        {
            using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            // Reference to the Java activity class, released in OnDestroy.
            jcActivite = new UnityEngine.AndroidJavaClass("com.tordalor.bike.flicbuttonservice.ButtonManagerActivity");
            jcReceveur = new AndroidJavaClass("com.tordalor.bike.flicbuttonservice.FlicManageur");
            jcReceveur.CallStatic("createInstance", idButton);
            receveur = jcReceveur.GetStatic<AndroidJavaObject>("instance");
            receveur.Call("setContext", playerActivityContext);
            nbSimpleClics = jcReceveur.GetStatic<int>("nbClics");
            nbDbleClics = jcReceveur.GetStatic<int>("nbDbleClics");
            nbHoldClics = jcReceveur.GetStatic<int>("nbHold");
            // Initial snapshot of the Java state; FixedUpdate compares later Java values against
            // these counters.
            boutonTrouve = jcReceveur.GetStatic<int>("boutonTrouve");
            idButton = jcReceveur.GetStatic<String>("buttonId");
        }
    }

    void FixedUpdate()
    {
        if (jcReceveur != null && receveur != null)
        {
            // This block runs on every fixed step for as long as the flag stays above zero, so the
            // field updates and the boutonSauvegarde call repeat each step.
            if (jcReceveur.GetStatic<int>("boutonTrouve") > 0)
            {
                string idNew = jcReceveur.GetStatic<String>("buttonId");
                string nameNew = jcReceveur.GetStatic<String>("nomBouton");
                t1.text = idNew;
                idButton = idNew;
                nomBouton = nameNew;
                t2.text = nameNew;
                receveur.Call("boutonSauvegarde");
                Debug.Log("Clic flic");
            }

            // The counters are kept in step with the Java side but trigger nothing on this screen.
            if (jcReceveur.GetStatic<int>("nbClics") > nbSimpleClics)
            {
                nbSimpleClics = jcReceveur.GetStatic<int>("nbClics");
            }
            if (jcReceveur.GetStatic<int>("nbDbleClics") > nbDbleClics)
            {
                nbDbleClics = jcReceveur.GetStatic<int>("nbDbleClics");
            }
            if (jcReceveur.GetStatic<int>("nbHold") > nbHoldClics)
            {
                nbHoldClics = jcReceveur.GetStatic<int>("nbHold");
            }
        }
    }

    public void grab()
    {
        // Without BLE no permission is checked; with BLE the coarse location permission must be
        // granted first, otherwise NavigationMenuPrincipal on the Interface object is asked to
        // request it.
        if (!Preferences.sensorUtiliseBle() || AN_ActivityCompat.CheckSelfPermission(AMM_ManifestPermission.ACCESS_COARSE_LOCATION).Equals(AN_PackageManager.PermissionState.Granted))
        {
            if (jcReceveur != null)
            {
                jcReceveur.CallStatic("grabButtonActivity");
            }
        }
        else
        {
            GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().askForLocationPermission();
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
        if (jcReceveur != null && !buttonIdLocal.Equals(String.Empty))
        {
            jcReceveur.CallStatic("connectToBoutonAvecAdresse", buttonIdLocal);
        }
    }

    public void flicGrabButton()
    {
        if (jcReceveur != null)
        {
            // Posted to the Android UI thread through runOnUiThread.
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
        // Here jcActivite is set in Start, so after disconnecting all four Java references are
        // disposed.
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
