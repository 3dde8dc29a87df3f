/*
 * Drives a dot matrix display that shows one text, either steady or blinking. Start takes the
 * display's controller and, for a distance sign, builds the text from distanceToGo; a blinking
 * display then queues a command sequence that renews itself.
 */
using Leguar.DotMatrix;
using UnityEngine;
using UnityEngine.UI;

public class DotMatrixDisplayClignotant : MonoBehaviour {

    public DotMatrix dotMatrixDisplayInScene;
    public bool clignoter;
    private float tempsEnCours;
    Controller controller;
    public string texteAAfficher = string.Empty;
    /// <summary>
    /// Length of each shown phase and each blank phase of the blink, 0.5 by default.
    /// </summary>
    public float tempsAffichageClignotement = 500f / 1000f;
    private bool texteAffiche = true;
    public bool indicateurDistance;
    public float distanceToGo;
    public Sprite spriteText;
    public Sprite spriteVide;
    public SpriteRenderer cadreImage;
    string toGoComplement = "k to go";


    // Use this for initialization
    void Start () {
        cadreImage.sprite = spriteText;
        controller = dotMatrixDisplayInScene.GetController();
        if (indicateurDistance)
        {
            if (Preferences.Instance.ridingMode)
            {
                texteAAfficher = distanceToGo.ToString() + toGoComplement;
            }
            else
            {
                // Outside riding mode the distance is divided by 2.5 and rounded to one decimal,
                // so 10 gives 4 and the sign reads 4k to go, while 7 gives 2.8.
                float dist = Mathf.Round((distanceToGo / 2.5f) * 10f)/10f;
                texteAAfficher = dist.ToString() + toGoComplement;
            }
            
        }
        if (clignoter)
        {
            restartAfficheur();
        }
        else
        {
            controller.AddCommand(new TextCommand(texteAAfficher) { HorPosition = AbsCmdPosition.HorPositions.Center });
        }

    }


    /// <summary>
    /// Queues text, pause, blank text and pause, then a callback to this method that queues the
    /// same five commands again. The blink therefore repeats for as long as the controller keeps
    /// working through its queue.
    /// </summary>
    void restartAfficheur()
    {
        controller.AddCommand(new TextCommand(texteAAfficher) { HorPosition = AbsCmdPosition.HorPositions.Center });
        controller.AddCommand(new PauseCommand(tempsAffichageClignotement));
        controller.AddCommand(new TextCommand(string.Empty) { HorPosition = AbsCmdPosition.HorPositions.Center });
        controller.AddCommand(new PauseCommand(tempsAffichageClignotement));
        controller.AddCommand(new CallbackCommand(restartAfficheur));

    }



    void FixedUpdate () {
		
	}
}
