using UnityEngine;

/// <summary>
/// Per-jumper settings: whether the player reacts and the jump factor JumperScript applies.
/// </summary>
public class JumperType : MonoBehaviour
{
    public bool player = false;
    public bool run = true;
    public bool ride = true;
    public float jumpAmount = 1f;

}
