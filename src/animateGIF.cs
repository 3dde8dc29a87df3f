/*
 * Loops through frames on a timer. The first swap comes 0.05 s after Start, then one comes every
 * frameRate seconds, wrapping from the last frame back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class animateGIF : MonoBehaviour {

	public Sprite[] frames;
	private int currentImage;
	public float frameRate = 0.05f;
	
	// Use this for initialization
	void Start () {
		currentImage = 0;
		InvokeRepeating("ChangeImage", 0.05f, frameRate);
	}
	
	void ChangeImage()
	{
		if(currentImage == (frames.Length - 1)){
			currentImage = 0;
		} else {
			currentImage ++;
		}
		GetComponent<Image>().sprite = frames[currentImage];
	}
}
