/*
 * While the motor reports ground contact and the body moves, plays a random footstep clip at a
 * random volume, then waits interval seconds; otherwise it checks again next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class FootstepHandler : AbstractBehaviour
{

	public AudioClip[] sounds;

	public float interval = 0.1f;
	public float vol = 0.2f;
	public float volVarience = 0.4f;
	// Use this for initialization
	IEnumerator Start () 
	{
		while(true)
		{

			float vel = m_Rigidbody.velocity.magnitude;
			if ( m_Motor.collision.grounded && vel > 0.01f )
			{
				m_Audio.volume = UnityEngine.Random.Range( vol / volVarience, vol * volVarience );
				// Integer Random.Range excludes its upper bound, so the index stays inside the
				// array.
				m_Audio.clip = sounds[ UnityEngine.Random.Range( 0, sounds.Length ) ];
				m_Audio.Play();
				yield return new WaitForSeconds( interval );
			}
			else
				yield return null;
		}
	}

}
