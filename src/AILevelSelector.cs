/*
 * Colours an AI level button by whether its level is unlocked and whether it is selected, and lets
 * a click select it. The level is parsed from the child Text, so that text must be a plain integer
 * or int.Parse throws. Levels up to the FitnessLevel preference, which defaults to 3, are
 * available. The selected colour is applied last, so it overrides either of the other two.
 */
using UnityEngine;
using UnityEngine.UI;

public class AILevelSelector : MonoBehaviour {

    public Color availableColor;
    public Color selectedColor;
    public Color unavailableColor;

    public void onClickAILevelButton() {
        int level =  int.Parse(GetComponentInChildren<Text>().text);
        // Clicks on a level above FitnessLevel change nothing.
        if (PlayerPrefs.GetInt("FitnessLevel", 3) >= level) {
            GameObject.Find("Settings").GetComponent<SettingsScript>().AILevel = level;
            GameObject.Find("Settings").GetComponent<SettingsScript>().majAILevelSelectors();
        }
    }

	// Use this for initialization
	void Start () {
        int level = int.Parse(GetComponentInChildren<Text>().text);
        if (PlayerPrefs.GetInt("FitnessLevel", 3) >= level) {
            GetComponent<Image>().color = availableColor;
        } else {
            GetComponent<Image>().color = unavailableColor;
        }
        if (PlayerPrefs.GetInt("AILevel", 3) == level) {
            GetComponent<Image>().color = selectedColor;
        }
    }
	
    public void majCouleur() {
        int level = int.Parse(GetComponentInChildren<Text>().text);
        if (PlayerPrefs.GetInt("FitnessLevel", 3) >= level) {
            GetComponent<Image>().color = availableColor;
        } else {
            GetComponent<Image>().color = unavailableColor;
        }
        // Compares against the live SettingsScript value, unlike Start, which reads the saved
        // AILevel preference.
        if (GameObject.Find("Settings").GetComponent<SettingsScript>().AILevel == level) {
            GetComponent<Image>().color = selectedColor;
        }
    }

    void Update() {
    }
}
