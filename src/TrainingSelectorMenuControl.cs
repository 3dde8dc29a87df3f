/*
 * Picks a training automatically for the distance stored in Preferences and shows it in that
 * distance's panel. selectAutomaticTraning rotates the last saved intensity to a new one from 1 to
 * 7, opens the panel for Preferences.Instance.levelDistance, gives focus to that panel's default
 * button and links the play and back buttons to it. It then draws a random entry from the array
 * for that intensity and distance, writes its training into
 * Preferences.Instance.entrainementChoisi and writes its title and comment into the panel's text
 * fields. saveLastIntesity stores the intensity so that the next call rotates from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingSelectorMenuControl : MonoBehaviour {

    /// <summary>
    /// Bottom captions, one per distance panel: index 0 for 100, 1 for 400, 2 for 1000, 3 for 2000,
    /// 4 for 5000 and 5 for 10000. The 10000 branch writes index 5, so the array must hold at least
    /// six entries for that distance to work.
    /// </summary>
    public Text[] commentaireBas;
    /// <summary>
    /// Training descriptions, indexed the same way as commentaireBas.
    /// </summary>
    public Text[] commentaireTraining;
    /// <summary>
    /// Intensity set by selectAutomaticTraning, from 1 to 7 when it picks one. saveLastIntesity
    /// writes this value to PlayerPrefs.
    /// </summary>
    public int intensity;

    //from 1 to 7
    public TrainingSelector[] I1_100;
    /// <summary>
    /// Names read I&lt;intensity&gt;_&lt;distance&gt;. selectAutomaticTraning reads the array whose
    /// intensity matches the rotated value and whose distance matches levelDistance. Each array it
    /// reads needs at least one entry, because any index into an empty array throws.
    /// </summary>
    public TrainingSelector[] I1_400;
    public TrainingSelector[] I1_1000;
    public TrainingSelector[] I1_2000;
    public TrainingSelector[] I1_5000;
    public TrainingSelector[] I1_10000;
    public TrainingSelector[] I1_20000;
    public TrainingSelector[] I1_40000;
    public TrainingSelector[] I2_100;
    public TrainingSelector[] I2_400;
    public TrainingSelector[] I2_1000;
    public TrainingSelector[] I2_2000;
    public TrainingSelector[] I2_5000;
    public TrainingSelector[] I2_10000;
    public TrainingSelector[] I2_20000;
    public TrainingSelector[] I2_40000;
    public TrainingSelector[] I3_100;
    public TrainingSelector[] I3_400;
    public TrainingSelector[] I3_1000;
    public TrainingSelector[] I3_2000;
    public TrainingSelector[] I3_5000;
    public TrainingSelector[] I3_10000;
    public TrainingSelector[] I3_20000;
    public TrainingSelector[] I3_40000;
    public TrainingSelector[] I4_100;
    public TrainingSelector[] I4_400;
    public TrainingSelector[] I4_1000;
    public TrainingSelector[] I4_2000;
    public TrainingSelector[] I4_5000;
    public TrainingSelector[] I4_10000;
    public TrainingSelector[] I4_20000;
    public TrainingSelector[] I4_40000;
    public TrainingSelector[] I5_100;
    public TrainingSelector[] I5_400;
    public TrainingSelector[] I5_1000;
    public TrainingSelector[] I5_2000;
    public TrainingSelector[] I5_5000;
    public TrainingSelector[] I5_10000;
    public TrainingSelector[] I5_20000;
    public TrainingSelector[] I5_40000;
    public TrainingSelector[] I6_100;
    public TrainingSelector[] I6_400;
    public TrainingSelector[] I6_1000;
    public TrainingSelector[] I6_2000;
    public TrainingSelector[] I6_5000;
    public TrainingSelector[] I6_10000;
    public TrainingSelector[] I6_20000;
    public TrainingSelector[] I6_40000;
    public TrainingSelector[] I7_100;
    public TrainingSelector[] I7_400;
    public TrainingSelector[] I7_1000;
    public TrainingSelector[] I7_2000;
    public TrainingSelector[] I7_5000;
    public TrainingSelector[] I7_10000;
    public TrainingSelector[] I7_20000;
    public TrainingSelector[] I7_40000;

    /// <summary>
    /// Panels whose Animator Visible flag the Toggle methods flip. Each one needs an Animator
    /// component, because TogglePanel reads and writes through it directly.
    /// </summary>
    public GameObject trainings100Panel;
    public GameObject trainings400Panel;
    public GameObject trainings1000Panel;
    public GameObject trainings2000Panel;
    public GameObject trainings5000Panel;
    public GameObject trainings10000Panel;
    public GameObject trainings20000Panel;
    public GameObject trainings40000Panel;
    

    /// <summary>
    /// Button that gets focus when the panel for its distance opens; the play and back buttons are
    /// linked to it as well.
    /// </summary>
    public Button t100DefaultButton;
    public Button t400DefaultButton;
    public Button t1000DefaultButton;
    public Button t2000DefaultButton;
    public Button t5000DefaultButton;
    public Button t10000DefaultButton;
    public Button t20000DefaultButton;
    public Button t40000DefaultButton;


    /// <summary>
    /// Their topButton and bottomButton are pointed at the open panel's default button, and then
    /// majSelectable is called on each of them.
    /// </summary>
    public SelectCustomButton playButton;
    public SelectCustomButton backButton;


    /// <summary>
    /// Hashing the parameter name once lets SetBool and GetBool look it up by integer id on every
    /// toggle, without hashing the string each time.
    /// </summary>
    static private int visibleVariable = Animator.StringToHash("Visible");
    static private int notifyVariable = Animator.StringToHash("Notify");

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        
    }

    /// <summary>
    /// Persists intensity under lastIntensityLevel. selectAutomaticTraning only updates the field,
    /// so without this call the next automatic pick rotates from the same stored value and lands on
    /// the same intensity again.
    /// </summary>
    public void saveLastIntesity() {
        PlayerPrefs.SetInt("lastIntensityLevel", intensity);
    }

    /// <summary>
    /// Chooses a training at random for the current distance and the rotated intensity. The
    /// branches for 100 to 10000 share one pattern and differ only in panel, default button, array
    /// group and text index. The 21097 and 42195 branches only open their panel and set navigation,
    /// with no training picked. Any other distance string toggles no panel and only refreshes the
    /// two buttons.
    /// </summary>
    public void selectAutomaticTraning() {
        // Holds the drawn index within the chosen array; it is assigned only inside the intensity
        // cases.
        int rand;
        // Rotates the stored level: (last + 3) % 7 + 1 advances it by 4 modulo 7 (1→5, 2→6, 3→7,
        // 4→1, 5→2, 6→3, 7→4). A stored value outside 1..7 still lands in 1..7 unless it is
        // negative enough to make the remainder negative.
        int intens = (PlayerPrefs.GetInt("lastIntensityLevel", 1) + 3) % 7 + 1; // between 1 and 7

        // Set before any branch, so the field holds the new intensity even for distances that pick
        // no training. With no saved key the default 1 is used, so the first call gives (1 + 3) %
        // 7 + 1 = 5.
        intensity = intens;

        // Distance is matched as an exact string, so a value written any other way, such as
        // "100.0", falls to default.
        switch (Preferences.Instance.levelDistance) {
            case "100":
                // Flips the panel's Visible flag rather than setting it, so the panel only opens
                // if it was hidden. Calling this method twice without closing the panel in between
                // hides it again.
                ToggleTrainings100Panel();
                // Makes the panel's default button the selected UI element, so navigation starts
                // from it.
                t100DefaultButton.Select();
                // Both directions of both navigation buttons lead back into the open panel, so
                // moving up or down from play or back reaches the default button.
                playButton.bottomButton = t100DefaultButton;
                playButton.topButton = t100DefaultButton;
                backButton.bottomButton = t100DefaultButton;
                backButton.topButton = t100DefaultButton;
                // intens is 1 to 7 for any stored value of -3 or above, so one case runs. A stored
                // value such as -4 gives (-4 + 3) % 7 + 1 = 0, which matches no case: nothing is
                // picked and the texts keep their previous content.
                switch (intens) {
                    // Reached when the stored level was 4, since (4 + 3) % 7 + 1 = 1.
                    case 1:
                        // Maps a float to an index from 0 to Length - 1. With Length 3 the range
                        // is -0.49 to 2.49, which rounds to 0, 1 or 2. The 0.49 margins keep both
                        // ends short of a .5 boundary, so the end indices get a band of 0.99 and
                        // the inner ones a band of 1, which is close to uniform.
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_100.Length - 0.51f));
                        // The same index feeds all three reads, so the training, title and comment
                        // come from one selector.
                        Preferences.Instance.entrainementChoisi = I1_100[rand].linkedTraining;
                        // Overwritten on each pick, so the caption shows the latest choice for
                        // this panel.
                        commentaireBas[0].text = "Selected : " + I1_100[rand].titleTraining;
                        commentaireTraining[0].text = I1_100[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I2_100[rand].titleTraining;
                        commentaireTraining[0].text = I2_100[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I3_100[rand].titleTraining;
                        commentaireTraining[0].text = I3_100[rand].commentaireTraining;
                        break;
                    // Reached when the stored level was 7 or 0; for example (7 + 3) % 7 + 1 = 4.
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I4_100[rand].titleTraining;
                        commentaireTraining[0].text = I4_100[rand].commentaireTraining;
                        break;
                    // Reached with a stored level of 1, which is also the default when no key
                    // exists.
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I5_100[rand].titleTraining;
                        commentaireTraining[0].text = I5_100[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I6_100[rand].titleTraining;
                        commentaireTraining[0].text = I6_100[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_100.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_100[rand].linkedTraining;
                        commentaireBas[0].text = "Selected : " + I7_100[rand].titleTraining;
                        commentaireTraining[0].text = I7_100[rand].commentaireTraining;
                        break;
                }
                break;
            // From here each distance repeats the 100 branch with its own panel, default button
            // and arrays, and writes its texts at its own index in commentaireBas and
            // commentaireTraining.
            case "400":
                ToggleTrainings400Panel();
                t400DefaultButton.Select();
                playButton.bottomButton = t400DefaultButton;
                playButton.topButton = t400DefaultButton;
                backButton.bottomButton = t400DefaultButton;
                backButton.topButton = t400DefaultButton;
                switch (intens) {
                    case 1:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_400.Length - 0.51f));
                        
                        Preferences.Instance.entrainementChoisi = I1_400[rand].linkedTraining;
                        // Index 1 is the 400 panel's caption slot.
                        commentaireBas[1].text = "Selected : " + I1_400[rand].titleTraining;
                        commentaireTraining[1].text = I1_400[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I2_400[rand].titleTraining;
                        commentaireTraining[1].text = I2_400[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I3_400[rand].titleTraining;
                        commentaireTraining[1].text = I3_400[rand].commentaireTraining;
                        break;
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I4_400[rand].titleTraining;
                        commentaireTraining[1].text = I4_400[rand].commentaireTraining;
                        break;
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I5_400[rand].titleTraining;
                        commentaireTraining[1].text = I5_400[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I6_400[rand].titleTraining;
                        commentaireTraining[1].text = I6_400[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_400.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_400[rand].linkedTraining;
                        commentaireBas[1].text = "Selected : " + I7_400[rand].titleTraining;
                        commentaireTraining[1].text = I7_400[rand].commentaireTraining;
                        break;
                }
               
                break;
            case "1000":
                ToggleTrainings1000Panel();
                t1000DefaultButton.Select();
                playButton.bottomButton = t1000DefaultButton;
                playButton.topButton = t1000DefaultButton;
                backButton.bottomButton = t1000DefaultButton;
                backButton.topButton = t1000DefaultButton;
                switch (intens) {
                    case 1:
                        // With a single entry the range is -0.49 to 0.49, which always rounds to
                        // 0.
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I1_1000[rand].linkedTraining;
                        // Index 2 is the 1000 panel's slot.
                        commentaireBas[2].text = "Selected : " + I1_1000[rand].titleTraining;
                        commentaireTraining[2].text = I1_1000[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I2_1000[rand].titleTraining;
                        commentaireTraining[2].text = I2_1000[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I3_1000[rand].titleTraining;
                        commentaireTraining[2].text = I3_1000[rand].commentaireTraining;
                        break;
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I4_1000[rand].titleTraining;
                        commentaireTraining[2].text = I4_1000[rand].commentaireTraining;
                        break;
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I5_1000[rand].titleTraining;
                        commentaireTraining[2].text = I5_1000[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I6_1000[rand].titleTraining;
                        commentaireTraining[2].text = I6_1000[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_1000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_1000[rand].linkedTraining;
                        commentaireBas[2].text = "Selected : " + I7_1000[rand].titleTraining;
                        commentaireTraining[2].text = I7_1000[rand].commentaireTraining;
                        break;
                }
              
                break;
            case "2000":
                ToggleTrainings2000Panel();
                t2000DefaultButton.Select();
                playButton.bottomButton = t2000DefaultButton;
                playButton.topButton = t2000DefaultButton;
                backButton.bottomButton = t2000DefaultButton;
                backButton.topButton = t2000DefaultButton;
                switch (intens) {
                    case 1:
                        // With five entries the range is -0.49 to 4.49, which gives indices 0 to
                        // 4.
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I1_2000[rand].linkedTraining;
                        // Index 3 is the 2000 panel's slot.
                        commentaireBas[3].text = "Selected : " + I1_2000[rand].titleTraining;
                        commentaireTraining[3].text = I1_2000[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I2_2000[rand].titleTraining;
                        commentaireTraining[3].text = I2_2000[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I3_2000[rand].titleTraining;
                        commentaireTraining[3].text = I3_2000[rand].commentaireTraining;
                        break;
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I4_2000[rand].titleTraining;
                        commentaireTraining[3].text = I4_2000[rand].commentaireTraining;
                        break;
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I5_2000[rand].titleTraining;
                        commentaireTraining[3].text = I5_2000[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I6_2000[rand].titleTraining;
                        commentaireTraining[3].text = I6_2000[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_2000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_2000[rand].linkedTraining;
                        commentaireBas[3].text = "Selected : " + I7_2000[rand].titleTraining;
                        commentaireTraining[3].text = I7_2000[rand].commentaireTraining;
                        break;
                }
               
                break;
            case "5000":
                ToggleTrainings5000Panel();
                t5000DefaultButton.Select();
                playButton.bottomButton = t5000DefaultButton;
                playButton.topButton = t5000DefaultButton;
                backButton.bottomButton = t5000DefaultButton;
                backButton.topButton = t5000DefaultButton;
                switch (intens) {
                    case 1:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I1_5000[rand].linkedTraining;
                        // Index 4 is the 5000 panel's slot.
                        commentaireBas[4].text = "Selected : " + I1_5000[rand].titleTraining;
                        commentaireTraining[4].text = I1_5000[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I2_5000[rand].titleTraining;
                        commentaireTraining[4].text = I2_5000[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I3_5000[rand].titleTraining;
                        commentaireTraining[4].text = I3_5000[rand].commentaireTraining;
                        break;
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I4_5000[rand].titleTraining;
                        commentaireTraining[4].text = I4_5000[rand].commentaireTraining;
                        break;
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I5_5000[rand].titleTraining;
                        commentaireTraining[4].text = I5_5000[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I6_5000[rand].titleTraining;
                        commentaireTraining[4].text = I6_5000[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_5000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_5000[rand].linkedTraining;
                        commentaireBas[4].text = "Selected : " + I7_5000[rand].titleTraining;
                        commentaireTraining[4].text = I7_5000[rand].commentaireTraining;
                        break;
                }
                
                break;
            case "10000":
                ToggleTrainings10000Panel();
                t10000DefaultButton.Select();
                playButton.bottomButton = t10000DefaultButton;
                playButton.topButton = t10000DefaultButton;
                backButton.bottomButton = t10000DefaultButton;
                backButton.topButton = t10000DefaultButton;
                switch (intens) {
                    case 1:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I1_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I1_10000[rand].linkedTraining;
                        // Index 5 is the 10000 panel's slot, the highest index any branch writes.
                        commentaireBas[5].text = "Selected : " + I1_10000[rand].titleTraining;
                        commentaireTraining[5].text = I1_10000[rand].commentaireTraining;
                        break;
                    case 2:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I2_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I2_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I2_10000[rand].titleTraining;
                        commentaireTraining[5].text = I2_10000[rand].commentaireTraining;
                        break;
                    case 3:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I3_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I3_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I3_10000[rand].titleTraining;
                        commentaireTraining[5].text = I3_10000[rand].commentaireTraining;
                        break;
                    case 4:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I4_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I4_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I4_10000[rand].titleTraining;
                        commentaireTraining[5].text = I4_10000[rand].commentaireTraining;
                        break;
                    case 5:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I5_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I5_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I5_10000[rand].titleTraining;
                        commentaireTraining[5].text = I5_10000[rand].commentaireTraining;
                        break;
                    case 6:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I6_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I6_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I6_10000[rand].titleTraining;
                        commentaireTraining[5].text = I6_10000[rand].commentaireTraining;
                        break;
                    case 7:
                        rand = Mathf.RoundToInt(Random.Range(-0.49f, I7_10000.Length - 0.51f));
                        Preferences.Instance.entrainementChoisi = I7_10000[rand].linkedTraining;
                        commentaireBas[5].text = "Selected : " + I7_10000[rand].titleTraining;
                        commentaireTraining[5].text = I7_10000[rand].commentaireTraining;
                        break;
                }
                
                break;
            // Opens the 20000 panel and sets navigation only. No training is chosen, so
            // Preferences.Instance.entrainementChoisi and all text fields keep whatever they held
            // before.
            case "21097":
                ToggleTrainings20000Panel();
                t20000DefaultButton.Select();
                playButton.bottomButton = t20000DefaultButton;
                playButton.topButton = t20000DefaultButton;
                backButton.bottomButton = t20000DefaultButton;
                backButton.topButton = t20000DefaultButton;
                break;
            // Same as the 21097 branch, for the distance string 42195 and the 40000 panel.
            case "42195":
                ToggleTrainings40000Panel();
                t40000DefaultButton.Select();
                playButton.bottomButton = t40000DefaultButton;
                playButton.topButton = t40000DefaultButton;
                backButton.bottomButton = t40000DefaultButton;
                backButton.topButton = t40000DefaultButton;
                break;
            // An unknown distance opens no panel and moves no focus, and the navigation buttons
            // keep their previous targets.
            default:
                break;
        }

        

        // Runs for every branch, default included, after any retargeting above, so it sees the
        // topButton and bottomButton values just assigned.
        backButton.majSelectable();

        // Called after the back button, with the same links.
        playButton.majSelectable();
    }

    /// <summary>
    /// Each of these wrappers toggles one distance panel's Visible flag. They are public and take
    /// no arguments, so they can also be bound to UI events.
    /// </summary>
    public void ToggleTrainings100Panel() {
        TogglePanel(trainings100Panel.GetComponent<Animator>());
    }

    public void ToggleTrainings400Panel() {
        TogglePanel(trainings400Panel.GetComponent<Animator>());
    }

    public void ToggleTrainings1000Panel() {
        TogglePanel(trainings1000Panel.GetComponent<Animator>());
    }

    public void ToggleTrainings2000Panel() {
        TogglePanel(trainings2000Panel.GetComponent<Animator>());
    }

    public void ToggleTrainings5000Panel() {
        TogglePanel(trainings5000Panel.GetComponent<Animator>());
    }

    public void ToggleTrainings10000Panel() {
        TogglePanel(trainings10000Panel.GetComponent<Animator>());
    }

    /// <summary>
    /// Used by the 21097 branch.
    /// </summary>
    public void ToggleTrainings20000Panel() {
        TogglePanel(trainings20000Panel.GetComponent<Animator>());
    }

    /// <summary>
    /// Used by the 42195 branch.
    /// </summary>
    public void ToggleTrainings40000Panel() {
        TogglePanel(trainings40000Panel.GetComponent<Animator>());
    }

    /// <summary>
    /// The result depends on the panel's prior state: a false Visible becomes true and a true one
    /// becomes false.
    /// </summary>
    public void TogglePanel(Animator panelAnimator) {
        // The Animator must have a bool parameter named Visible for the read and write to have any
        // effect on it.
        panelAnimator.SetBool(visibleVariable, !panelAnimator.GetBool(visibleVariable));
    }
}
