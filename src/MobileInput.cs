/*
 * Routes Jump, DemiTour and Petard actions, from UI calls or from Input buttons polled in
 * LateUpdate, to the PlayerExtras on the Player-tagged object. Cancel hides the no-sensor panel if
 * it is shown, and otherwise toggles the quit panel.
 */
using UnityEngine;

public class MobileInput : MonoBehaviour
{
    public GameObject input;
    public Vector2 joystickValue;
    public void StoreJoystick(Vector2 value)
    {
        joystickValue = value;
    }
    public void Jump()
    {
        input.GetComponent<PlayerExtras>().onJump();
        // bouton launcher
        if (!Preferences.Instance.firstJumpDone)
        {
            // Until Preferences records the first jump, each jump also notifies the AfficheBouton
            // on this same object.
            GetComponent<AfficheBouton>().onTouchButton();
        }
    }
    public void Petard()
    {
        input.GetComponent<PlayerExtras>().onPetard();
    }
    public void DemiTour()
    {
        input.GetComponent<PlayerExtras>().onDemiTour();
        // bouton launcher
        if (!Preferences.Instance.firstJumpDone)
        {
            GetComponent<AfficheBouton>().onTouchButton();
        }
    }
    void Awake()
    {

    }
    void LateUpdate()
    {
        // Looked up again each frame while no Player-tagged object exists, so buttons do nothing
        // until one appears.
        if (input == null)
        {
            input = GameObject.FindGameObjectWithTag("Player");
        }
        if (input != null)
        {
            if (Input.GetButtonDown("Jump"))
            {
                Jump();
            }
            // Both buttons feed one branch, so pressing both together makes one U-turn.
            if (Input.GetButtonDown("UTurn") || Input.GetButtonDown("xButton"))
            {
                DemiTour();
            }
            if (Input.GetButtonDown("Petard"))
            {
                Petard();
            }
            if (Input.GetButtonDown("Cancel"))
            {
                if (GameObject.Find("Interface").GetComponent<MainMenuControl>().isShowingNoSensorPanel)
                {
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().hidenoSensorPanel();
                }
                else
                {
                    GameObject.Find("Interface").GetComponent<MainMenuControl>().ToggleQuitPanel();
                }
            }
        }
    }
}
