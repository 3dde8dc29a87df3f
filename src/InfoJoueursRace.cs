/*
 * Drives the local player's race HUD and the progress bubbles. Update finds the HUD texts and the
 * battery image by name, caches the object tagged "Player" with its PlayerExtras, MoveOnPath3 and
 * CharacterController, and then refreshes kcal, bombs, money, drafting, endurance, time, distance,
 * speed, rank and slope. FixedUpdate adds up kcal from the path follower's speed. OnGUI shows the
 * ranking panel, the sensor and tutorial hints, and slides each racer's bubble between the start
 * and end bubble x positions. Start must run first because every later method uses the Niveau and
 * MainMenuControl components and the bubble positions it records.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InfoJoueursRace : MonoBehaviour
{
    public Transform joueurLocal;
    public Text hr;
    public Text temps;
    public Text vitesse;
    public Text cardio;
    public Text rg;
    public Text dst;
    public Text commentaireNiveau;
    public Text kcal;
    public Text virtualspeed;
    public Text cadence;
    public Text steps;
    public Text classementText;
    public Text pente;

    /// <summary>
    /// Negative means the endurance coefficient has not been read yet. Update copies
    /// PlayerExtras.kEndurance once the player exists, and updateEnduranceValue does nothing while
    /// this value stays below zero.
    /// </summary>
    float ke = -1f;
    public Texture rouge, vert;
    public GUIStyle styleRang, styleMed, styleSma, styleConsoleBlack, styleBig, styleRectBlack, styleGreenPoint, styleRedPoint;
    //backgorund color guistyle
    Texture2D backgroundTexture;
    public Texture2D vertTexture, rougeTexture;
    public GameObject classement;
    /// <summary>
    /// Makes sure the ranking panel is activated only once, on the first OnGUI call that meets the
    /// display conditions.
    /// </summary>
    bool classementAffiche;

    /// <summary>
    /// Set after the player's bubble has been recoloured, so the recolouring happens once. It is
    /// set even when the player number has no matching bubble, so the recolouring is not tried
    /// again.
    /// </summary>
    bool bulleJoueurVerte;
    /// <summary>
    /// Screen x positions for 0% and 100% progress, taken in Start. deplaceBulle places each bubble
    /// between these two values.
    /// </summary>
    float xBulleDebut, xBulleFin;
    MainMenuControl _mainMenuControl;
    Niveau _niveau;
    GameObject _player;
    PlayerExtras _pe;
    Text _bombText, _moneyText, _pileText, _draftingText;
    public Sprite pile_verte, pile_orange, pile_jaune, pile_rouge;
    Image pile;
    Color bleu, vert_color, gris, orange, rouge_color;

    /// <summary>
    /// Running energy total built up in FixedUpdate. Update shows it rounded.
    /// </summary>
    float kcalTotal;
    MoveOnPath3 mop;
    /// <summary>
    /// Exponential moving average of mop.velocityMagnitude. Each Update gives the new sample a
    /// weight of 0.15.
    /// </summary>
    float virtualSpeed;
    /// <summary>
    /// Time since the speed text was last redrawn. The text is redrawn only after more than 0.3 s
    /// has passed.
    /// </summary>
    float timeSinceVirtualSpeedDraw;
    CharacterController _controller;
    public GameObject draftingSprite;
    /// <summary>
    /// Records whether the looping iTween rotation on draftingSprite is running, so the tween is
    /// started or stopped only when kAero crosses 1.
    /// </summary>
    bool draftingRtoationOn;

    void Start()
    {

        // init preferences
        styleRang = new GUIStyle();
        // Font sizes scale with screen height, using 1080 px as the reference. At 720 px,
        // 20*720/1080 gives 13, because integer division drops the .3.
        styleRang.fontSize = 20 * Screen.height / 1080;
        styleRang.font = (Font)Resources.Load("Arial");
        styleRang.normal.textColor = Color.black;


        styleConsoleBlack = new GUIStyle();
        styleConsoleBlack.fontSize = 18 * Screen.height / 1080;
        styleConsoleBlack.font = (Font)Resources.Load("Arial");
        styleConsoleBlack.normal.textColor = Color.black;

        styleBig = new GUIStyle();
        styleBig.fontSize = 130 * Screen.height / 1080;
        styleBig.font = (Font)Resources.Load("Arial");
        styleBig.normal.textColor = Color.white;
        styleBig.alignment = TextAnchor.UpperCenter;

        styleMed = new GUIStyle();
        styleMed.fontSize = 70 * Screen.height / 1080;
        styleMed.font = (Font)Resources.Load("Arial");
        styleMed.normal.textColor = Color.white;
        styleMed.alignment = TextAnchor.UpperCenter;

        styleSma = new GUIStyle();
        styleSma.fontSize = 30 * Screen.height / 1080;
        styleSma.font = (Font)Resources.Load("Arial");
        styleSma.normal.textColor = Color.gray;
        styleSma.alignment = TextAnchor.UpperLeft;


        //style for rect
        backgroundTexture = Texture2D.whiteTexture;

        // Create a GUIStyle and set the background texture
        styleRectBlack = new GUIStyle
        {
            normal = { background = backgroundTexture }
        };

        // Wraps the inspector textures as box backgrounds for the green and red point styles.
        styleGreenPoint = new GUIStyle
        {
            normal = { background = vertTexture }
        };

        styleRedPoint = new GUIStyle
        {
            normal = { background = rougeTexture }
        };

        // The ranking panel stays hidden until OnGUI finds race time past 10 s and a player
        // distance above zero.
        classement.SetActive(false);

        // The scene must contain objects named "Interface" and "Parametres". If either is missing,
        // Find returns null and GetComponent on it throws.
        _mainMenuControl = GameObject.Find("Interface").GetComponent<MainMenuControl>();
        _niveau = GameObject.Find("Parametres").GetComponent<Niveau>();

        // The x of the start bubble is the 0% position and the x of the end bubble is the 100%
        // position. The start bubble is hidden after its position has been recorded.
        xBulleDebut = _mainMenuControl.bulleDebut.GetComponent<RectTransform>().position.x;
        xBulleFin = _mainMenuControl.bulleFin.GetComponent<RectTransform>().position.x;
        _mainMenuControl.bulleDebut.SetActive(false);
        bleu = new Color(0f, 0f, 1f);
        vert_color = new Color(0f, 1f, 0f);
        gris = new Color(0.5f, 0.5f, 0.5f);
        orange = new Color(0.8f, 0.4f, 0f);
        rouge_color = new Color(1f, 0f, 0f);
    }

    private void FixedUpdate()
    {
        if (mop != null)
        {
            // Each physics step adds speedToPower(speed) × step / 1000. Inside FixedUpdate,
            // Time.deltaTime returns the fixed step, so the sum integrates power over time.
            // Nothing is added until Update has cached mop.
            kcalTotal = kcalTotal + Preferences.speedToPower(mop.speed) * Time.deltaTime / 1000.0f;
        }
    }


    /// <summary>
    /// Formats seconds as sign, hours, then zero-padded minutes and seconds. For 3725.6 the result
    /// is " 1:02:05": hours floor(1.03)=1, minutes floor(125.6/60)=2, seconds 3725.6-3720=5.6,
    /// floored to 5. Positive values get a leading space, negative values get "-" (-75 gives
    /// "-0:01:15"), and zero gives "0:00:00" with no sign. Hours are never padded.
    /// </summary>
    public static string retourneTemps(float duree)
    {
        string signe, hours, minutes, seconds;
        try
        {
            if (duree != 0)
            {
                if (duree > 0)
                {
                    signe = " ";
                }
                else
                {
                    signe = "-";
                }
                // The sign is stored separately so that every Floor below works on the magnitude.
                // Flooring a negative value would round away from zero.
                duree = Mathf.Abs(duree);
                hours = "" + Mathf.Floor(duree / 3600);
                minutes = "" + (Mathf.Floor((duree - Mathf.Floor(duree / 3600) * 3600) / 60));
                // Seconds are the remainder after whole minutes of the total, so hours do not need
                // to be subtracted first.
                seconds = "" + (Mathf.Floor(duree - Mathf.Floor(duree / 60) * 60));
            }
            else
            {
                signe = string.Empty;
                hours = "0";
                minutes = "0";
                seconds = "0";
            }
        }
        catch
        {
            signe = string.Empty;
            hours = "0";
            minutes = "0";
            seconds = "0";
        }


        // Fields with one digit get one leading zero. Fields with two digits are used as they are.
        bool minutesShort = minutes.Length < 2;
        bool secondsShort = seconds.Length < 2;

        return signe + hours + ":" + (minutesShort ? "0" : string.Empty) + minutes + ":"
                        + (secondsShort ? "0" : string.Empty) + seconds;
    }

    // return time as string for hour, minute, second and millisecond with letters for results
    public static string retourneTempsComplet(float duree)
    {
        string signe, hours, minutes, seconds, ms;
        try
        {
            if (duree != 0)
            {
                if (duree > 0)
                {
                    signe = " ";
                }
                else
                {
                    signe = "-";
                }
                duree = Mathf.Abs(duree);
                hours = "" + Mathf.Floor(duree / 3600);
                minutes = "" + (Mathf.Floor((duree - Mathf.Floor(duree / 3600) * 3600) / 60));
                seconds = "" + (Mathf.Floor(duree - Mathf.Floor(duree / 60) * 60));
                // Hundredths are 100 × the fractional part, floored and padded to two digits.
                // 65.25 gives " 0:01:05.25". In the zero and exception branches, ms stays a single
                // "0".
                ms = "" + Mathf.FloorToInt(100f * (duree - Mathf.Floor(duree)));
                ms = ms.PadLeft(2, '0');
            }
            else
            {
                signe = string.Empty;
                hours = "0";
                minutes = "0";
                seconds = "0";
                ms = "0";
            }
        }
        catch
        {
            signe = string.Empty;
            hours = "0";
            minutes = "0";
            seconds = "0";
            ms = "0";
        }


        bool minutesShort = minutes.Length < 2;
        bool secondsShort = seconds.Length < 2;

        return signe + hours + ":" + (minutesShort ? "0" : string.Empty) + minutes + ":"
                        + (secondsShort ? "0" : string.Empty) + seconds + "." + ms;
    }


    /// <summary>
    /// Rebuilds the ranking text. The outer loop goes over rank positions j, and the inner loop
    /// finds each racer whose 1-based classement value equals j+1. Null racers and racers that have
    /// finished are left out, but the remaining lines still print their own rank number. The local
    /// player shows "You " with a placeholder time. Every other racer shows a name cut to 4
    /// characters and a time gap of (1 − theirDistance/myDistance) × elapsed race time. With me at
    /// 1000, them at 900 and 600 s elapsed, the gap is 0.1×600 = 60, shown as " 0:01:00". A racer
    /// ahead of me gets a negative gap.
    /// </summary>
    private void majClassement()
    {

        // _pe is read before the _player check. OnGUI only calls this method when _player is set
        // and this distance is above zero, so the division below never has a zero divisor.
        float distanceMe = _pe.distanceParcourue;

        // mise à jour position dans le classement et les classements en texte
        if (_player != null)
        {
            string result = string.Empty;
            for (int j = 0; j < _niveau.nbJoueurs; j++)
            {
                for (int q = 0; q < _niveau.nbJoueurs; q++)
                {
                    if ((_niveau.classement[q] - 1) == j)
                    {
                        if (_niveau.TableauJoueur[q] != null && !_niveau.TableauJoueur[q].arrive)
                        {
                            String nom;
                            String temps;
                            if (_niveau.TableauJoueur[q].gameObject.tag == "Player")
                            {
                                nom = "You ";
                                temps = "-:-:--";
                            }
                            else
                            {
                                if (_niveau.TableauJoueur[q].nom.Length <= 4)
                                {
                                    nom = _niveau.TableauJoueur[q].nom;
                                }
                                else
                                {
                                    nom = _niveau.TableauJoueur[q].nom.Substring(0, 4);
                                }
                                float ecartTemps = (1f - _niveau.TableauJoueur[q].distanceParcourue / distanceMe) * _niveau.ftemps_course;
                                temps = retourneTemps(ecartTemps);
                            }
                            result += (j + 1) + " " + nom + " " + temps + "\n";
                        }
                    }
                }
            }
            if (classement != null)
            {
                classementText.text = result;
            }
        }
    }

    /// <summary>
    /// Clamps progress to 0..1 and turns the 1-based player number into an index in tableauBulles.
    /// Numbers outside the array are ignored. With a start x of 100, an end x of 900 and a ratio of
    /// 0.25, the bubble moves to x 300. y and z are kept.
    /// </summary>
    private void deplaceBulle(int numJoueur, float avancement)
    {
        float ratio = avancement;
        if (ratio > 1f)
        {
            ratio = 1f;
        }
        if (ratio < 0f)
        {
            ratio = 0f;
        }

        if (numJoueur - 1 >= 0 && numJoueur - 1 < _mainMenuControl.tableauBulles.Length)
        {
            Transform t = _mainMenuControl.tableauBulles[numJoueur - 1].transform;
            float newX = xBulleDebut + (xBulleFin - xBulleDebut) * ratio;

            _mainMenuControl.tableauBulles[numJoueur - 1].GetComponent<RectTransform>().position = new Vector3(newX, t.position.y, t.position.z);
        }
    }


    /// <summary>
    /// Unity can call OnGUI several times per frame, once per GUI event, so everything below can
    /// run more than once in a frame.
    /// </summary>
    private void OnGUI()
    {

        // update classement
        if (_player != null)
        {
            float distanceMe = _pe.distanceParcourue;
            // The ranking appears only after 10 s of race time and once the player has covered
            // some distance. The distance condition also keeps majClassement from dividing by
            // zero.
            if (_niveau.ftemps_course > 10f && distanceMe > 0f)
            {
                if (!classementAffiche)
                {
                    classementAffiche = true;
                    classement.SetActive(true);
                }
                majClassement();

            }
        }

        // move red bulles
        for (int i = 0; i < _niveau.nbJoueurs; i++)
        {
            if (_niveau.TableauJoueur[i] != null)
            {
                // Progress is distance divided by lap distance. deplaceBulle clamps values past a
                // full lap to 1.
                float ratio = _niveau.TableauJoueur[i].distanceParcourue / _niveau.distanceTour;

                // The local player's entry is not moved in this loop. The player's bubble is moved
                // further down from _pe, and this branch only shows hints.
                if (_niveau.TableauJoueur[i].gameObject.tag.Equals("Player"))
                {
                    // The sensor hint is chosen from the strideType preference and is shown until
                    // ANT_Mobile_Stride_HR reports that its start reset is done.
                    if (!joueurLocal.GetComponent<ANT_Mobile_Stride_HR>().razDepartEffectue)
                    {
                        if (PlayerPrefs.GetInt("strideType", 0) == 0)
                        {
                            _mainMenuControl.afficherInGameInfo("Run to activate\nfoot pod");
                        }
                        // strideType 5, 6 and 8 get the trainer or power sensor hint; every other
                        // value but 0 gets the generic sensor text.
                        else if (PlayerPrefs.GetInt("strideType", 0) == 5 || PlayerPrefs.GetInt("strideType", 0) == 6 || PlayerPrefs.GetInt("strideType", 0) == 8)
                        {
                            _mainMenuControl.afficherInGameInfo("Start workout to activate\ntrainer or power sensor");
                        }
                        else
                        {
                            _mainMenuControl.afficherInGameInfo("Run to activate sensor\nBTLE connection can take up to several minutes...");
                        }
                    }
                    // Race time is negative during the countdown. The jump hint shows between -8
                    // and -5 s and the direction hint between -5 and -2 s. Both bounds are
                    // exclusive, so at exactly -5 neither hint is chosen.
                    if (_niveau.ftemps_course > -8f && _niveau.ftemps_course < -5f)
                    {
                        _mainMenuControl.afficherInGameInfo("Tap screen on the right\nto jump while playing", 3);
                    }
                    if (_niveau.ftemps_course > -5f && _niveau.ftemps_course < -2f)
                    {
                        _mainMenuControl.afficherInGameInfo("Tap screen on the left\nto change direction while playing", 3);
                    }
                }
                else
                {
                    deplaceBulle(_niveau.TableauJoueur[i].number, ratio);
                }

            }
        }

        // move green bulle
        if (_player != null)
        {
            if (!bulleJoueurVerte)
            {
                if (_pe.number - 1 >= 0 && _pe.number - 1 < _mainMenuControl.tableauBulles.Length)
                {
                    _mainMenuControl.tableauBulles[_pe.number - 1].GetComponent<Image>().color = Color.green;
                    _mainMenuControl.tableauBulles[_pe.number - 1].GetComponentInChildren<Text>().color = Color.black;
                }

                bulleJoueurVerte = true;
            }
            // The green bubble is repositioned on every OnGUI call using the same distance/lap
            // ratio as the other racers.
            float ratio = _pe.distanceParcourue / _niveau.distanceTour;
            deplaceBulle(_pe.number, ratio);
        }
    }



    // update f(m) -> m en bpm
    private void updateEnduranceValue()
    {
        // The endurance factor starts at 1 and falls linearly after the second minute of race
        // time. It is bounded below by 0.8×ke and above by 1, and then rescaled to a percentage.
        // For ke=1 at 600 s: 1 + (−0.2/118)×8 ≈ 0.986, then (0.986−0.72)/0.28 ≈ 0.95, shown as 95
        // % on a green battery. With ke=1 the factor floor of 0.8 keeps the display at or above 29
        // %.
        if (ke >= 0)
        {
            float facteurEndurance = Mathf.Clamp(1 + (0.8f * ke - 1f) / 118f * (_niveau.ftemps_course / 60f - 2), 0.8f * ke, 1f);

            float pourcentageEndurance = Mathf.Clamp((facteurEndurance - 0.71999997f) / 0.28f, 0f, 1f);
            pourcentageEndurance = Mathf.Round(100 * pourcentageEndurance);
            _pileText.text = ((int)pourcentageEndurance).ToString() + " %";
            // Bands are strictly above 75 for green, above 50 for yellow and above 25 for orange,
            // with red below that. Exactly 75 therefore shows yellow.
            if (pourcentageEndurance > 75f)
            {
                pile.sprite = pile_verte;
                _pileText.color = vert_color;
            }
            else if (pourcentageEndurance > 50f)
            {
                pile.sprite = pile_jaune;
                _pileText.color = Color.yellow;
            }
            else if (pourcentageEndurance > 25f)
            {
                pile.sprite = pile_orange;
                _pileText.color = orange;
            }
            else
            {
                pile.sprite = pile_rouge;
                _pileText.color = rouge_color;
            }

            return;
        }
    }
    /// <summary>
    /// Each HUD object is looked up by name on every frame until it is found. ReferenceEquals
    /// compares only the C# reference, so once a field is assigned the lookup is not repeated, even
    /// if the Unity object is later destroyed.
    /// </summary>
    private void Update()
    {
        // find Bombe Text
        if (ReferenceEquals(_bombText, null))
        {
            _bombText = GameObject.Find("BombeText").GetComponent<Text>();
        }

        // find Money Text
        if (ReferenceEquals(_moneyText, null))
        {
            _moneyText = GameObject.Find("MoneyText").GetComponent<Text>();
        }

        if (ReferenceEquals(_pileText, null))
        {
            _pileText = GameObject.Find("PileText").GetComponent<Text>();
        }
        if (ReferenceEquals(_draftingText, null))
        {
            _draftingText = GameObject.Find("DraftingText").GetComponent<Text>();
        }

        if (ReferenceEquals(pile, null))
        {
            pile = GameObject.Find("PileIconImage").GetComponent<Image>();
        }

        // Reads the endurance coefficient on the first frame that has a cached player. A negative
        // coefficient causes it to be read again every frame.
        if (ke < 0 && !ReferenceEquals(_player, null))
        {
            ke = _player.GetComponent<PlayerExtras>().kEndurance;
        }

        // Player references are cached on the first frame that finds the "Player" tag, and again
        // once a respawn has replaced it; display updates start on the next frame.
        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
            if (_player != null)
            {
                _pe = _player.GetComponent<PlayerExtras>();
                mop = _player.GetComponent<MoveOnPath3>();
                _controller = _player.GetComponent<CharacterController>();
            }

        }
        else
        {
            // Display updates run only on frames after the one that cached the player, because the
            // lookup above is in the other branch.
            kcal.text = Mathf.Round(kcalTotal).ToString();
            _bombText.text = Preferences.Instance.nbBombes.ToString();
            _moneyText.text = Preferences.Instance.nbPieces.ToString();
            // The drafting percentage is the aerodynamic saving. A kAero of 0.85 shows 15 %.
            _draftingText.text = Mathf.RoundToInt(100f * (1f - _pe.kAero)).ToString() + " %";

            // if aero, rotate drafting image
            if ((_pe.kAero < 1f) && !draftingRtoationOn)
            {
                draftingRtoationOn = true;


                if (draftingSprite != null)
                {
                    // The loop tween is named so that the stop call below can find it.
                    iTween.RotateBy(draftingSprite, iTween.Hash("z", 1, "easeType", "linear", "loopType", "loop", "name", "draftingRot"));
                }
            }
            if ((_pe.kAero >= 1f) && draftingRtoationOn)
            {
                draftingRtoationOn = false;
                try
                {
                    // Failures to stop the tween are only logged, so a missing tween never
                    // interrupts the HUD update.
                    iTween.StopByName(draftingSprite, "draftingRot");
                }
                catch
                {
                    Debug.Log("Itween working animation not found");
                }
            }

            // If joueurLocal is not set in the inspector, the else branch assigns the player's
            // transform, and the full update starts on the next frame.
            if (joueurLocal != null && _pe != null)
            {

                updateEnduranceValue();
                temps.text = retourneTemps(_niveau.ftemps_course);
                if (_pe.distanceParcourue > 0f)
                {
                    // The threshold uses the same divisors as the text below: 100×12.05 in riding
                    // mode and 100×30 otherwise. Below 10 the value shows two decimals with zero
                    // padding. Running 3187.5 gives 1.0625, and floor(6.25)=6 is padded to "1.06".
                    // From 10 up the value shows one decimal, so 31500 gives "10.5".
                    if (Mathf.Floor(_pe.distanceParcourue / (Preferences.Instance.ridingMode ? 1205f : 3000f)) < 10f)
                    {
                        if (Preferences.Instance.ridingMode)
                        {
                            dst.text = Mathf.Floor(_pe.distanceParcourue / (100f * 12.05f))
                            + "." + ((Mathf.Floor(100f * ((_pe.distanceParcourue / (100f * 12.05f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 12.05f)))) < 10f) ? "0" : string.Empty) + Mathf.Floor(100f * ((_pe.distanceParcourue / (100f * 12.05f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 12.05f)))).ToString();
                        }
                        else
                        {
                            dst.text = Mathf.Floor(_pe.distanceParcourue / (100f * 30f))
                            + "." + ((Mathf.Floor(100f * ((_pe.distanceParcourue / (100f * 30f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 30f)))) < 10f) ? "0" : string.Empty) + Mathf.Floor(100f * ((_pe.distanceParcourue / (100f * 30f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 30f)))).ToString();
                        }
                    }
                    else
                    {
                        if (Preferences.Instance.ridingMode)
                        {
                            dst.text = Mathf.Floor(_pe.distanceParcourue / (100f * 12.05f))
                            + "." + Mathf.Floor(10f * ((_pe.distanceParcourue / (100f * 12.05f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 12.05f)))).ToString();
                        }
                        else
                        {
                            dst.text = Mathf.Floor(_pe.distanceParcourue / (100f * 30f))
                            + "." + Mathf.Floor(10f * ((_pe.distanceParcourue / (100f * 30f)) - Mathf.Floor(_pe.distanceParcourue / (100f * 30f)))).ToString();
                        }
                    }
                }
                else
                {
                    // Zero or negative distance shows a fixed "0.0".
                    dst.text = "0.0";
                }



                timeSinceVirtualSpeedDraw = timeSinceVirtualSpeedDraw + Time.deltaTime;
                virtualSpeed = 0.15f * mop.velocityMagnitude + 0.85f * virtualSpeed;
                if (timeSinceVirtualSpeedDraw > 0.3f)
                {
                    timeSinceVirtualSpeedDraw = 0f;

                    if (Preferences.Instance.ridingMode)
                    {
                        // The integer and decimal parts both come from the smoothed speed rounded
                        // to one decimal, so the decimal stays one digit.
                        virtualspeed.text = (Mathf.RoundToInt(virtualSpeed * 30f) / 10).ToString() + "." + Mathf.RoundToInt(virtualSpeed * 30f) % 10;
                    }
                    else
                    {
                        // Running mode scales by 12 and rounds once. A smoothed speed of 3.1 gives
                        // 37.2, rounded to 37, shown as "3.7".
                        virtualspeed.text = (Mathf.RoundToInt(virtualSpeed * 12f) / 10).ToString() + "." + Mathf.RoundToInt(virtualSpeed * 12f) % 10;
                    }
                }

                if (_niveau != null && _niveau.afficherCommentaire)
                {
                    commentaireNiveau.text = _niveau.commentaire;
                }
                else
                {
                    // The comment text is cleared whenever the level does not ask for it, so a
                    // previous comment does not stay on screen.
                    commentaireNiveau.text = string.Empty;
                }

                rg.text = _pe.rang.ToString();

                if (pente != null && mop != null)
                {
                    // The slope is half of mop.pente, rounded. Mathf.Round sends halves to the
                    // even integer, so a pente of 5 gives 2.5, shown as 2.
                    pente.text = Mathf.Round(mop.pente / 2.0f).ToString();
                }

            }
            else if (_player != null)
            {
                joueurLocal = _player.transform;
            }
        }
    }

}
