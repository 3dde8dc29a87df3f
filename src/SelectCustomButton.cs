/*
 * Gives the Selectable on the same GameObject explicit navigation to four assigned neighbours.
 * This is set in Awake when any neighbour is assigned, or whenever majSelectable is called. For an
 * InputField, Tab while it is focused moves selection to the right neighbour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCustomButton : MonoBehaviour
{
    public Selectable leftButton;
    public Selectable rightButton;

    public Selectable topButton;
    public Selectable bottomButton;


    public void majSelectable()
    {
        Navigation customNav = new Navigation();

        //configurer le type de navigation
        customNav.mode = Navigation.Mode.Explicit;

        customNav.selectOnLeft = leftButton;
        customNav.selectOnRight = rightButton;
        customNav.selectOnUp = topButton;
        customNav.selectOnDown = bottomButton;

        // The whole struct is replaced, so any unassigned direction stays null and offers no
        // navigation that way.
        GetComponent<Selectable>().navigation = customNav;

    }

    private void Awake()
    {
        if (leftButton != null || rightButton != null || topButton != null || bottomButton != null)
        {
            majSelectable();
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<InputField>()!=null)
        {
            if ((Input.GetKeyDown(KeyCode.Tab)) && (GetComponent<InputField>().isFocused))
            {
                rightButton.Select();
            }
        }
      

    }
}
