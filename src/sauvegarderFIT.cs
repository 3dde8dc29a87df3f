/*
 * Records the run once per second while the race clock runs and, when the player arrives, encodes
 * the samples into a FIT activity file. It then optionally starts the workout upload and sends the
 * file by mail or to Strava when online. If mail or Strava is not used, their end-of-game flags
 * are set instead, so the menu does not wait for them. resetFit clears the samples and the arrival
 * flag so a new run can record again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dynastream.Fit;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/*
Mémorisation dans un .fit à chaque seconde
*/
public class sauvegarderFIT : MonoBehaviour {
    private uint[] temps;
    private List<Enregistrement> activite;
    private Dynastream.Fit.DateTime timeCreated;
    private System.DateTime tempsEnCours;
    /// <summary>
    /// Latches true on arrival, which stops sampling and keeps the file from being saved more than
    /// once until resetFit.
    /// </summary>
    private bool arrive;

    private ANT_Mobile_Stride_HR _antStride;
    private Niveau _niveau;
    private StravaMailService _stravaMail;
    private PlayerExtras _playerExtras;
    private MainMenuControl _mainMenuControl;
    private Text _commentaireResult;

    // Use this for initialization
    void Start() {
        activite = new List<Enregistrement>();
        tempsEnCours = System.DateTime.Now;

        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        _antStride = GetComponent<ANT_Mobile_Stride_HR>();
        _stravaMail = GameObject.FindGameObjectWithTag("Player").GetComponent<StravaMailService>();
        _playerExtras = GetComponent<PlayerExtras>();
        _mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();
        _commentaireResult = GameObject.Find("CommentaireResults").GetComponent<Text>();
    }

    public void resetFit() {
        activite.Clear();
        arrive = false;
    }

    void FixedUpdate() {
        // Samples only once more than one second has passed since the last sample, since
        // tempsEnCours is reset to the sample time on each hit.
        if (System.DateTime.Now.CompareTo(tempsEnCours.AddSeconds(1)) > 0 && arrive == false && _niveau.ftemps_course > 0) {
            tempsEnCours = System.DateTime.Now;

            var speed = _antStride.valeurSpeed;
            // For stride types 5, 6, 8 and 9 the sensor value is converted to power and stored in
            // the speed slot.
            if(_antStride.strideType == 5 || _antStride.strideType == 6 || _antStride.strideType == 8 || _antStride.strideType == 9) {
                speed = Preferences.speedToPower(speed);
            }

            // The distance is stored divided by 3; for example, 300 stored here becomes 100 in the
            // file, or 250 in riding mode.
            Enregistrement e = new Enregistrement(new Dynastream.Fit.DateTime(tempsEnCours), _playerExtras.distanceParcourue/3, _antStride.valeurHR, speed);
            activite.Add(e);

        }
        // Needs a race time above 1, so an arrival flag seen right at the start is ignored.
        if (_playerExtras.arrive && arrive == false && _niveau.ftemps_course > 1) {

            arrive = true;
            _commentaireResult.text = "Saving .FIT file";
            EncodeMonitoringFile();
            // The workout upload starts for multiplayer games or the pro version, whether or not
            // the internet is reachable.
            if (RetainedUserPicksScript.Instance.multiplayerGame || Preferences.Instance.proVersion) {
                GameObject.Find("Interface").GetComponent<DataBaseManager>().startUploadWorkout();
            }
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                StravaMailService ssm = GetComponent<StravaMailService>();
                if (ssm.mail && Preferences.Instance.userLoggedIn) {
                    _commentaireResult.text = "Sending .FIT file per mail";
                    ssm.sendEmail();
                } else {
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.mailSend = true;
                }
                if (ssm.strava && Preferences.Instance.userLoggedIn) {
                    _commentaireResult.text = "Uploading to Strava";
                    ssm.stravaUpload();
                } else {
                    _mainMenuControl.temoinFinJeu.stravaUpload = true;
                }
            } else {
                // Offline, stravaDone is set to 1 on the Player-tagged object's service.
                _stravaMail.infoInternetNotReachable();
                _stravaMail.stravaDone = 1;
            }
        }
    }

    public void EncodeMonitoringFile()
    {
        Enregistrement[] enregistrements = activite.ToArray();

        Dynastream.Fit.DateTime dt;
        System.DateTime maintenant = System.DateTime.Now;
        // Uses a fixed name under persistentDataPath; FileMode.Create overwrites the previous
        // run's file.
        string filename = (Application.persistentDataPath + "/Activity1.fit");
        FileStream fitDest = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

        Dynastream.Fit.Encode encode = new Dynastream.Fit.Encode();
        encode.Open(fitDest);

        if (enregistrements.Length > 0) {
            dt = enregistrements[0].dtime;
        } else {
            // With no samples, dt falls back to one hour before now.
            dt = new Dynastream.Fit.DateTime(new Dynastream.Fit.DateTime(maintenant).GetTimeStamp() - 3600);
        }

        // Generate necessary FIT messages 
        FileIdMesg fileIdMesg = new FileIdMesg();
        fileIdMesg.SetManufacturer(Manufacturer.Dynastream);
        fileIdMesg.SetProduct(22);
        fileIdMesg.SetType(Dynastream.Fit.File.Activity);
        fileIdMesg.SetSerialNumber(1234);

        encode.Write(fileIdMesg);

        SessionMesg sessionMesg = new SessionMesg();
        if (Preferences.Instance.ridingMode) {
            sessionMesg.SetSport(Sport.Cycling);
        } else {
            sessionMesg.SetSport(Sport.Running);
        }

        encode.Write(sessionMesg);


        // A new message for each record, so a heart rate left unset is not carried over from the
        // previous record.
        for (uint i = 0; i < enregistrements.Length; ++i) {
            RecordMesg recordMesg = new RecordMesg();
            recordMesg.SetTimestamp(enregistrements[i].dtime);
            if (Preferences.Instance.ridingMode) {
                recordMesg.SetDistance(enregistrements[i].distance * 2.5f);
            } else {
                recordMesg.SetDistance(enregistrements[i].distance);
            }
            // Heart rate is written only when HRActive is 1 in PlayerPrefs and the reading is
            // above 1.
            if(PlayerPrefs.GetInt("HRActive", 0) == 1 && enregistrements[i].frequenceCardiaque > 1) {
                recordMesg.SetHeartRate((Byte)enregistrements[i].frequenceCardiaque);
            }
            if (_antStride.strideType == 5 || _antStride.strideType == 6 || _antStride.strideType == 8 || _antStride.strideType == 9) {
                // Convert.ToUInt16 rounds to the nearest integer, for example 212.6 becomes 213,
                // and throws for negative values or values above 65535.
                recordMesg.SetPower(Convert.ToUInt16(enregistrements[i].speed));
            }
            encode.Write(recordMesg);
        }
        // The encoder is closed before the stream.
        encode.Close();
        fitDest.Close();
    }
}
