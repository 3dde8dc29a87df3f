using UnityEngine;

/// <summary>
/// Drives a Rigidbody leftward at a constant speed of 100/temps. A temps of 5 gives 20 units/s.
/// After it has moved xx−1 units left of its start, the Animator flag "mourir" is set, and the
/// object is destroyed once the "Mort" state plays.
/// </summary>
public class moveToStart : MonoBehaviour
{
    public float temps;
    float x0;
    float vv;
    public float xx = 100;
    // Start is called before the first frame update
    void Start()
    {
        x0 = transform.position.x;
        vv = 100f / temps;
    }

    private void FixedUpdate()
    {
        // Adding −vx−vv as a velocity change sets the x velocity to exactly −vv each step and
        // leaves y and z as they are.
        GetComponent<Rigidbody>().AddForce(new Vector3(-GetComponent<Rigidbody>().velocity.x - vv, 0f, 0f), ForceMode.VelocityChange);
        if (transform.position.x < x0 - xx + 1.0f)
        {
            GetComponent<Animator>().SetBool("mourir", true);
        }
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Mort"))
        {
            Destroy(this.gameObject);
        }
    }
}
