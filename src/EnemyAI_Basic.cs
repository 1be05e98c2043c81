/*
 * Drives a melee enemy each frame while the game is in the PLAYING state. It counts down the
 * attack cooldown, and unless frozen either drifts toward a pull center or chases the active
 * player inside vision range. In attack range and off cooldown, AttackSequence locks movement,
 * turns the enemy and triggers the attack animation. Attack damages the first hero near the caster
 * point and re-enables movement two seconds later.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Basic : EnemyAI
{
	GameManager manager;
	public Transform caster;
	public Transform hitFx;
	/// <summary>
	/// canAttack and waitForNextAttack form the cooldown: waitForNextAttack is set to
	/// status.attackDelay before each attack and counted down until canAttack returns.
	/// </summary>
	bool canAttack = true;
	
	Transform target;
	float distanceToTarget;
	public float attackRadius;
	public float stunduration;
	
	
	public GameObject debuff;
	public float debuffDuration;
	EnemyStatus status;
	Animator anim;
	
	float step;
	
	
	
	float waitForNextAttack;
	bool canMove;
	float chaseTimeOutsideVision;
	bool chasing;
	

	Transform center;
	float pullDistance;
	float releaseDistance;
	bool pulled;

	[Header("specials")]
	public bool instaAttack;
	public bool shakeOnHit;
	public bool superArmorOnAttack;
	public GameObject specialFx;
	public Transform specialFxPos;
	void Start ()
	{
		manager = GameManager.instance;
		status = GetComponent<EnemyStatus> ();
		
		anim = GetComponent<Animator> ();
		if(!status.boss)
		HpBarManager.instance.CreateMyHpBar(transform);
		
		// canMove starts false, so the enemy stays put for its first second.
		Invoke("EnableMove",1);
	}
	void Update ()
	{
		if(manager.state == GAME_STATE.PLAYING)
		{
		if(target == null)
		target = ActivePlayer.instance.transform;
		
		
		if(!canAttack)
		{
			
			waitForNextAttack -= Time.deltaTime;
			if(waitForNextAttack <= 0)
			{
				canAttack = true;
			}
		}
		
		if(!isFrozen)
		{
		// While pulled, distanceToTarget holds the distance to the pull center, not to the player.
		if(pulled && center)
		{
			
			// A snared enemy leaves Update here, so it is neither dragged nor chasing.
			if(status.snared)
			return;
			
			distanceToTarget = Vector3.Distance(transform.position,center.position);
			// Beyond releaseDistance the pull ends; beyond pullDistance the enemy is dragged at 20
			// units per second, keeping its own height.
			if(distanceToTarget > releaseDistance)
			pulled = false;
			
			if(distanceToTarget > pullDistance)
			{
				step = 20 * Time.deltaTime;
				transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x,transform.position.y,center.position.z), step);
			}
		}
		else
		{
		pulled = false;
		distanceToTarget = Vector3.Distance(transform.position,target.position);
		
		if(distanceToTarget <= status.visionRange)
		{
			
			chasing = true;
			
		
			if(canMove)
			{
			if(distanceToTarget > status.attackRange)
			{
				
				step = status.moveSpeed * Time.deltaTime;
				anim.SetFloat("speed",1);
				transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x,transform.position.y,target.position.z), step);
			
				
			}
			else 
			{
				anim.SetFloat("speed",0);
				
				
				
				// Returning here also skips the LookUpdate below, so the enemy stops turning while
				// in range on cooldown.
				if(!canAttack)
				return;
				
				waitForNextAttack = status.attackDelay;
				
				StartCoroutine(AttackSequence());
				
				
			}
				iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),1);
			}
			
		}
		}
		}
		
		}
		else
		{
			anim.SetFloat("speed",0);
		}
	}
	void Attack()
	{
		
		// status.damage 100 gives a roll from 95 to 105.
		float damage = Random.Range(0.95f * status.damage, 1.05f * status.damage);
		
		// Only Hero-layer colliders are found; the first is treated as the player hit.
		Collider[] players = Physics.OverlapSphere(caster.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));
		

		// With no hero in range, players[0] throws and the catch skips the hit, while shake,
		// special effect and armor reset below still run.
		try
		{
			
		PlayerHealth heroHealth = players[0].transform.GetComponent<PlayerHealth>();
		heroHealth.TakeDamage(transform,damage);
       
		
		// Blocking or guarding prevents only the debuff, not the damage or the stun.
		if(heroHealth.block || heroHealth.guard)
		{
			
		}
		else
		{
			if(debuff)
			{
			GameObject newDebuff = Instantiate(debuff, Vector3.zero,Quaternion.identity);
			newDebuff.GetComponent<PlayerDebuff>().InflictDebuff(players[0].transform ,damage, debuffDuration);
			}
				
		}
		players[0].transform.GetComponent<PlayerHealth>().Stun(stunduration);
		if(hitFx)
			{
			
			EZ_PoolManager.Spawn (hitFx, players[0].transform.position + Vector3.up * 2  , Quaternion.identity);
			}
		}
		catch
		{
		
		
		}
		
		
		if(shakeOnHit)
		{
			CamShaker.instance.ShakeWithParam(.5f,.3f);
		}
		if(specialFx)
		{
		Instantiate(specialFx, specialFxPos.position, specialFx.transform.rotation);
		}
		

		if(superArmorOnAttack)
			GetComponent<EnemyHealth>().SuperArmor(false);
		

		Invoke("EnableMove",2);
	}
	
	IEnumerator AttackSequence()
	{
		
		status.GetReady();
		
		
		if(superArmorOnAttack)
			GetComponent<EnemyHealth>().SuperArmor(true);
		
		DisableMove();
		canAttack = false;
		
		if(!instaAttack)
		yield return  new WaitForSeconds(0.2f);
		
		
		iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),.5f);

		anim.SetTrigger("attack");
		
	}
	void DisableMove()
	{
		canMove = false;
	}
	void EnableMove()
	{
		canMove = true;
	}
	
	public override void Pull(Transform source , float distance, float maxDistance)
	{
		if(status.antipull)
		{
			pulled = false;
			center = null;
			return;
		}
		
		
		
		if(source == null)
		{
			pulled = false;
			center = null;
			return;
		}
		pulled = true;
		center = source;
		pullDistance = distance;
		releaseDistance = maxDistance;
		
	}
	
	public override void Hit ()
	{
		// Each hit delays the next attack by 0.2 seconds until the wait reaches 0.8; e.g. 0.7
		// becomes 0.9, after which hits add nothing.
		if(waitForNextAttack < .8f)
		{
			canAttack = false;
			waitForNextAttack += 0.2f;
		}
	}

	public override void Dead()
	{
		StopAllCoroutines ();
		enabled = false;
	}

	public override void SetTarget(Transform source)
	{
		
		chasing = true;
		
	}
	public override void SetMove(bool state)
	{
		canMove = state;
	}

	public override void Freeze(Freeze src)
	{
		base.Freeze(src);

		// base.Freeze runs even for immune enemies; only the local freeze effects are skipped.
		if(freezeImmunity)
		return;

		isFrozen = true;
		anim.speed = 0;

		status.health.SuperArmor(true);
		// Clearing center ends any pull, since the pull branch needs a center.
		center = null;
		DisableMove();
	}
	public override void EndFreeze()
	{
		base.EndFreeze();
		isFrozen = false;
		status.health.SuperArmor(false);
		anim.speed = 1;
		EnableMove();
	}
}
