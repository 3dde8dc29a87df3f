using UnityEngine;

/// <summary>
/// Sets an AI racer's speed from the AI level (PlayerPrefs "AILevel"). A level is a speed in km/h on
/// the scale of FitnessLevel (Preferences.niveauJoueurEquivalent), and MoveOnPath3 runs an AI at
/// 3.2 m/s times kSpeed, so kSpeed is the level in m/s over 3.2.
/// </summary>
public class AISpeedModifier : MonoBehaviour
{
    public int ailevel;

    void Awake()
    {
        ailevel = PlayerPrefs.GetInt("AILevel", 3);
        updatekSpeed();
    }

    public void updatekSpeed()
    {
        GetComponent<PlayerExtras>().kSpeed = ailevel / 3.6f / 3.2f;
    }
}
