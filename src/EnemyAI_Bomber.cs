/*
 * Drives a ranged enemy that wanders between random points inside the spawner's range, pausing 1 s
 * at each one. Independently of distance, it spawns a pooled bomb on a randomized timer.
 * Destinations come from EnableMove, which DestinationReached and Hit schedule via Invoke. A
 * static bomber never walks and only turns toward the player. StartLock and EndLock toggle a lock
 * mode, with matching super armor, in which the bomber only faces the player. frontBurst aims
 * bombs at a point ahead of the bomber instead of at the player.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Bomber : EnemyAI {
    
    public Transform caster;
    public Transform projectile;

    public bool isStatic;

    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;

    private Animator anim;
    private MonsterSpawner spawner;
    private float step;
    private float atkTime;
    private bool canMove;

    private EnemyHealth health;

    public bool frontBurst;

    private Transform center;
    private float pullDistance;
    private float releaseDistance;

    private bool pulled;

    private float atkInterval;
    
    private Vector3 newPosition;
    private bool reached = true;

    private bool lockTarget;

    // Use this for initialization
    void Start () {
        // This uses the integer overload, so the first attack comes after 1 or 2 seconds.
        atkInterval = Random.Range(1,3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        if (!status.boss) {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        // The bomber stands still for 1 s at spawn, then EnableMove picks its first destination.
        DestinationReached();
	}
	
	// Update is called once per frame
	void Update () {
        if (target == null) {
            target = ActivePlayer.instance.transform;
        }
        // Only HOLD stops the bomber. Every other game state lets it act.
        if (manager.state == GAME_STATE.HOLD) {
            anim.SetFloat("speed",0);
            return;
        }
        // The pull runs before the frozen check. Freeze clears center, so a frozen bomber is not
        // dragged.
        if (pulled && center) {
            // A snared bomber being pulled returns here, which also pauses its attack timer.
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
        if (!isFrozen) {
            if (isStatic) {
                iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),1);
            }
            // While locked, the bomber turns toward the player and skips walking and the attack
            // timer.
            if (lockTarget) {
                iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),1);
                return;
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
        if (isStatic) {
            return;
        }
        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove) {
            // Coming within 1 unit counts as arriving. The bomber then pauses for 1 s before
            // picking a new point.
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

    void StartLock () {
        lockTarget = true;
        health.SuperArmor(true);
    }

    void EndLock () {
        lockTarget = false;
        health.SuperArmor(false);
    }

    void DestinationReached () {
        canMove = false;
        anim.SetFloat("speed",0);
        Invoke("EnableMove",1);
    }

    void GetNewPosition () {
        if (isStatic) {
            return;
        }
        // The float overload picks x and z independently from the same bounds, giving a square
        // area. The current height is kept.
        float x = Random.Range(spawner.minRandom, spawner.maxRandom);
        float z = Random.Range(spawner.minRandom, spawner.maxRandom);
        newPosition = new Vector3(x,transform.position.y, z);
    }

    void Attack () {
        Vector3 pos = target.position;
        if (frontBurst) {
            // This is the integer overload, so the bomb lands 5 to 24 units straight ahead.
            pos = transform.position + transform.forward * Random.Range(5,25);
        }
            
        Transform bomb = EZ_PoolManager.Spawn(projectile,caster.position, transform.rotation);
        // Damage varies by ±5%. Damage 20 gives 19 to 21.
        bomb.GetComponent<EnemyBomb>().Shoot(transform, Random.Range(0.95f,1.05f) * status.damage, pos);
    }

    IEnumerator AttackSequence () {
        // The next interval is 0.8 to 1.1 times attackDelay. An attackDelay of 3 gives 2.4 to 3.3
        // s.
        atkInterval = status.attackDelay * Random.Range(0.8f, 1.1f);

        // A pending resume is cancelled so a pause doesn't end during the windup.
        if (IsInvoking("EnableMove")) {
            CancelInvoke("EnableMove");
        }
        status.GetReady();
        yield return new WaitForSeconds(0.3f);
        iTween.LookUpdate(gameObject,new Vector3(target.position.x,transform.position.y,target.position.z),0.2f);
        anim.SetTrigger("attack");
    }

    void DisableMove () {
        canMove = false;
        anim.SetFloat("speed",0);
    }

    void EnableMove () {
        // Each resume picks a new destination and drops any leftover pull.
        GetNewPosition();
        pulled = false;
        canMove = true;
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
        if (!isFrozen) {
            // Each hit restarts a 1 s pause from now instead of adding a second one.
            if (IsInvoking("EnableMove")) {
                CancelInvoke("EnableMove");
            }
            DisableMove();
            Invoke("EnableMove",1);

            if (frontBurst) {
                lockTarget = false;
            }

            // The next attack is pushed back by 0.3 s per hit. atkTime 1.0 becomes 0.7, and it can
            // go below zero.
            atkTime -= 0.3f;
        }
    }

    public override void Dead () {
        // All pending Invokes are cancelled, so no scheduled EnableMove can restart a dead bomber.
        CancelInvoke();
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        enabled = false;
    }

    public override void SetTarget (Transform source) {

    }
    public override void BerserkThresholdBreached () {
        // This takes effect when AttackSequence next computes an interval. Each call halves the
        // delay again, so 4 becomes 2, then 1.
        status.attackDelay /= 2;
    }

    public override void Freeze(Freeze src) {
        base.Freeze(src);
        if (freezeImmunity) return;
        isFrozen = true;
        anim.speed = 0;
        status.health.SuperArmor(true);
        center = null;
        // The attack timer is reset, so a thawed bomber waits a full interval before firing.
        atkTime = 0;
        canMove = false;
    }

    public override void EndFreeze() {
        base.EndFreeze();
        isFrozen = false;
        // A lock still running keeps its armor.
        status.health.SuperArmor(lockTarget);
        anim.speed = 1;
        // Walking resumes toward the old destination without picking a new one.
        canMove = true;
    }
}
