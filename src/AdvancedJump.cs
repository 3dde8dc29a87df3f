using UnityEngine;

/// <summary>
/// The racer's jump when a button (the Flic button) asks for it: the same jump as the jump key.
/// </summary>
public class AdvancedJump : MonoBehaviour
{
    public void OnJump()
    {
        GetComponent<PlayerExtras>().onJump();
    }
}
