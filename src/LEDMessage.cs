/*
 * Blinks a sprite frame. Start shows the text sprite. While clignoter is true, a coroutine waits
 * tempsAffichageClignotement, shows the empty sprite, waits again and restores the text. Clearing
 * clignoter stops the blinking after the current cycle, with the text left visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LEDMessage : MonoBehaviour
{
    float tempsEnCours;

    public Sprite spriteText;
    public Sprite spriteVide;
    public SpriteRenderer cadreImage;
    public bool clignoter=true;
    public float tempsAffichageClignotement=0.5f;

    // Use this for initialization
    void Start()
    {
        cadreImage.sprite = spriteText;
        if (clignoter)
        {
            StartCoroutine(restartAfficheur());
        }
        
    }

    IEnumerator restartAfficheur(){
        yield return new WaitForSeconds(tempsAffichageClignotement);
        cadreImage.sprite = spriteVide;
        yield return new WaitForSeconds(tempsAffichageClignotement);
        cadreImage.sprite = spriteText;
        if (clignoter)
        {
            // Each cycle starts a new coroutine instead of looping inside the same one.
            StartCoroutine(restartAfficheur());
        }
    }
}
