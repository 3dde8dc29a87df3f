/*
 * Reacts to trigger contacts for a racer that has PlayerExtras. Jumper pads make the racer jump,
 * using the pad's JumperType factor when one is present. Half-turn and teleport zones act only on
 * racers not tagged "Player". A teleport moves the racer to the target x and y and keeps its z.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class JumperScript : MonoBehaviour
{
    PlayerExtras _playerExtra;

    void Start()
    {
        _playerExtra = GetComponent<PlayerExtras>();
    }

    void OnTriggerEnter(Collider collision)
    {
        if (_playerExtra == null)
        {
            _playerExtra = GetComponent<PlayerExtras>();
        }
        if (collision.gameObject.tag == "Jumper" && _playerExtra != null)
        {
            JumperType jumperType = collision.gameObject.GetComponent<JumperType>();
            // Other racers react to every jumper. The player reacts only to jumpers whose
            // JumperType has player set.
            if (gameObject.tag != "Player" || (jumperType != null && jumperType.player))
            {
                if (gameObject.tag != "Roues")
                {
                    // A jumper without JumperType triggers the jump with whatever jumpFactor was
                    // set before.
                    if (jumperType == null)
                    {
                        _playerExtra.onJump();
                        return;
                    }
                    _playerExtra.jumpFactor = jumperType.jumpAmount;
                    _playerExtra.onJump();
                }
            }
        }
        if (collision.gameObject.tag == "Demitour")
        {
            if (gameObject.tag != "Player")
            {
                GetComponent<PlayerExtras>().onDemiTour();
            }
        }
        if (collision.gameObject.tag == "Teleportation")
        {
            if (gameObject.tag != "Player")
            {
                Vector3 v1 = collision.gameObject.GetComponent<Teleportation>().vectorTeleportation;
                transform.position = new Vector3(v1.x, v1.y, transform.position.z);
            }



        }
    }
}
