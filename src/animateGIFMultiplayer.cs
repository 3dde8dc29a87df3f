/*
 * Animates the Image on its GameObject in two alternating phases, driven by a repeating timer.
 * Each phase waits for tempsAttente, then plays its frames and hands over to the other phase.
 * Phase one steps through frames one at a time, and phase two steps through frames2 three at a
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class animateGIFMultiplayer : MonoBehaviour
{

    public Sprite[] frames;
    public Sprite[] frames2;
    public float tempsAttente;
    float attenteEnCours;
    public float frameRate = 0.05f;
    private int currentImage;
    bool partie1 = true;
    // Start is called before the first frame update
    void Start()
    {
         currentImage = 0 ;
        // frameRate is read here only once, so later changes alter the step of attenteEnCours but
        // not the timer interval.
        InvokeRepeating("ChangeImage", 0.05f, frameRate);
    }

    void ChangeImage()
    {
        if (partie1)
        {
            if (attenteEnCours > tempsAttente)
            {
                // The index grows before display, so after the wait the first shown sprite is
                // frames[1]. On the last frame it wraps to frames[0] and restarts the wait.
                if (currentImage == frames.Length - 1)
                {
                    currentImage = 0;
                    partie1 = false;
                    attenteEnCours = 0;
                }
                else
                    currentImage++;
                GetComponent<Image>().sprite = frames[currentImage];


            }
           

        }
        // Checked in the same call right after phase one, but the reset wait keeps phase two from
        // advancing at once unless tempsAttente is negative.
        if (!partie1)
        {
            if (attenteEnCours > tempsAttente)
            {
                // Steps by three, so with 10 sprites in frames2 it shows 3, 6, 9, then 0; a length
                // under 4 never gets past 0.
                if (currentImage >= frames2.Length - 3)
                {
                    currentImage = 0;
                    partie1 = true;
                    attenteEnCours = 0;
                }
                else
                    currentImage=currentImage+3;
                GetComponent<Image>().sprite = frames2[currentImage];

            }
            
        }
       

        attenteEnCours += frameRate;
    }

}
