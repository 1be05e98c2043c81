/*
 * Drives a ranged dragon that wanders between random points and casts an ice rain around the
 * player every status.attackDelay seconds. AttackSequence stops movement, arms super armor and
 * triggers "spell"; IceRainLaunch resumes movement, spawns the rising visual and schedules
 * IceRain, which spawns damaging bursts. Pulls, hits, freezing and death stop or restart movement
 * through canMove and the EnableMove timer.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_IceDragon: EnemyAI {
	public Transform caster;
	public Transform iceRainCaster;

	public GameObject iceRain;
	public GameObject iceBurst;

	private GameManager manager;
	private Transform target;
	private float distanceToTarget;
	private EnemyStatus status;
	private Animator anim;

	private MonsterSpawner spawner;
	private float step;
	private float atkTime;

	private bool canMove;

	private Transform center;
	private float pullDistance;
	private float releaseDistance;
	private bool pulled;
	private Vector3 newPosition;

	private bool isAttacking;
	private bool reached = true;
	
	void Start () {
		manager = GameManager.instance;
		spawner = MonsterSpawner.instance;
		status = GetComponent<EnemyStatus>();
		anim = GetComponent<Animator>();
		
		if(!status.boss){
			HpBarManager.instance.CreateMyHpBar(transform);
		}

		Invoke("EnableMove", 1);
		DestinationReached();
	}
	
	void Update () {
		if(manager.state == GAME_STATE.HOLD){
			anim.SetFloat("speed", 0f);
			return;
		}

		if(target == null){
			target = ActivePlayer.instance.transform;
		}

		if(isFrozen){
			return;
		}

		if(pulled && center){
			if(status.snared){
				return;
			}
			distanceToTarget = Vector3.Distance(transform.position, center.position);
			if(distanceToTarget > releaseDistance){
				pulled = false;
			}
			if(distanceToTarget > pullDistance){
				step = 20 * Time.deltaTime;
				transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
			}
		}

		Walk();
		// atkTime also counts while walking or being pulled, so casts keep a fixed rhythm of
		// status.attackDelay seconds.
		atkTime += Time.deltaTime;
		if(atkTime >= status.attackDelay){
			atkTime = 0f;
			StartCoroutine(AttackSequence());
		}
	}

	void Walk(){
		distanceToTarget = Vector3.Distance(transform.position, newPosition);
		if(canMove){
			// Arrival within 1 unit pauses for 1 s before the next random point.
			if(distanceToTarget > 1){
				step = status.moveSpeed * Time.deltaTime;
				anim.SetFloat("speed", 1f);
				transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
			}else{
				DestinationReached();
			}
			iTween.LookUpdate(gameObject, newPosition, 1f);
		}
	}

	void DestinationReached(){
		reached = true;
		canMove = false;
		anim.SetFloat("speed", 0f);
		Invoke("EnableMove", 1);
	}

	void GetNewPosition(){
		float x = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
		float z = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
		newPosition = new Vector3(x, transform.position.y, z);
	}

	/// <summary>
	/// Driven by the spell animation: movement resumes after 1 s and the rain lands 3 s
	/// after the visual starts rising.
	/// </summary>
	void IceRainLaunch(){
		Invoke("EnableMove", 1);
		GetComponent<EnemyHealth>().SuperArmor(false);
		GameObject go = Instantiate(iceRain, iceRainCaster.position, Quaternion.identity);
		// Rises 20 units above the dragon in a linear 3 s move and is destroyed a second after it
		// ends.
		iTween.MoveTo(go, iTween.Hash("y", transform.position.y + 20, "time", 3, "easetype", iTween.EaseType.linear));
		Invoke("IceRain", 3);
		Destroy(go, 4);
	}

	void IceRain(){
		for(int i = 0;i < 6;i++){
			// The target is read when IceRain runs, 3 s after launch; each offset is up to 8 units
			// either way, so a Random value of 0.5 puts x 4 units below the target's x.
			float x = target.position.x - (UnityEngine.Random.Range(-1f,1f) * 8);
			float z = target.position.z - (UnityEngine.Random.Range(-1f,1f) * 8);
			Vector3 burstPosition = new Vector3(x, 0.01f, z);
			// Each shard drops from height 20 to 0 in 1 s and is destroyed as it lands, while its
			// burst sits at y 0.01 and gets this dragon's damage through MageSpell.Set.
			Vector3 rainPosition = new Vector3(x, 20, z);
			GameObject ice = Instantiate(iceRain, rainPosition, Quaternion.identity);
			iTween.MoveTo(ice, iTween.Hash("y", 0, "time", 1, "easetype", iTween.EaseType.linear));
			Destroy(ice, 1);
			GameObject burst = Instantiate(iceBurst, burstPosition, Quaternion.identity);
			burst.GetComponent<MageSpell>().Set(transform, status.damage);
		}
	}


	IEnumerator AttackSequence(){
		// Cancelling the pending EnableMove keeps the dragon still through the cast; IceRainLaunch
		// resumes movement.
		if(IsInvoking("EnableMove")){
			CancelInvoke("EnableMove");
		}
		status.GetReady();
		GetComponent<EnemyHealth>().SuperArmor(true);
		DisableMove();
		yield return new WaitForSeconds(0.3f);
		isAttacking = true;
		iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.2f);
		anim.SetTrigger("spell");
	}

	void DisableMove(){
		canMove = false;
		anim.SetFloat("speed", 0f);
	}

	void EnableMove(){
		GetNewPosition();
		isAttacking = false;
		pulled = false;
		canMove = true;
	}

	public override void Pull(Transform source, float distance, float maxDistance){
		// This handler has no antipull check, and a null source clears pulled but keeps the old
		// center.
		if(source == null){
			pulled = false;
			return;
		}
		pulled = true;
		center = source;
		pullDistance = distance;
		releaseDistance = maxDistance;
	}

	public override void Hit(){
		// Each hit restarts a 1 s stop, so repeated hits keep the dragon standing.
		if(IsInvoking("EnableMove")){
			CancelInvoke("EnableMove");
		}
		DisableMove();
		Invoke("EnableMove", 1);
	}

	public override void Dead(){
		if(IsInvoking("EnableMove")){
			CancelInvoke("EnableMove");
		}
		StopAllCoroutines();
		DisableMove();
		iTween.Stop(gameObject);
		// Disabling the component stops Update, which ends walking and attack timing.
		enabled = false;
	}

	public override void SetTarget(Transform source){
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

	}

	public override void EndFreeze(){
		base.EndFreeze();
		isFrozen = false;
		status.health.SuperArmor(false);
		anim.speed = 1f;
		// Thawing picks a new destination at once.
		EnableMove();
	}
}
