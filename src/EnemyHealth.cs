/*
 * Enemy health that moves the EnemyAI state to Damaged on a hit, to Dead on death and back to
 * Chase when invincibility ends with health left, then removes the dead enemy after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHealth : Health
{

	public EnemyAI ai;

	public EnemyHealth()
	{
	}

	// Use this for initialization
	public override void Start () 
	{

		base.Start();
		ai = GetComponent(  typeof ( EnemyAI ) ) as EnemyAI;
	}

	public override void Dead()
	{
		ai.state = EnemyAI.State.Dead;
		GetComponent<MoveOnPath3>().m_Animator.SetTrigger("Dead");
		StartCoroutine("DestroyCharacter");
	}

	public override void Knockback(Vector3? origin)
	{
		GetComponent<MoveOnPath3>().touched = true;
		ai.state = EnemyAI.State.Damaged;
	}
	
	/// <summary>
	/// Drops the capsule collider at once, then destroys the whole object two seconds later; Dead
	/// starts it by name.
	/// </summary>
	IEnumerator DestroyCharacter()
	{
		Destroy(GetComponent<CapsuleCollider>());
		yield return new WaitForSeconds(2.0f);
		Destroy(gameObject);
	}
	
	public override void EndInvincibility()
	{

		base.EndInvincibility();
		if((currentHealth > 0))
		{
		
			ai.state = EnemyAI.State.Chase;
		
		}
	}

}
