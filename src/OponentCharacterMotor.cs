/*
 * Holds animator and body transform lists; its Start and Update are empty.
 */
using UnityEngine;

public class OponentCharacterMotor : MonoBehaviour
{

    [HideInInspector]
    public Animator[] listeAnimator;

    public Transform[] listeBody;

    void Start()
    {

    }

    void Update()
    {

    }

   
}
