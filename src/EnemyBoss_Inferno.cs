/*
 * Runs a two-phase boss fight against the active player. Before FiftyThresholdBreached,
 * MeleeMovement walks the boss toward the player until it is within attack range, and counts the
 * attack timer down while canAttack is true. After it, the boss is enraged and RangedMovement
 * wanders between random waypoints, pausing a second at each. AttackSequence stops movement and
 * picks an animator trigger. Claw3, InfernoBlast and SlamSeq restore canAttack and schedule
 * EnableMove two seconds later (InfernoBlast, when enraged, only every third time), which closes
 * the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class EnemyBoss_Inferno : EnemyAI {

	[Header("Attacks")]
	public GameObject infernoClaw;
	public GameObject infernoClaw2;
	public Transform clawCaster;
	public Transform infernoBlast;
	public Transform blastCaster;
	public GameObject infernoSlam;
	public GameObject slamDebuff;

	public GameObject attackUnit;
	public GameObject spawnFx;

	float minionCount;
	/// <summary>
	/// Counts attacks since the last jump attack; on reaching 3 it resets and the jump plays, so
	/// every third attack is a jump.
	/// </summary>
	int basicAttackCount;
	int infernoBlastCount;

	AudioSource m_audio;
	public AudioClip[] clips;

	EnemyHealth health;
	GameManager manager;
	Transform target;
	float distanceToTarget;
	EnemyStatus status;
	Animator anim;
	MonsterSpawner spawner;

	float step;
	float waitForNextAttack;

	bool canMove;
	bool canAttack = true;
	bool attackSucceed;
	bool enraged;
	bool isAttacking;

	/// <summary>
	/// Enraged wander waypoint, set by GetNewPosition whenever EnableMove runs in the enraged
	/// phase.
	/// </summary>
	Vector3 newPosition;

	// Use this for initialization
	void Start ()
	{
		manager = GameManager.instance;
		status = GetComponent<EnemyStatus>();
		health = GetComponent<EnemyHealth>();
		anim = GetComponent<Animator>();
		m_audio = GetComponent<AudioSource>();
		spawner = MonsterSpawner.instance;
		if (!status.boss)
			HpBarManager.instance.CreateMyHpBar (transform);
		Invoke ("EnableMove", 1f);
	}

	// Update is called once per frame
	void Update () {
		// A frozen boss skips both movement and the attack countdown; the enrage flag picks which
		// movement routine runs.
		if (isFrozen)
			return;
		if (!enraged)
			MeleeMovement();
		else
			RangedMovement ();
	}
		
	void MeleeMovement ()
	{
		if (manager.state != GAME_STATE.PLAYING)
			return;

		if (target == null)
			target = ActivePlayer.instance.transform;


		distanceToTarget = Vector3.Distance(transform.position, target.position);

		if (canAttack)
		{
			waitForNextAttack = waitForNextAttack - Time.deltaTime;
			if (waitForNextAttack <= 0)
			{
				canAttack = false;
				waitForNextAttack = status.attackDelay;
				StartCoroutine (AttackSequence());
			}
		}

		if (canMove)
		{
			// Steps toward the player on the XZ plane only, keeping the boss's own height, and
			// stops once within status.attackRange.
			if (distanceToTarget > status.attackRange)
			{
				step = status.moveSpeed * Time.deltaTime;
				anim.SetInteger("speed", 1);
				transform.position = Vector3.MoveTowards (transform.position, new Vector3 (target.position.x, transform.position.y, target.position.z), step);
			}
			else
			{
				anim.SetInteger("speed", 0);
			}
			iTween.LookUpdate (gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1f);
		}
		else
		{
			anim.SetInteger("speed", 0);
		}

	}
	void RangedMovement ()
	{
		if (target == null)
			target = ActivePlayer.instance.transform;

		if (manager.state == GAME_STATE.HOLD)
		{
			anim.SetInteger ("speed", 0);
			return;
		}

		if (isAttacking)
		{
			iTween.LookUpdate (gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1f);
		}

		Walk ();
		// In this phase the countdown runs every frame the game is not on hold, independent of
		// canAttack.
		waitForNextAttack = waitForNextAttack - Time.deltaTime;
		if (waitForNextAttack <= 0)
		{
			canAttack = false;
			waitForNextAttack = status.attackDelay;
			StartCoroutine (AttackSequence());
		}


	}

	void Walk ()
	{
		if (!status.snared)
		{
			// distanceToTarget is reused here for the distance to the waypoint; AttackSequence
			// reads it only in the unenraged branch, where MeleeMovement sets it to the player
			// distance.
			distanceToTarget = Vector3.Distance(transform.position, newPosition);

			if (canMove)
			{
				// Within one unit the waypoint counts as reached, and movement pauses for a second
				// before EnableMove picks the next one.
				if (distanceToTarget > 1f)
				{
					step = status.moveSpeed * Time.deltaTime;
					anim.SetInteger("speed", 2);
					transform.position = Vector3.MoveTowards (transform.position, newPosition, step);
				}
				else
				{
					DestinationReached ();
				}
				iTween.LookUpdate (gameObject, newPosition, 1f);
			}
		}
	}

	void DestinationReached ()
	{
		canMove = false;
		anim.SetInteger("speed", 0);
		Invoke ("EnableMove", 1f);
	}

	void GetNewPosition ()
	{
		// Both coordinates come from the spawner's random range and the height is kept, so with a
		// range of -10 to 10 a waypoint could be (3.2, y, -7.5).
		float xPos = Random.Range (spawner.minRandom, spawner.maxRandom);
		float zPos = Random.Range (spawner.minRandom, spawner.maxRandom);
		newPosition = new Vector3 (xPos, transform.position.y, zPos);
	}
	IEnumerator AttackSequence()
	{
		DisableMove();
		yield return new WaitForSeconds(0.2f);
		iTween.LookUpdate (gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);
		if (!enraged)
		{
			basicAttackCount++;
			if (basicAttackCount > 2)
			{
				basicAttackCount = 0;
				anim.SetTrigger ("jumpAtk_normal");
			}
			else
			{
				if (distanceToTarget < 12)
					anim.SetTrigger ("claw");
				else
					anim.SetTrigger ("fire");
			}
		}
		else
		{	//enraged
			// isAttacking keeps RangedMovement turning toward the player until EnableMove clears
			// it.
			isAttacking = true;
			basicAttackCount++;
			if (basicAttackCount > 2)
			{
				basicAttackCount = 0;
				anim.SetTrigger ("jumpAtk_enraged");
			}
			else
				anim.SetTrigger ("tripleFire");
		}

	}

	void Claw ()
	{
		GameObject clawObj = Instantiate(infernoClaw, clawCaster.position, transform.rotation);
		clawObj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

	}
	void Claw2 ()
	{
		GameObject clawObj = Instantiate(infernoClaw2, clawCaster.position, transform.rotation);
		clawObj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);

	}
	void Claw3 ()
	{
		GameObject clawObj = Instantiate(infernoClaw, clawCaster.position, transform.rotation);
		clawObj.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
		// Claw3 ends the claw combo: unlike Claw and Claw2, it lets the next countdown start and
		// resumes movement after two seconds.
		canAttack = true;
		Invoke ("EnableMove", 2f);
	}

	void LookAt ()
	{
		iTween.LookUpdate (gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1f);
	}
	void InfernoBlast ()
	{
		Transform bomb = EZ_PoolManager.Spawn (infernoBlast, blastCaster.position, transform.rotation);
		bomb.GetComponent<EnemyBomb>().Shoot (transform, Random.Range(0.95f, 1.05f) * status.damage, target.position);
		canAttack = true;
		waitForNextAttack = status.attackDelay;
		infernoBlastCount++;
		// Unenraged, every blast ends the attack and resumes movement in two seconds; enraged,
		// movement resumes only on every third blast, so counts 1 and 2 keep the boss standing and
		// 3 resets the count.
		if (!enraged)
		{
			infernoBlastCount = 0;
			Invoke ("EnableMove", 2f);
		}
		else
		{
			if (infernoBlastCount >= 3)
			{
				infernoBlastCount = 0;
				Invoke ("EnableMove", 2f);
			}
		}

	}
	void InfernoSlam ()
	{
		Instantiate (infernoSlam, transform.position, infernoSlam.transform.rotation);
		StartCoroutine (SlamSeq());
	}

	IEnumerator SlamSeq ()
	{
		CamShaker.instance.EarthQuake (0.5f, 1f);

		float radius = 20f;
		// Only colliders on the Hero layer within 20 units are found, and only the first one is
		// hit.
		Collider[] col = Physics.OverlapSphere(transform.position, radius, 1<<LayerMask.NameToLayer("Hero"));           
		if (col.Length > 0)
		{
			// If the first collider has no PlayerHealth, the null reference throws and the empty
			// catch skips the rest of this hit without stopping the sequence.
			try
			{
				PlayerHealth player = col[0].GetComponent<PlayerHealth>();
				player.TakeDamage (transform, status.damage);
				if (!(player.block || player.guard))
					col[0].GetComponent<PlayerHealth>().Stun (4f);
			}
			catch{}
		}
		yield return new WaitForSeconds (2f);
		CamShaker.instance.ResetShake ();
		CamShaker.instance.EarthQuake (0.5f, 2f);

		col = Physics.OverlapSphere(transform.position, radius, 1<<LayerMask.NameToLayer("Hero"));           
		if (col.Length > 0)
		{
			try
			{
				PlayerHealth player = col[0].GetComponent<PlayerHealth>();
				player.TakeDamage (transform, status.damage);
				if (!(player.block || player.guard))
				{
					// Three separate debuff instances are applied, each with status.damage and a
					// five-second duration.
					if (slamDebuff)
					{
						GameObject instance = Instantiate (slamDebuff, Vector3.zero, Quaternion.identity);
						instance.GetComponent<PlayerDebuff>().InflictDebuff (col[0].transform, status.damage, 5f);
						instance = Instantiate (slamDebuff, Vector3.zero, Quaternion.identity);
						instance.GetComponent<PlayerDebuff>().InflictDebuff (col[0].transform, status.damage, 5f);
						instance = Instantiate (slamDebuff, Vector3.zero, Quaternion.identity);
						instance.GetComponent<PlayerDebuff>().InflictDebuff (col[0].transform, status.damage, 5f);
					}

				}
			}
			catch{}
		}

		canAttack = true;
		Invoke ("EnableMove", 2f);

	}

	void Summon ()
	{
		MonsterSpawner spawner = MonsterSpawner.instance;
		// Units appear at spawner positions 5 and 6, so spawnPos needs at least seven entries.
		int[] indices = {5, 6};
		for (int i = 0; i < 2; i++)
		{
			GameObject unit = Instantiate (attackUnit, spawner.spawnPos [indices [i]].position, Quaternion.identity);
			unit.GetComponent<EnemyHealth>().SummonUnit (this);
			Instantiate (spawnFx, spawner.spawnPos [indices [i]].position, spawnFx.transform.rotation);
		}
		// OneMinionKilled counts this down and calls AllMinionsDead when it reaches zero.
		minionCount = 2;

	}

	void AllMinionsDead ()
	{

	}

	void DisableMove ()
	{
		canMove = false;
		anim.SetInteger ("speed", 0);
	}
	void EnableMove ()
	{
		// While enraged, each movement restart picks a fresh waypoint and ends the face-the-player
		// part of an attack.
		if (enraged)
		{
			GetNewPosition();
			isAttacking = false;
		}
		canMove = true;
	}

	void PlaySound(int index)
	{
		m_audio.PlayOneShot(clips[index]);
	}

	public override void Pull (Transform source, float distance, float maxDistance)
	{

	}

	public override void Hit ()
	{

	}
	public override void Dead ()
	{
		StopAllCoroutines ();
		enabled = false;
	}
	public override void SetTarget (Transform source)
	{

	}

	public override void SetMove (bool state)
	{
		canMove = state;
	}

	public override void OneMinionKilled ()
	{
		minionCount--;
		if (minionCount == 0)
		{
			AllMinionsDead ();
		}
	}

	public override void FiftyThresholdBreached()
	{
		// Enrage sets move speed to 4, restarts the attack timer and the jump count, halts
		// movement until an attack ends, plays the rage animation and summons minions.
		enraged = true;
		status.moveSpeed = 4;
		waitForNextAttack = status.attackDelay;
		DisableMove ();
		basicAttackCount = 0;
		anim.SetTrigger ("rage");
		Summon ();

	}
	public override void Freeze (Freeze src)
	{
		base.Freeze (src);
		if (freezeImmunity)
			return;
		isFrozen = true;
		anim.speed = 0;
	}

	public override void EndFreeze ()
	{
		base.EndFreeze ();
		isFrozen = false;
		anim.speed = 1;
	}
}
