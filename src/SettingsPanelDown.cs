using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Opens a panel when down is pressed while that panel's default selectable is focused.
/// </summary>
public class SettingsPanelDown : MonoBehaviour {
    public SettingsMenuControl settingsMenu;

    void Update () {
		// With nothing selected currentSelectedGameObject is null and no panel opens. Each show
		// method ignores calls for a panel that is already open.
		if(Input.GetKeyDown("down") && EventSystem.current.currentSelectedGameObject == settingsMenu.HRFlicDefaultSelectable.gameObject){
            settingsMenu.showHRFlicPanel();
        }

        if(Input.GetKeyDown("down") && EventSystem.current.currentSelectedGameObject == settingsMenu.sensorDefaultSelectable.gameObject){
            settingsMenu.showSensorPanel();
        }

        if(Input.GetKeyDown("down") && EventSystem.current.currentSelectedGameObject == settingsMenu.UploadDefaultSelectable.gameObject){
            settingsMenu.showUploadPanel();
        }

        if(Input.GetKeyDown("down") && EventSystem.current.currentSelectedGameObject == settingsMenu.usersDefaultSelectable.gameObject) {
            settingsMenu.showUsersPanel();
        }
    }
}
