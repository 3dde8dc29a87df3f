/*
 * Opens the settings panel named by type1 when this UI element gains selection, so moving focus
 * onto a tab switches panels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SettingsMenuMove : MonoBehaviour, ISelectHandler {
    public int type1;

    public SettingsMenuControl settingsMenu;

    public void OnSelect(BaseEventData eventData) {
        // Activate corresponding panel

        if(type1 != settingsMenu.selectedPanel) {

            // type1 must hold one of the panel constants; any other value, including 0, opens
            // nothing.
            switch(type1) {
                case SettingsMenuControl.SENSOR_PANEL:
                    settingsMenu.showSensorPanel();
                    break;

                case SettingsMenuControl.USERS_PANEL:
                    settingsMenu.showUsersPanel();
                    break;

                case SettingsMenuControl.HR_FLIC_PANEL:
                    settingsMenu.showHRFlicPanel();
                    break;

                case SettingsMenuControl.UPLOAD_PANEL:
                    settingsMenu.showUploadPanel();
                    break;
            }
        }
    }
}
