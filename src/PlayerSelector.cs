/*
 * Drives one player slot, numbered by playerNumber, in a selection panel. A slot exists when the
 * stored "numberOfPlayers" is at least its number. Clicking an existing slot records it in
 * SettingsScript as the selected player, copies that player's fitness level into the shared
 * "FitnessLevel" key, refreshes the selectors and hides the panel. When multiplayer is wanted, the
 * click also starts a sensor search. Clicking an empty slot opens the creation panel, while
 * majSelector and Start recolor the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelector : MonoBehaviour
{

    public int playerNumber;


    public string playerName;

    public Text labelPlayer;
    public Image fitnessLevelI;
    public Text fitnessLevelText;

    public Color availableColor;
    public Color selectedColor;
    public Color unavailableColor;
    public SettingsScript settingsScript;

    public void onclickPlayerSelector()
    {
        //Click sur le player. Il doit envoyer le résultat au script settings

        if (PlayerPrefs.GetInt("numberOfPlayers", 0) >= playerNumber)
        {
            // Set before the settingsScript refresh calls further down.
            settingsScript.selectedPlayer = playerNumber;

            switch (playerNumber)
            {

                case 1:

                    // The keys FitnessLevel1 to FitnessLevel4 default to 3 when unset, and a
                    // playerNumber outside 1 to 4 leaves "FitnessLevel" unchanged.
                    PlayerPrefs.SetInt("FitnessLevel", PlayerPrefs.GetInt("FitnessLevel1", 3));

                    break;
                case 2:

                    PlayerPrefs.SetInt("FitnessLevel", PlayerPrefs.GetInt("FitnessLevel2", 3));

                    break;
                case 3:

                    PlayerPrefs.SetInt("FitnessLevel", PlayerPrefs.GetInt("FitnessLevel3", 3));

                    break;
                case 4:

                    PlayerPrefs.SetInt("FitnessLevel", PlayerPrefs.GetInt("FitnessLevel4", 3));

                    break;

            }
            settingsScript.majPlayersSelector();
            settingsScript.majAILevelSelectors();
            // Interface and SensorManager are looked up by GameObject name on every click, so
            // renaming them in the scene breaks this handler.
            GameObject.Find("Interface").GetComponent<MenuControl>().hidePlayerSelectorPanel();
            if (GameObject.Find("Interface").GetComponent<NavigationMenuPrincipal>().wantToPlayMultiplayer)
            {
                // Only the info message depends on strideType; the check panel and the search run
                // either way.
                if (GameObject.Find("SensorManager").GetComponent<SensorManager>().strideType != 7)
                {
                    GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Scanning for sensor...", 2.0f);
                }

                GameObject.Find("Interface").GetComponent<MenuControl>().showSensorCheckPanel();
                GameObject.Find("SensorManager").GetComponent<SensorManager>().searchSensor();
            }
            

        }
        else
        {
            // Reached when the slot has no stored player, for example slot 3 when numberOfPlayers
            // is 2.
            GameObject.Find("Interface").GetComponent<MenuControl>().showPlayerCreatePanel();


        }
       
    }

    /// <summary>
    /// The colors are applied in order, so later checks win: available, then selected, then
    /// unavailable. The selection is read from settingsScript.selectedPlayer.
    /// </summary>
    public void majSelector()
    {
        if (PlayerPrefs.GetInt("numberOfPlayers", 0) >= playerNumber)
        {
            GetComponent<Image>().color = availableColor;
            fitnessLevelI.color = selectedColor;
            labelPlayer.text = Preferences.selectedPlayerToNom(playerNumber);


        }
            // Overrides the available colors by swapping them between the background and the
            // fitness icon.
            if (settingsScript.selectedPlayer == playerNumber)
        {
            GetComponent<Image>().color = selectedColor;
            fitnessLevelI.color = availableColor;

           

        }
       
        // Applied last, so an unavailable slot shows unavailableColor even when it is the selected
        // one.
        if (PlayerPrefs.GetInt("numberOfPlayers", 0) < playerNumber)
        {
            GetComponent<Image>().color = unavailableColor;
        }

        // Runs for every slot, existing or not, and shows 3 when no level is stored.
        switch (playerNumber)
        {

            case 1:

                fitnessLevelText.text = PlayerPrefs.GetInt("FitnessLevel1", 3).ToString();

                break;
            case 2:

                fitnessLevelText.text = PlayerPrefs.GetInt("FitnessLevel2", 3).ToString();

                break;
            case 3:

                fitnessLevelText.text = PlayerPrefs.GetInt("FitnessLevel3", 3).ToString();

                break;
            case 4:

                fitnessLevelText.text = PlayerPrefs.GetInt("FitnessLevel4", 3).ToString();

                break;

        }

    }


    /// <summary>
    /// Uses the same coloring order as majSelector, but reads the selection from the stored
    /// "selectedPlayer" (default 0, which matches no slot) and leaves the fitness text as it is.
    /// </summary>
    void Start()
    {

        if (PlayerPrefs.GetInt("numberOfPlayers",0) >= playerNumber)
        {
            GetComponent<Image>().color = availableColor;
            fitnessLevelI.color = selectedColor;
            labelPlayer.text = Preferences.selectedPlayerToNom(playerNumber);
        }

        if (PlayerPrefs.GetInt("selectedPlayer", 0) == playerNumber)
        {
            GetComponent<Image>().color = selectedColor;
            fitnessLevelI.color = availableColor;
        }

        if (PlayerPrefs.GetInt("numberOfPlayers", 0) < playerNumber)
        {
            GetComponent<Image>().color = unavailableColor;
        }




    }

    // Update is called once per frame
    void Update()
    {

    }
}
