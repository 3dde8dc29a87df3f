/*
 * Shows the current workout target, a countdown to the next step, and a colored band comparing
 * measured power with that target. The target is a multiple of FTP, shown in watts or km/h. Start
 * parses the chosen workout string into parallel time and factor arrays and shows step 0.
 * FixedUpdate moves to the next step whenever the race clock from Niveau passes
 * prochainChangementConsigne, and announces the new step through MainMenuControl. UpdateIndicator
 * runs every 0.3 s: it first finds the sensor component on the Player object, then redraws the
 * text and color. Sensor type 7 counts as undefined, so FixedUpdate redoes the setup once the
 * sensor reports another type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrainingIndicator : MonoBehaviour
{
    public Image fondPuissance;
    public Text consigneText;

    public Text tempsText;


    private Color bleu;
    private Color vert;

    private Color gris;
    private Color orange;

    private Color rouge;

    /// <summary>
    /// Becomes true once a sensor type other than 7 is known, either from PlayerPrefs in Start or
    /// from the live sensor in FixedUpdate; after that the setup block in FixedUpdate does not run
    /// again.
    /// </summary>
    private bool typeCapteurDefini = false;
    private int typeCapteur;

    /// <summary>
    /// Current target already scaled by FTP, which majConsigne shows directly as watts or converts
    /// to speed.
    /// </summary>
    public float consigne;

    public int indiceConsigneEnCours;

    /// <summary>
    /// Chooses between showing the target in watts and in km/h, taken from
    /// Preferences.estAvecPuissance for the sensor type.
    /// </summary>
    public bool estAvecPuissance;
    public Image fondIndicateur;


    private ANT_Mobile_Stride_HR _antStride;
    private MainMenuControl _mainMenuControl;

    private Niveau _niveau;


    /// <summary>
    /// Holds one workout per entry, selected by Preferences.Instance.entrainementChoisi. Each entry
    /// is comma-separated pairs: first the elapsed race time in seconds at which a step starts,
    /// then that step's target as a multiple of FTP. The values are parsed with the invariant
    /// culture, so the decimal separator is a dot.
    /// </summary>
    private String[] tableauEntrainement = new String[]
    {
        // Start
        "0,0.5",
        // Recovery 1
        "0,0.65",
        // Recovery 2
        "0,0.83",
        // Endurance
        "0,1.0",
        // Tempo
        "0,1.11",
        // Threshold
        "0,1.6",
        // VO2 Max
        "0,2.7",
        // Interval 1
        "0,0.65,3,0.83,6,1.0,9,1.11,12,1.6,15,2.5,20,2.7,30,0",
        // Interval 2
        "0,0.7,10,0.85,30,0",
        // Fartlek 1-1
        "0,1.11,90,2.7,105,1.11",
        // 5 x VO2 1-1
        "0,1.66",
        // 6 x 4 Tempo
        "0,1.44",
        // Fartlek 1-4
        "0,1.11,60,1.25,120,1.6,240,1.11",
        // Pyra: 2 1/2 3 4 3 2 1/2
        "0,0.83,30,1.95,50,0.83,80,1.95,100,0.83,130,1.95,150,0.83,180,1.95,200,0.83,230,1.95,250,0.83,280,1.95,300,0.83,330,1.95,350,0.83",
        // 6 x Tempo
        "0,1.25",
        // 10 x VO2 1-1
        "0,1.11,60,1.15,120,0.9,150,1.5,210,0.8,270,1.5,330,0.8,390,1.5,450,0.8,510,1.5,580,0.8",
        // Pyra 2 1/2 3 4 3 2 1/2 * 2
        "0,0.83,30,1.95,50,0.83,80,1.95,100,0.83,130,1.95,150,0.83,180,1.95,200,0.83,230,1.95,250,0.83,280,0.83,300,1.95,320,0.83,350,1.95,370,0.83,400,1.95,420,0.83,450,1.95,470,0.83,500,1.95,520,0.83",
        // 10 min Z 4
        "0,0.62,900,0.78,960,0.62,1020,0.78,1080,0.62,1140,0.78,1200,0.62,1260,0.78,1320,0.62,1380,0.68,1680,1.45,1800,0.65,1920,1.45,2040,0.65,2160,1.45,2280,0.65,2400,1.45,2520,0.65,2640,1.45,2760,0.65,2880,1.45,3000,0.65,3600,1.35,3960,0.65,4600,0",
        // 4 x Anaerobiq
        "0,2.5",
        // Speedplay 1
        "0,1.6",
        // Speedplay 2
        "0,1.44",
        // Speedplay 3
        "0,1.25",
        // Speedplay 3
        "0,1.11",
        // Speedplay 4
        "0,1.0",
        // Speedplay 5
        "0,0.9",
        // Speedplay 6
        "0,0.83",
        // 5 x 1/2 Soaked
        "0,0.5,300,0.6,600,0.8,800,1.1,850,0.7,1000,1.4,1020,0.6,1060,1.4,1080,0.6,1120,1.4,1140,0.6,1180,1.4,1200,0.6,1240,1.4,1260,0.6,1560,1.4,1580,0.6,1620,1.4,1640,0.6,1680,1.4,1720,0.6,1760,1.4,1800,0.6,1840,1.4,1860,0.6,2500,0",
        // Rolls
        "0,0.4,960,0.5,1260,0.6,1560,0.75,1740,0.5,2700,0",
        // 10 min Recup
        "0,0.6,600,1.05,690,0.6,900,1.15,1080,0.6,1260,1.15,1440,0.6,1520,1.15,1700,0.6,2600,0",
        // 4 x 12 min Z 3 r 3 Z 2
        "0,0.6,600,1.05,690,0.6,900,1.28,990,0.6,1110,1.28,1200,0.6,1320,1.28,1410,0.6,1530,1.28,1650,0.6,1770,1.28,1860,0.6,2040,1.0,2100,0.6,2700,0",
        // 3 x 7 min VO2 3 min Z 3
        "0,0.6,600,1.4,630,0.6,660,1.4,690,0.6,720,1.4,750,0.6,780,1.4,810,0.6,840,1.4,870,0.6,900,1.4,930,0.6,960,1.4,990,0.6,1020,1.4,1050,0.6,1080,1.4,1110,0.6,1140,1.4,1170,0.6,1700,1.4,1730,0.6,1760,1.4,1790,0.6,1820,1.4,1850,0.6,1880,1.4,1910,0.6,1940,1.4,1970,0.6,2700,0",
        // 6 x Sprints
        "0,0.6,600,1.2,660,0.6,720,1.8,730,0.6,780,1.8,790,0.6,840,1.8,850,0.6,900,1.8,910,0.6,960,1.8,970,0.6,1020,1.8,1030,0.6,1080,1.8,1090,0.6,1140,1.8,1150,0.6,1200,1.8,1210,0.6,1260,1.8,1270,0.6,1320,1.8,1330,0.6,1380,1.8,1390,0.6,1440,1.8,1450,0.6,1500,1.8,1510,0.6,1560,1.8,1570,0.6,1620,1.8,1630,0.6,1680,1.8,1690,0.6,1740,1.8,1750,0.6,1800,1.8,1810,0.6,1860,1.8,1870,0.6,2700,0",
        // Anara
        "0,0.4,960,0.5,1260,0.6,1560,0.75,1740,0.4,1860,0.5,2160,0.6,2460,0.75,2640,0.5,3600,0",
        // Evo1
        "0,0.6,600,0.9,1500,0.6,2100,0.9,3000,0.75,3600,0.6,4200,0",
        // Evo2
        "0,0.6,600,0.9,2100,0.6,3300,0",
        // Evo3
        "0,0.6,600,0.95,900,0.6,1200,1.13,1320,0.6,1440,1.13,1660,0.6,1780,1.13,1900,0.6,2020,1.13,2140,0.6,2260,0.6,2660,0.95,2960,0.6,3600,0",
        // Evo4
        "0,0.6,600,1,1200,0.6,1800,1,2100,0.6,2700,0",
        // Evo5
        "0,0.6,600,0.82,800,0.85,1000,0.88,1200,0.76,1400,0.79,1600,0.82,1800,0.85,2000,0.88,2200,0.86,2400,0.84,2600,0.82,2800,0.8,3000,0.78,3200,0.88,3400,0.78,3600,0.88,3800,0.78,4000,0.88,4200,0.6,4800,0",
        // Evo6
        "0,0.6,900,1.35,1020,0.6,1140,1.35,1260,0.6,1380,1.35,1500,0.6,1620,1.35,1740,0.6,1860,1.35,1980,0.6,2100,1.35,2220,0.6,2340,1.35,2460,0.6,2580,1.35,2600,0.6,3200,1.45,3260,0.6,3380,1.45,3440,0.6,3560,1.45,3620,0.6,4520,0",
        // Evo7
        "0,0.6,900,0.85,960,0.6,1020,0.85,1080,0.6,1140,0.85,1200,0.6,1260,0.85,1320,0.6,1380,0.85,1440,0.7,1740,1.05,1980,2,2010,0.6,2370,1.05,2610,2,2640,0.6,3000,1.05,3240,2,3270,0.6,3630,1.05,3870,2,3900,0.6,4260,1.05,4500,2,4530,0.6,5220,0",
        ""
    };


    /// <summary>
    /// Start time of each step, in the same order as tableauConsignes; index i of both arrays
    /// describes one step.
    /// </summary>
    public float[] tableauTemps;

    public float[] tableauConsignes;


    /// <summary>
    /// Race time after which FixedUpdate advances to the next step; initialiseConsigne sets it to
    /// tableauTemps[1]. A one-step workout keeps this initial value but never advances, because no
    /// next step exists.
    /// </summary>
    public float prochainChangementConsigne = -15;

    /// <summary>
    /// FTP that consigne is currently scaled by, kept so that updateFTP can rescale in proportion.
    /// </summary>
    public float initialFTP = 1.0f;

    /// <summary>
    /// Rescales the current target by the ratio of new to old FTP, e.g. consigne 200 with
    /// initialFTP 250 and nouvelle_FTP 300 gives 200 * 300 / 250 = 240. Only the current step
    /// changes; later steps are computed in FixedUpdate from the stored FTP preference.
    /// </summary>
    public void updateFTP(float nouvelle_FTP)
    {
        this.consigne = this.consigne * nouvelle_FTP / initialFTP;
        initialFTP = nouvelle_FTP;
    }

    // Start is called before the first frame update
    void Start()
    {
        initialFTP = PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);

        bleu = new Color(0.0f, 0.0f, 1.0f);
        vert = new Color(0.0f, 1f, 0.0f);

        gris = new Color(0.5f, 0.5f, 0.5f);
        orange = new Color(0.8f, 0.4f, 0f);

        rouge = new Color(1f, 0.0f, 0.0f);
        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
        _mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();

        // Training mode switched off in preferences hides the indicator; the default of 1 keeps it
        // on.
        if (PlayerPrefs.GetInt("isTrainingModeOn", 1) == 0)
        {
            gameObject.SetActive(false);
        }

        fondIndicateur = GetComponent<Image>();

        if (fondIndicateur != null)
        {
            // Keeps the background's own RGB color but forces 60% opacity.
            fondIndicateur.color = new Color(fondIndicateur.color.r, fondIndicateur.color.g, fondIndicateur.color.b, 0.6f);
        }

        consigne = retourneConsigne() * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
        // 7 is the default and is treated as "type not yet known"; FixedUpdate takes the real type
        // from the sensor later.
        typeCapteur = PlayerPrefs.GetInt("strideType", 7);
        if (PlayerPrefs.GetInt("strideType", 7) != 7)
        {
            typeCapteurDefini = true;
        }

        estAvecPuissance = Preferences.estAvecPuissance(PlayerPrefs.GetInt("strideType", 7));

        majConsigne(retourneConsigne() * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue),
            PlayerPrefs.GetInt("strideType", 7));

        // Example: "0,0.7,10,0.85,30,0" splits into six tokens, so tableauTemps = {0, 10, 30} and
        // tableauConsignes = {0.7, 0.85, 0}. With an odd token count, the integer division and the
        // loop bound drop the last unpaired token.
        string[] Ntableau = tableauEntrainement[Preferences.Instance.entrainementChoisi].Split(new char[] { ',' }, 500);

        tableauTemps = new float[Ntableau.Length / 2];
        tableauConsignes = new float[Ntableau.Length / 2];

        for (int i = 0; i < Ntableau.Length - 1; i += 2)
        {
            tableauTemps[i / 2] = float.Parse(Ntableau[i], System.Globalization.CultureInfo.InvariantCulture);
            tableauConsignes[i / 2] = float.Parse(Ntableau[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        }

        // Shows step 0 and arms the first change time; it must come after the parsing above,
        // because it reads both arrays.
        initialiseConsigne(0.0f);

        // Appel de la fonction UpdateIndicator toutes les 0.3 secondes
        InvokeRepeating("UpdateIndicator", 0.0f, 0.3f);
    }

    /// <summary>
    /// Maps the race distance string to a per-distance FTP multiple from Preferences, falling back
    /// to 1.44 for any other distance. Start and FixedUpdate use it only for a first display, which
    /// initialiseConsigne then replaces with the workout's own step.
    /// </summary>
    private float retourneConsigne()
    {
        string distanceEpreuve = Preferences.Instance.levelDistance;
        switch (distanceEpreuve)
        {
            case "100":
                return Preferences.TRAINING_INDICATOR_100;
            case "400":
                return Preferences.TRAINING_INDICATOR_400;
            case "1000":
                return Preferences.TRAINING_INDICATOR_1000;
            case "2000":
                return Preferences.TRAINING_INDICATOR_2000;
            case "5000":
                return Preferences.TRAINING_INDICATOR_5000;
            case "10000":
                return Preferences.TRAINING_INDICATOR_10000;
            case "21097":
                return Preferences.TRAINING_INDICATOR_21;
            case "42195":
                return Preferences.TRAINING_INDICATOR_42;
        }

        return 1.44f;
    }



    /// <summary>
    /// Redraws the target and the seconds left until the next step. The countdown is
    /// floor(prochainChangementConsigne - race time), clamped at 0; e.g. 30 - 12.4 gives 17 s.
    /// Watts are floored. Speed is floored to one decimal, and a string shorter than three
    /// characters, such as "12", is padded to "12.0".
    /// </summary>
    private void majConsigne(float consigneAAppliquer, int strideType)
    {
        float consignePourAffichage;
        float tempsAAfficher = GameObject.Find("Parametres").GetComponent<Niveau>().ftemps_course;

        if (prochainChangementConsigne - tempsAAfficher > 0)
        {
            tempsAAfficher = Mathf.Floor(prochainChangementConsigne - tempsAAfficher);
        }
        else
        {
            tempsAAfficher = 0;
        }

        if (estAvecPuissance)
        {
            consignePourAffichage = Mathf.Floor(consigneAAppliquer);
            consigneText.text = consignePourAffichage.ToString() + " W";
        }
        else
        {
            consignePourAffichage = Mathf.Floor(Preferences.powerToSpeed(consigneAAppliquer) * 10.0f) / 10.0f;
            if (consignePourAffichage.ToString().Length < 3)
            {
                consigneText.text = consignePourAffichage.ToString() + ".0";
            }
            else
            {
                consigneText.text = consignePourAffichage.ToString();
            }
        }

        tempsText.text = tempsAAfficher.ToString() + " s";
    }


    /// <summary>
    /// Resets to step 0, with its target scaled by the stored FTP, and shows it; the next change
    /// time is set only when a second step exists.
    /// </summary>
    private void initialiseConsigne(float tps)
    {
        if (tableauConsignes.Length > 0)
        {
            indiceConsigneEnCours = 0;
            consigne = tableauConsignes[0] * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
            majConsigne(consigne, typeCapteur);
            if (tableauConsignes.Length > 1)
            {
                prochainChangementConsigne = tableauTemps[1];
            }
        }
    }


    /// <summary>
    /// Until the sensor component is found on the Player-tagged object, each call only retries that
    /// lookup. After that, it redraws the text and colors fondPuissance by measured/target power:
    /// below 0.85 blue, below 0.95 green, below 1.05 gray, below 1.15 orange, and from 1.15 up red.
    /// Example: a 200 W target with 180 W measured gives 0.9, so green.
    /// </summary>
    private void UpdateIndicator()
    {
        if (!object.ReferenceEquals(_antStride, null))
        {
            majConsigne(consigne, typeCapteur);

            float puissanceMesuree = Preferences.speedToPower(_antStride.valeurSpeed);
            // With a target of 0, as after a final factor of 0, a positive power gives an infinite
            // ratio and so red. Zero power gives NaN, which matches no band and leaves the color
            // as it was.
            float rapportConsigne = puissanceMesuree / consigne;
            if (rapportConsigne < 0.85f)
            {
                fondPuissance.color = bleu;
            }

            if (rapportConsigne >= 0.85f && rapportConsigne < 0.95f)
            {
                fondPuissance.color = vert;
            }

            if (rapportConsigne >= 0.95f && rapportConsigne < 1.05f)
            {
                fondPuissance.color = gris;
            }

            if (rapportConsigne >= 1.05 && rapportConsigne < 1.15f)
            {
                fondPuissance.color = orange;
            }

            if (rapportConsigne >= 1.15f)
            {
                fondPuissance.color = rouge;
            }
        }
        else if (GameObject.FindGameObjectWithTag("Player") != null)
        {
            _antStride = GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>();
        }
    }

    void FixedUpdate()
    {
        // Vérification du type de capteur et premier calcul de la consigne... en cas d'erreur, cela le refera au fur et à mesure
        if (!object.ReferenceEquals(_antStride, null))
        {
            // Runs once: when the sensor first reports a real type, it switches watts/speed mode
            // and restarts the schedule from step 0 with that type.
            if (!typeCapteurDefini && _antStride.strideType != 7)
            {
                estAvecPuissance = Preferences.estAvecPuissance(_antStride.strideType);
                typeCapteurDefini = true;
                majConsigne(retourneConsigne() * PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue),
                    _antStride.strideType);
                typeCapteur = _antStride.strideType;
                initialiseConsigne(_niveau.ftemps_course);
            }
        }

        // Update des valeurs de consignes
        if (!object.ReferenceEquals(_niveau, null))
        {
            float tempsAtteint = _niveau.ftemps_course;
            // Advances at most one step per FixedUpdate, and only while a later step exists, so
            // the last step stays in force once reached.
            if (tempsAtteint > prochainChangementConsigne && indiceConsigneEnCours + 1 < tableauConsignes.Length)
            {
                consigne = tableauConsignes[indiceConsigneEnCours + 1] *
                           PlayerPrefs.GetFloat("FTPValue", Preferences.FTPDefaultValue);
                indiceConsigneEnCours++;
                majConsigne(consigne, typeCapteur);
                if (indiceConsigneEnCours + 1 < tableauTemps.Length)
                {
                    String consigneAAfficher;

                    if (estAvecPuissance)
                    {
                        consigneAAfficher = Mathf.Floor(consigne) + "W ";
                    }
                    else
                    {
                        consigneAAfficher = Mathf.Floor(Preferences.powerToSpeed(consigne) * 10.0f) / 10.0f +
                                            " km/h ";
                    }
                    // Announces the new target with its duration, which is the gap to the next
                    // start time; e.g. times {0, 10, 30} at step 1 read "...for 20s".
                    _mainMenuControl.afficherInGameInfo(consigneAAfficher + "for " +
                                  (tableauTemps[indiceConsigneEnCours + 1] - tableauTemps[indiceConsigneEnCours])
                                  .ToString() + "s", 3.0f);
                    prochainChangementConsigne = tableauTemps[indiceConsigneEnCours + 1];
                }
                else if (indiceConsigneEnCours > 0)
                {
                    // Reached when the last step has just become current. It appears once, because
                    // the advance condition above fails on every later call.
                    _mainMenuControl.afficherInGameInfo("End of training session...\n Cool down and recover till the finish line!", 3.0f);
                }
            }
        }
    }
}
