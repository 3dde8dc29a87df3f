/*
 * Sends the local player's profile and the result of a finished race to a web service as encrypted
 * JSON, using coroutines that run on this component. Both uploads follow the same path. They
 * gather values from Preferences, the tagged Player object and the level objects, serialize them
 * with JsonUtility and encrypt the text. The Base64 cipher text and the plain text length are
 * wrapped in a second JSON object, which is sent with the stored user token as the Authorization
 * header. Errors and server messages go to the MainMenuControl on the same GameObject, and
 * FixedUpdate resets the workout flags once an upload ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Dynastream.Fit;
using SimpleJSON;
using easy;


public class DataBaseManager : MonoBehaviour
{
    /// <summary>
    /// Set by uploadWorkout when an upload starts; FixedUpdate clears it again once
    /// workoutUploadTraite has gone false.
    /// </summary>
    public bool wantToUploadWorkout;
    /// <summary>
    /// Starts true and stays true while a workout upload runs; uploadWorkout sets it false only
    /// after the response is handled, which is what lets FixedUpdate reset both flags.
    /// </summary>
    public bool workoutUploadTraite;
    /// <summary>
    /// Set by majPlayerInfo after its one second wait, just before it builds the request.
    /// </summary>
    public bool wantToUpdatePlayer;
    // Use this for initialization
    void Start ()
    {
        wantToUploadWorkout = false;
        workoutUploadTraite = true;
        wantToUpdatePlayer = false;
        
    }

    /// <summary>
    /// The coroutine must be started on this MonoBehaviour to run, so callers use this wrapper
    /// instead of calling majPlayerInfo directly.
    /// </summary>
    public void startMAJPlayerInfo()
    {
        StartCoroutine(majPlayerInfo());
    }

    public IEnumerator majPlayerInfo()
    {
        yield return new WaitForSeconds(1.0f);
        wantToUpdatePlayer = true;
        JSONPlayer monNode = new JSONPlayer();
        monNode.id = Preferences.Instance.tordalorUserId;
        // The fitness level is derived from the player's final race time through
        // Preferences.niveauJoueurEquivalent.
        monNode.fitness_level = Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);
        bool first = false;
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().classementFinal == 1)
        {
            first = true;
        }
        // Points are filled in only for multiplayer races or the pro version; otherwise nb_points
        // keeps its field default. The x position is divided by 2000 before scoring, so a player
        // at x = 5000 passes 2.5, and first is true only when classementFinal is 1.
        if (RetainedUserPicksScript.Instance.multiplayerGame || Preferences.Instance.proVersion)
        {
            monNode.nb_points = GameObject.Find("Parametres").GetComponent<NiveauGoogle>().retourneNbPoints(GameObject.FindGameObjectWithTag("Player").transform.position.x / 2000f, first, GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().nbImpactPetard);
        }
        monNode.frog_unlocked = Preferences.Instance.frogUnlocked;
        monNode.pig_unlocked = Preferences.Instance.pigUnlocked;
        monNode.horse_unlocked = Preferences.Instance.horseUnlocked;
        // The casts truncate the running totals to whole numbers, so 1234.9 is sent as 1234.
        monNode.total_distance = (int)Preferences.Instance.dstParcourue;
        monNode.time_played = (int)Preferences.Instance.timePlayed;
        monNode.bombs_number = Preferences.Instance.nbBombes;
        monNode.coins_number = Preferences.Instance.nbPieces;
        string postData = JsonUtility.ToJson(monNode);
        byte[] encodedPostData = Crypto.encrypt(postData, "ENCRYPTION_KEY_PLACEHOLDER");
        JSONEncrypted monNodeEncrypted = new JSONEncrypted();
        monNodeEncrypted.encrypted_data = Convert.ToBase64String(encodedPostData);
        // length is the character count of the plain JSON text, not the byte count of the cipher
        // text.
        monNodeEncrypted.length = postData.Length;
        string post_data_encrypted = JsonUtility.ToJson(monNodeEncrypted);
        byte[] bytes_encrypted = System.Text.Encoding.UTF8.GetBytes(post_data_encrypted);

        UnityWebRequest www = UnityWebRequest.Put("https://game-server.example/api/users", bytes_encrypted);
        www.method = "PUT";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
        yield return www.SendWebRequest();
        // The reply is parsed before the error check, but the parsed node is only read in the
        // success branch.
        JSONNode monNodeJ = JSON.Parse(www.downloadHandler.text);
        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
        }
        else
        {
            // A message field in the reply is treated as a server side error and shown to the
            // player; without one the save counts as done.
            if(monNodeJ["message"] != null)
            {
                GetComponent<MainMenuControl>().afficherInGameInfo((string)monNodeJ["message"]);
            }
            else
            {
                Debug.Log("Player data saved");
            }
           
        }
        // The coroutine ends here whether or not the save worked, after the request's native
        // resources are released.
        www.Dispose();
    }

    public void startUploadWorkout()
    {
        StartCoroutine(uploadWorkout());
    }

    public IEnumerator uploadWorkout()
    {
        
        // Both flags are set before the first yield, so FixedUpdate leaves them alone until the
        // request has finished.
        wantToUploadWorkout = true;
        workoutUploadTraite = true;
        JSONWorkout monNode = new JSONWorkout();
        Niveau niv = GameObject.Find("Parametres").GetComponent<Niveau>();
        GameObject playerL = GameObject.FindGameObjectWithTag("Player");
        // A multiplayer workout is identified by the Photon room name and counts the players that
        // loaded; a solo workout uses the id Off with one player.
        if (RetainedUserPicksScript.Instance.multiplayerGame)
        {
            monNode.id_workout = PhotonNetwork.room.Name;
            monNode.nb_players = GameObject.Find("PUNManager").GetComponent<PUNMultiplayerManager>().loadedPlayers;
        }
        else
        {
            monNode.id_workout = "Off";
            monNode.nb_players = 1;
        }
        monNode.id_player = Preferences.Instance.tordalorUserId;
        monNode.id_level = niv.numero;
        monNode.time = playerL.GetComponent<PlayerExtras>().ftempsFinal;
        // Rank starts at 1 and grows by one for each finished racer with a NetworkPlayer component
        // whose final time is strictly lower than the local player's. For example, two faster
        // networked racers and one that tied give rg = 3. The loop bound comes from tempsFinaux
        // while entries are read from TableauJoueur, so TableauJoueur must hold at least that many
        // entries; the local entry is found with its 1-based number.
        int rg = 1;
        for (int a = 0; a < niv.tempsFinaux.Length; a++)
        {
            if (niv.TableauJoueur[a].arrive)
            {
                if(niv.TableauJoueur[a].ftempsFinal < niv.TableauJoueur[playerL.GetComponent<PlayerExtras>().number - 1].ftempsFinal)
                {
                    if (niv.TableauJoueur[a].GetComponent<NetworkPlayer>() != null)
                    {
                        rg++;
                    }
                }
                
            }
        }
        monNode.rank = rg;
        // When moonRunTrouve is set the device code sent is -4; otherwise the stride sensor's
        // strideType is sent as is.
        if (playerL.GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve)
        {
            monNode.device_used = -4;
        }
        else
        {
            monNode.device_used = playerL.GetComponent<ANT_Mobile_Stride_HR>().strideType;
        }
        monNode.nb_players_touched = playerL.GetComponent<PlayerExtras>().nbImpactPetard;
        // Same points formula as majPlayerInfo, with first taken from the rank computed above.
        monNode.nb_points = GameObject.Find("Parametres").GetComponent<NiveauGoogle>().retourneNbPoints(playerL.transform.position.x / 2000f, monNode.rank==1, playerL.GetComponent<PlayerExtras>().nbImpactPetard);
        // Hurdle contacts are read from the level's joueurLocal rather than from the tagged Player
        // object.
        monNode.nb_hurdle_contacts = niv.joueurLocal.GetComponent<PlayerExtras>().nbContactHaie;
        monNode.fitness_level = Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);
        string postData = JsonUtility.ToJson(monNode);
        byte[] encodedPostData = Crypto.encrypt(postData, "ENCRYPTION_KEY_PLACEHOLDER");

        JSONEncrypted monNodeEncrypted = new JSONEncrypted();
        monNodeEncrypted.encrypted_data = Convert.ToBase64String(encodedPostData);
        monNodeEncrypted.length = postData.Length;
        string post_data_encrypted = JsonUtility.ToJson(monNodeEncrypted);
        byte[] bytes_encrypted = System.Text.Encoding.UTF8.GetBytes(post_data_encrypted);
 
        // UnityWebRequest.Put builds a request whose body is the raw byte array; switching the
        // method to POST keeps that raw body instead of form encoding it.
        UnityWebRequest www = UnityWebRequest.Put("https://game-server.example/api/workouts", bytes_encrypted);
        www.method = "POST";
        www.SetRequestHeader("Content-Type", "application/json");
        www.SetRequestHeader("Authorization", Preferences.Instance.tordalorUserToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError)
        {
            GetComponent<MainMenuControl>().afficherInGameInfo(www.error);
            Debug.Log("Error workout upload : " + www.error);
        }
        else
        {
            // On success the reply is inspected only when a download handler exists; a message
            // field is logged as a workout error.
            if(www.downloadHandler != null)
            {
                JSONNode MessageJ = JSON.Parse(www.downloadHandler.text);
                if (MessageJ["message"] != null)
                {
                    Debug.Log("Workout error : " +(string)MessageJ["message"]);
                }
                else
                {
                    Debug.Log("Workout data saved");
                }
            }
            
        }
        www.Dispose();
        // Cleared last, after Dispose, so FixedUpdate resets the flags only once the whole request
        // is over.
        workoutUploadTraite = false;
    }

    

    /// <summary>
    /// Completes the handshake: on the next fixed step after uploadWorkout finishes, the request
    /// flag is cleared and workoutUploadTraite goes back to true, the same state Start sets.
    /// </summary>
    void FixedUpdate ()
    {
        if(wantToUploadWorkout && !workoutUploadTraite)
        {
            wantToUploadWorkout = false;
            workoutUploadTraite = true;
        }
	}

   
}
