using UnityEngine;

public class AdvancedMovement : Movement
{
    public override void Update()
    {
        base.Update();

        if (m_Animator)
        {
            //get the flat speed, the magnitude of the velocity we'd get if we ignored y
            Vector3 flatVel = m_Rigidbody.velocity;
            // Dropping y keeps falling or jumping out of the Speed value.
            flatVel.y = 0;

            //these parameters are set on the avatar's animator to manage which and how animations play.
            m_Animator.SetBool("Grounded", m_Motor.collision.grounded);
            // Speed is in world units per second, so animator thresholds must use the same scale.
            m_Animator.SetFloat("Speed", flatVel.magnitude);
        }
    }
}
