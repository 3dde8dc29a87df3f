/*
 * Counts Increase calls and shows the total as "x" plus the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class Counter : MonoBehaviour
{
    int value;
	Text text;
    void Start()
    {
        text = GetComponent<Text>();
    }
    public void Increase()
	{
        value++;
        text.text = "x" + value;
	}
}
