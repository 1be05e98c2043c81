/*
 * Drives an enemy that wanders between random points in the spawner's range, pausing 1 s at each,
 * and throws an instantiated boomerang on a randomized timer. Throwing hides the held weapon. The
 * public GetWeapon shows it again and resumes walking. Pulls are handled only while the boomer is
 * not frozen. Hit and AttackSequence cancel every pending Invoke on this component, which also
 * drops scheduled resumes.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI_Boomer : EnemyAI {
    
    public Transform caster;
    public GameObject projectile;
    public GameObject readyFx;
    public GameObject weapon;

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

    private float atkInterval;

    // Use this for initialization
    void Start () {
        // This is the integer overload, so the first throw comes after 1 or 2 seconds.
        atkInterval = Random.Range(1,3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss) {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        DestinationReached();
	}
	
	// Update is called once per frame
	void Update () {
        if (target == null) {
            target = ActivePlayer.instance.transform;
        }
        if (manager.state == GAME_STATE.HOLD) {
            anim.SetFloat("speed",0);
            return;
        }
        if (!isFrozen) {

            if (pulled && center) {
                // A snared boomer being pulled returns here, which skips walking and pauses the
                // attack timer.
                if (status.snared) return;
                distanceToTarget = Vector3.Distance(transform.position, center.position);
                if (distanceToTarget > releaseDistance) {
                    pulled = false;
                }

                if (distanceToTarget > pullDistance) {
                    step = 20 * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position,new Vector3(center.position.x,transform.position.y,center.position.z),step);
                }
            }

            Walk();

            atkTime += Time.deltaTime;
            if (atkTime >= atkInterval) {
                atkTime = 0;
                StartCoroutine(AttackSequence());
            }
        }
	}

    void Walk () {
        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove) {
            // Coming within 1 unit counts as arriving, which starts a 1 s pause before the next
            // point.
            if (distanceToTarget > 1) {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed",1);
                transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
            }
            else {
                DestinationReached();
            }
            iTween.LookUpdate(gameObject,newPosition,1);
        }
    }

    void DestinationReached () {
        canMove = false;
        anim.SetFloat("speed",0);
        Invoke("EnableMove",1);
    }

    void GetNewPosition () {
        float x = Random.Range(spawner.minRandom, spawner.maxRandom);
        float z = Random.Range(spawner.minRandom, spawner.maxRandom);
        newPosition = new Vector3(x,transform.position.y, z);
    }

    void Attack () {
        weapon.SetActive(false);
        // The weapon is hidden while the boomerang is out. GetWeapon is what brings it back.
        GameObject boomerang = Instantiate(projectile, caster.position, transform.rotation);
        // The aim point is the target raised by the caster's world height. Damage varies by ±5%,
        // so 20 gives 19 to 21.
        boomerang.GetComponent<EnemyBoomerang>().Shoot(transform, Random.Range(0.95f,1.05f) * status.damage, target.position + Vector3.up * caster.transform.position.y);
    }

    IEnumerator AttackSequence () {
        // The next interval is 0.8 to 1.1 times attackDelay. An attackDelay of 3 gives 2.4 to 3.3
        // s.
        atkInterval = status.attackDelay * Random.Range(0.8f, 1.1f);
        // Cancelling every Invoke keeps a scheduled EnableMove from restarting the walk mid-throw.
        CancelInvoke();
        status.GetReady();
        DisableMove();
        yield return new WaitForSeconds(0.5f);
        
        if (readyFx) {
            readyFx.SetActive(true);
        }
        iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),0.2f);
        anim.SetTrigger("attack");
    }

    void DisableMove () {
        canMove = false;
        anim.SetFloat("speed",0);
    }

    void EnableMove () {
        // A resume that fires during a freeze is dropped, and no destination is picked.
        if (isFrozen) {
            return;
        }
        GetNewPosition();
        pulled = false;
        canMove = true;
    }

    public void GetWeapon () {
        weapon.SetActive(true);
        // A boomer tagged Dead shows its weapon again but does not resume walking.
        if (!CompareTag("Dead")) {
            EnableMove();
        }
    }

    public override void Pull (Transform source, float distance, float maxDistance) {
        if (status.antipull) {
            pulled = false;
            center = null;
            return;
        }
        if (source == null) {
            pulled = false;
            center = null;
            return;
        }
        pulled = true;
        center = source;
        pullDistance = distance;
        releaseDistance = maxDistance;
    }

    public override void Hit () {
        if (isFrozen) {
            return;
        }
        // With the weapon in hand, walking resumes after 2 s. With the boomerang out, only
        // GetWeapon can resume it.
        CancelInvoke();
        DisableMove();
        if (weapon.activeSelf) {
            Invoke("EnableMove",2);
        }
    }

    public override void Dead () {
        CancelInvoke();
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    public override void SetTarget (Transform source) {

    }

    /// <summary>
    /// Unlike the other enemies, center is left set here. Frozen boomers still are not dragged,
    /// because the pull code sits inside the not-frozen branch.
    /// </summary>
    public override void Freeze(Freeze src) {
        base.Freeze(src);
        if (freezeImmunity) return;
        isFrozen = true;
        anim.speed = 0;
        status.health.SuperArmor(true);
        atkTime = 0;
        canMove = false;
    }

    public override void EndFreeze() {
        base.EndFreeze();
        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        // Walking resumes toward the old destination, even if the boomerang is still out.
        canMove = true;
    }
}
