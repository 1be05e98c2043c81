/*
 * Heals nearby enemies on a timer and lets pull effects drag this enemy toward a source; the HOLD
 * game state and freezing pause both. Update fires HealAlly once per status.attackDelay, then
 * moves toward the center that Pull stored. Freeze and EndFreeze switch isFrozen, animation speed
 * and super armor on the shared EnemyHealth.
 */
using UnityEngine;

public class EnemyAI_Healer : EnemyAI {
	public float radius;
	public ParticleSystem indicator;

	private float distanceToTarget;

	private GameManager manager;

	private EnemyStatus status;
	private Animator anim;	

	private float timer;

	private Transform center;
	private float pullDistance;
	private float releaseDistance;
	private float step;
	private bool pulled;

	void Start() {
		manager = GameManager.instance;
		status = GetComponent<EnemyStatus>();
		anim = GetComponent<Animator>();

		if(!status.boss){
			HpBarManager.instance.CreateMyHpBar(transform);
		}
	}
	
	void Update () {
		if(manager.state == GAME_STATE.HOLD){
			return;
		}

		if(isFrozen){
			return;
		}else{
			timer += Time.deltaTime;
			if(timer >= status.attackDelay){
				timer = 0f;
				HealAlly();
			}

			// A pull moves at 20 units/s and keeps its own height, stops within pullDistance, and
			// ends beyond releaseDistance; with 3 and 12, an enemy 15 away is released but still
			// moved this frame.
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
			}else{
				pulled = false;
			}		
		}
	}

	void HealAlly(){
		// The mask sets only the "Enemy" layer bit; the healer's own transform is skipped and each
		// other collider gets 5 health per tick.
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Enemy"));
		if(colliders != null && colliders.Length > 0){
			for(int i = 0;i < colliders.Length;i++){
				if(colliders[i].transform != transform){
					// A collider without EnemyHealth throws here, and the empty catch lets the
					// loop continue.
					try{
						colliders[i].GetComponent<EnemyHealth>().Heal(5);
					}catch{
					}
				}
			}
		}
	}

	public override void Pull(Transform source, float distance, float maxDistance){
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

	public override void Dead(){
		indicator.Stop();
		GetComponent<AudioSource>().Stop();
		StopAllCoroutines();
		enabled = false;
	}

	public override void Freeze(Freeze src){
		base.Freeze(src);
		if(freezeImmunity){
			return;
		}
		isFrozen = true;
		anim.speed = 0f;
		status.health.SuperArmor(true);
		// Clearing center makes Update drop the pull, so thawing does not resume it.
		center = null;
	}

	public override void EndFreeze(){
		base.EndFreeze();
		isFrozen = false;
		status.health.SuperArmor(false);
		anim.speed = 1f;
	}
}
