/*
 * Drives one workout button. Clicking it stores linkedTraining as
 * Preferences.Instance.entrainementChoisi, which TrainingIndicator uses to pick its workout
 * string. The click also shows the description and the "Selected" label and passes the intensity
 * to the menu control. Start colors the button by intensity and fills in its title and duration
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingSelector : MonoBehaviour
{
    public int linkedTraining;
    public int intensityLevel;
    public string commentaireTraining;
    public string timeTraining;
    public string titleTraining;
    public Color colorI1;
    public Color colorI2;
    public Color colorI3;
    public Color colorI4;
    public Color colorI5;
    public Color colorI6;
    public Color colorI7;
    public Text commentaireTrainingTxt;

    public Text titleTrainingText;
    public Text timeTrainingText;

    public Text selectedBas;

    public TrainingSelectorMenuControl menuControlSelector;
    
    public void onClickTrainingButton()
    {
        Preferences.Instance.entrainementChoisi = linkedTraining;
        commentaireTrainingTxt.text = commentaireTraining;
        selectedBas.text = "Selected : " + titleTraining;
        menuControlSelector.intensity = intensityLevel;

    }
    void Start()
    {
       
        // Intensity levels 1 to 7 map to colorI1 to colorI7; any other value leaves the Image
        // color unchanged.
        switch (intensityLevel)
        {
            case 1: GetComponent<Image>().color = colorI1;
                break;

            case 2:
                GetComponent<Image>().color = colorI2;

                break;

            case 3:
                GetComponent<Image>().color = colorI3;

                break;

            case 4:
                GetComponent<Image>().color = colorI4;

                break;

            case 5:
                GetComponent<Image>().color = colorI5;

                break;

            case 6:
                GetComponent<Image>().color = colorI6;

                break;

            case 7:
                GetComponent<Image>().color = colorI7;

                break;

            default:
                break;
        }

        timeTrainingText.text = timeTraining;
        titleTrainingText.text = titleTraining;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
