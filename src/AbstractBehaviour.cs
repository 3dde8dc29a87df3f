using UnityEngine;

/// <summary>
/// Base of the rider kit's behaviours (CharacterMotor, Movement, FootstepHandler). The components
/// they share are found in Awake, so they are there before any Start reads them.
/// </summary>
public abstract class AbstractBehaviour : MonoBehaviour
{
    protected Rigidbody m_Rigidbody;
    protected CharacterMotor m_Motor;
    protected AudioSource m_Audio;

    protected virtual void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Motor = GetComponent<CharacterMotor>();
        m_Audio = GetComponent<AudioSource>();
    }
}
