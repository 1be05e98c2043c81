/*
 * Drives a stationary boss that attacks the active player in a fixed loop. After a one-second
 * start delay, Update counts waitForNextAttack down while canAttack is true. When it runs out,
 * Update clears canAttack and starts AttackSequence, which turns the boss toward the player and
 * fires the "shoot" trigger. DragonBlast launches a pooled projectile and starts BlastSeq, which
 * spawns the flame wall half a second later. Only then does BlastSeq set canAttack again, so no
 * new countdown begins before the wall appears. Freezing halts both the countdown and the
 * animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class EnemyBoss_FDragon : EnemyAI {

	[Header("Attacks")]
	public Transform dragonBlast;
	public Transform blastCaster;
	public GameObject flameWall;
	public Transform wallCaster;

	AudioSource m_audio;
	public AudioClip[] clips;

	EnemyHealth health;
	GameManager manager;
	Transform target;
	float distanceToTarget;
	EnemyStatus status;
	Animator anim;
	MonsterSpawner spawner;

	/// <summary>
	/// Counts down in seconds and starts at 0, so the first attack begins on the first playing
	/// frame after attacks are enabled.
	/// </summary>
	float waitForNextAttack;

	bool canAttack;
	bool attackSucceed;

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
		Invoke ("EnableAttack", 1f);
	}

	void EnableAttack ()
	{
		// If the boss is frozen when this fires, it tries again a second later, so attacks do not
		// stay off for the rest of the fight.
		if (isFrozen)
		{
			Invoke ("EnableAttack", 1f);
			return;
		}
		canAttack = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (manager.state != GAME_STATE.PLAYING)
			return;
		
		if (target == null)
			target = ActivePlayer.instance.transform;
		
		if (isFrozen)
			return;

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
	}

	IEnumerator AttackSequence ()
	{
		yield return new WaitForSeconds (0.2f);
		LookAt ();
		anim.SetTrigger ("shoot");
	}

	void LookAt ()
	{
		iTween.LookUpdate (gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.3f);
	}

	void DragonBlast ()
	{	
		CamShaker.instance.EarthQuake (0.5f, 0.3f);

		Transform bullet = EZ_PoolManager.Spawn (dragonBlast, blastCaster.position, transform.rotation);
		// Damage is scaled by a random factor in [0.95, 1.05], so with damage 100 the shot deals
		// between 95 and 105.
		bullet.GetComponent<EnemyProjectile>().Shoot (transform, Random.Range (0.95f, 1.05f) * status.damage);
	

		StartCoroutine (BlastSeq());
	}

	IEnumerator BlastSeq ()
	{
		yield return new WaitForSeconds (0.5f);
		Instantiate (flameWall, wallCaster.transform.position, wallCaster.transform.rotation);
		canAttack = true;

	}

	void PlaySound(int index)
	{
		m_audio.PlayOneShot(clips[index]);
	}

	public override void Dead ()
	{
		// Stopping coroutines cancels a pending BlastSeq, so no flame wall appears after death,
		// and disabling the component stops Update.
		StopAllCoroutines ();
		enabled = false;
	}

	public override void FiftyThresholdBreached()
	{
		status.attackDelay = 2f;
		waitForNextAttack = status.attackDelay;

	}

	public override void Freeze (Freeze src)
	{
		base.Freeze (src);
		if (freezeImmunity)
			return;
		isFrozen = true;
		anim.speed = 0;
		status.health.SuperArmor (true);
	}

	public override void EndFreeze ()
	{
		base.EndFreeze ();
		isFrozen = false;
		status.health.SuperArmor (false);
		anim.speed = 1;
	}
}
