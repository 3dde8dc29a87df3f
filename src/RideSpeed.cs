/*
 * Scales the ride animation speed with the path mover's speed while layer 0 plays "Ride", and
 * resets it to 1 in any other state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RideSpeed : MonoBehaviour {

    public Animator anim;
    public MoveOnPath3 mop;

    public bool isNewCharacter = false;

    // Use this for initialization
    private void Start() {
        anim = GetComponent<Animator>();
        mop = GetComponent<MoveOnPath3>();
    }

    // Update is called once per frame
    private void Update() {
        if (anim == null) {
            anim = GetComponent<Animator>();
        }
        if (mop == null) {
            mop = GetComponent<MoveOnPath3>();
        }
        var animationName = "Ride";
        if (anim.GetCurrentAnimatorStateInfo(0).IsName(animationName) && mop != null) {
            if (isNewCharacter) {
                // Effective factor 0.5, so a speed of 10 gives 5; Abs keeps a reverse speed
                // positive.
                anim.speed = Mathf.Abs((mop.speed*2.5f)/5);
            } else {
                // Effective factor 0.72, so a speed of 10 gives 7.2.
                anim.speed = Mathf.Abs((mop.speed*3.6f)/5);
            }
        } else {
            anim.speed = 1f;
        }
    }
}
