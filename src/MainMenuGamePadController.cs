/*
 * Gives the assigned button focus at start and, each frame, logs the index of any joystick 1
 * button pressed that frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuGamePadController : MonoBehaviour
{

    public Button firstButton;
    void Start()
    {
        firstButton.Select();


    }

    void LateUpdate()
    {
        
       // Only button indices 0 to 19 are checked.
       for(int i=0; i<20;i++)
        {
            if (Input.GetKeyDown("joystick 1 button "+i))
            {
                Debug.Log(i.ToString());
            }
        }

       if (Input.GetKeyDown(KeyCode.UpArrow))
        {
        }




    }
}
