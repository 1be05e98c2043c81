/*
 * Drives a hopping enemy that wanders to random points and leaps at the player from time to time,
 * moving the HopperParentObj on its parent while this object stays at local zero. Update handles
 * pulls, calls Walk and counts atkTime toward atkInterval; AttackSequence then arms super armor
 * and triggers "hop". Smash either resumes wandering or, for an elite, chains more hops up to
 * hopMax. Invoke timers (EnableMove, NextHop, EnableHop) sequence the phases.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Hopper : EnemyAI {
	public Transform caster;
	public GameObject shockwave;
	public float shockwaveRadius;

	public bool eliteHopper = false;

	private float hopMax = 3;
	private GameManager manager;
	private Transform target;
	private float distanceToTarget;
	[HideInInspector]public EnemyStatus status;
	private Animator anim;

	private MonsterSpawner spawner;
	private float step;
	private float eliteHopCount;

	private bool canMove;
	private bool canHop = true;

	private HopperParentObj hopper;

	private float atkInterval = 0;
	private float atkTime = 0;

	private bool multiHop;

	private Vector3 newPosition;

	private Transform center;
	private float pullDistance;
	private float releaseDistance;
	private bool pulled;
	
	void Start () {
		// Integer Range excludes the max, so the first attack comes after 1 to 5 seconds.
		atkInterval = UnityEngine.Random.Range(1, 6);
		hopper = transform.parent.GetComponent<HopperParentObj>();

		manager = GameManager.instance;

		spawner = MonsterSpawner.instance;
		status = GetComponent<EnemyStatus>();
		anim = GetComponent<Animator>();

		if(!status.boss){
			HpBarManager.instance.CreateMyHpBar(transform);
		}

		DestinationReached();
	}
	
	void Update () {
		if(target == null){
			target = ActivePlayer.instance.transform;
		}

		if(manager.state == GAME_STATE.HOLD){
			anim.SetFloat("speed", 0f);
			return;
		}
		
		if(isFrozen){
			return;
		}

		if(pulled && center){
			if(status.snared){
				return;
			}
			distanceToTarget = Vector3.Distance(hopper.transform.position, center.position);
			if(distanceToTarget > releaseDistance){
				pulled = false;
			}
			if(distanceToTarget > pullDistance){
				step = 20 * Time.deltaTime;
				hopper.transform.position = Vector3.MoveTowards(hopper.transform.position, new Vector3(center.position.x, hopper.transform.position.y, center.position.z), step);
			}
		}

		Walk();

		// The attack timer runs only while grounded; a snare stops it for normal hoppers but not
		// for elites, and multiHop or a false canHop keeps an elite from starting a sequence
		// mid-chain.
		if(!hopper.isHopping){
			if(!eliteHopper && status.snared){
				return;
			}
			atkTime += Time.deltaTime;
			if(atkTime >= atkInterval && !multiHop){
				atkTime = 0f;
				atkInterval = status.attackDelay;
				if(eliteHopper){
					if(canHop){
						StartCoroutine(AttackSequence());
					}
				}else{
					StartCoroutine(AttackSequence());
				}
			}
		}
	}

	void Walk(){
		if(status.snared){
			anim.SetFloat("speed", 0f);
			return;
		}
		distanceToTarget = Vector3.Distance(hopper.transform.position, newPosition);
		if(canMove){
			// Arrival within 1 unit pauses for 1 s, then EnableMove picks a new point.
			if(distanceToTarget > 1){
				step = status.moveSpeed * Time.deltaTime;
				anim.SetFloat("speed", 1f);
				hopper.transform.position = Vector3.MoveTowards(hopper.transform.position, newPosition, step);
			}else{
				DestinationReached();
			}
			iTween.LookUpdate(hopper.gameObject, newPosition, 1f);
		}
	}

	void DestinationReached(){
		// Skipped while frozen so no EnableMove is queued; EndFreeze restarts movement instead.
		if(!isFrozen){
			canMove = false;
			anim.SetFloat("speed", 0f);
			Invoke("EnableMove", 1);
		}
	}

	void GetNewPosition(){
		// x and z are drawn independently, so destinations fall in a square area at the current
		// height.
		float x = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
		float z = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
		newPosition = new Vector3(x, transform.position.y, z);
	}

	IEnumerator AttackSequence(){
		// Replaces the attackDelay set in Update with a jittered value; attackDelay 4 gives 3.2 to
		// 4.4 s.
		atkInterval = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);
		if(eliteHopper){
			canHop = false;
		}
		// Cancels every pending Invoke, including a queued EnableMove, so wandering cannot resume
		// during the leap.
		CancelInvoke();
		status.GetReady();
		GetComponent<EnemyHealth>().SuperArmor(true);
		DisableMove();
		yield return new WaitForSeconds(0.2f);
		iTween.LookUpdate(hopper.gameObject, new Vector3(target.position.x, hopper.transform.position.y, target.position.z), 0.2f);
		anim.SetTrigger("hop");
	}

	public void Hop(){
		anim.ResetTrigger("hop");
		anim.ResetTrigger("smash");
		if(isFrozen){
			return;
		}
		hopper.Hop(target.position);
	}

	public void Smash(){
		if(isFrozen){
			return;
		}
		// Restarting atkTime here measures the next interval from the landing.
		atkTime = 0f;
		anim.SetTrigger("smash");
		CamShaker.instance.Shake(2f, 0.6f);
		Instantiate(shockwave, caster.position, Quaternion.identity);
		Collider[] colliders = Physics.OverlapSphere(caster.position, shockwaveRadius, 1 << LayerMask.NameToLayer("Hero"));
		// Only the first Hero collider found is damaged and stunned for 1.5 s; a missing
		// PlayerHealth is swallowed by the catch.
		if(colliders.Length > 0){
			try{
				colliders[0].GetComponent<PlayerHealth>().TakeDamage(transform, status.damage);
				colliders[0].GetComponent<PlayerHealth>().Stun(1.5f);
			}catch{
			}
		}
		if(!eliteHopper){
			GetComponent<EnemyHealth>().SuperArmor(false);
			Invoke("EnableMove", 1);
		}else{
			// With hopMax 3 the count goes 0, 1, 2 through three follow-up hops, so a chain has
			// four smashes; after BerserkThresholdBreached it has six.
			if(eliteHopCount < hopMax){
				multiHop = true;
				Invoke("NextHop", 0.5f);
				eliteHopCount++;
			}else{
				multiHop = false;
				GetComponent<EnemyHealth>().SuperArmor(false);
				eliteHopCount = 0;
				Invoke("EnableMove", 1);
				// Elite cannot start another sequence until atkInterval after the chain ends,
				// on top of the atkTime wait.
				Invoke("EnableHop", atkInterval);
			}
		}
	}

	void NextHop(){
		// Skips GetReady and the armor step, since super armor is still on from the first leap.
		iTween.LookUpdate(hopper.gameObject, new Vector3(target.position.x, hopper.transform.position.y, target.position.z), 0.2f);
		anim.SetTrigger("hop");
	}

	void DisableMove(){
		canMove = false;
		anim.SetFloat("speed", 0f);
	}

	void EnableMove(){
		GetNewPosition();
		pulled = false;
		canMove = true;
	}

	void EnableHop(){
		canHop = true;
	}

	public override void Pull(Transform source, float distance, float maxDistance){
		if(hopper.isHopping){
			return;
		}
		if(status.antipull){
			pulled = false;
			center = null;
			return;
		}
		if(source == null){
			pulled = false;
			center = null;
			return;
		}
		pulled = true;
		center = source;
		pullDistance = distance;
		releaseDistance = maxDistance;
	}

	public override void Hit(){
		if(isFrozen){
			return;
		}
		// Being hit cancels only the pending EnableMove; NextHop and EnableHop of an elite chain
		// still run.
		CancelInvoke("EnableMove");
		DisableMove();
		Invoke("EnableMove", 0.5f);
	}

	public override void Dead(){
		hopper.DestroyWarning();
		CancelInvoke();
		StopAllCoroutines();
		DisableMove();
		iTween.Stop(hopper.gameObject);
		enabled = false;
		// Snaps this object back onto its parent, which carries the moved position.
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Leaves target alone; Update takes it from ActivePlayer whenever it is null.
	/// </summary>
	public override void SetTarget(Transform source){

	}

	public override void BerserkThresholdBreached() {
		hopMax = 5;
	}

	public override void Freeze(Freeze src){
		base.Freeze(src);
		if(freezeImmunity){
			return;
		}
		isFrozen = true;
		anim.speed = 0f;
		status.health.SuperArmor(true);
		center = null;
		DisableMove();
		hopper.CancelExplode();

	}

	public override void EndFreeze(){
		base.EndFreeze();
		isFrozen = false;
		status.health.SuperArmor(false);
		anim.speed = 1f;
		// Movement restarts only outside an elite chain; the triggers are cleared and idle forced
		// so an interrupted leap does not replay.
		if(!multiHop){
			EnableMove();
		}
		transform.localPosition = Vector3.zero;
		anim.ResetTrigger("hop");
		anim.ResetTrigger("smash");
		anim.ResetTrigger("idle");
		anim.SetTrigger("idle");
		if(eliteHopper){
			EnableHop();
			multiHop = false;
		}
	}
}
