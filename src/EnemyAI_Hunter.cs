/*
 * Drives a ranged enemy that walks to random points, pauses, turns toward the active player and
 * fires pooled projectiles in one of several spread patterns. Update advances a shared attack
 * timer; when it expires AttackSequence halts movement and sets the animator's attack trigger, and
 * Attack spawns the projectiles and either chains another sequence or schedules EnableMove.
 * Movement is gated by canMove, which DestinationReached, DisableMove and EnableMove toggle, with
 * EnableMove always run through Invoke so that cancelling it stops a pending resume. Pull, Hit,
 * Freeze and Dead interrupt this cycle from outside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EZ_Pooling;

public class EnemyAI_Hunter : EnemyAI {

    /// <summary>
    /// Spawn point for every projectile; the pattern's rotation comes from this enemy's own
    /// transform.
    /// </summary>
    public Transform caster;
    public Transform projectile;
    public HunterShootType type;
    public float lineWidth = 1f;
    public GameObject warningLine;
    /// <summary>
    /// Static hunters never walk or pick destinations, but still turn toward the target whenever
    /// canMove is set.
    /// </summary>
    public bool isStatic;
    /// <summary>
    /// When set, Attack never chains a follow-up sequence.
    /// </summary>
    public bool oneShot;
    /// <summary>
    /// Dummies still resolve the target and honour the hold state, but never move or attack.
    /// </summary>
    public bool dummy;

    private GameObject warning;

    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    /// <summary>
    /// Distance moved this frame, in world units.
    /// </summary>
    private float step;
    /// <summary>
    /// Seconds accumulated toward atkInterval; Hit can push it below zero.
    /// </summary>
    private float atkTime;
    private bool canMove;
    private Transform center;
    /// <summary>
    /// Inside this radius of the pull source the enemy stops being dragged; beyond releaseDistance
    /// the pull ends.
    /// </summary>
    private float pullDistance;
    private float releaseDistance;
    private bool pulled;
    private Vector3 newPosition;
    private float atkInterval;
    private bool isAttacking;

    void Start() {
        // The integer overload excludes the maximum, so the first interval is 1 or 2 seconds;
        // AttackSequence replaces it afterwards.
        atkInterval      = UnityEngine.Random.Range(1, 3);
        manager          = GameManager.instance;
        spawner          = MonsterSpawner.instance;
        status           = GetComponent<EnemyStatus>();
        anim             = GetComponent<Animator>();

        if (!status.boss) {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // Starts idle; after one second EnableMove picks the first destination.
        DestinationReached();
    }

    void Update() {
        if (target == null) {
            target = ActivePlayer.instance.transform;
        }

        // Returning here also freezes atkTime, so holds do not bring attacks closer.
        if (manager.state == GAME_STATE.HOLD) {
            anim.SetFloat("speed", 0);
            return;
        }

        if (dummy) {
            return;
        }

        if (!isFrozen) {
            if (pulled && center) {
                // A snared, pulled enemy skips the rest of the frame, including walking and the
                // attack timer.
                if (status.snared) {
                    return;
                }

                distanceToTarget = Vector3.Distance(transform.position, center.position);

                // The release check does not stop this frame's drag: with pullDistance 2,
                // releaseDistance 10 and a distance of 12, pulled clears yet the enemy still moves
                // 20 * deltaTime toward the source.
                if (distanceToTarget > releaseDistance) {
                    pulled = false;
                }

                if (distanceToTarget > pullDistance) {
                    step = 20 * Time.deltaTime;

                    // Only x and z follow the source, so the height never changes.
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
                }
            }

            if (isStatic && canMove) {
                iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
            }

            // Keeps facing the player from the attack trigger until EnableMove clears isAttacking.
            if (isAttacking) {
                iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
            }

            Walk();

            // The timer runs even during an attack, so a long interval after chaining still counts
            // from the previous sequence.
            atkTime += Time.deltaTime;
            if (atkTime >= atkInterval) {
                atkTime = 0;
                StartCoroutine(AttackSequence());
            }
        }
    }

    private void Walk() {
        if (isStatic) {
            return;
        }

        // Reuses distanceToTarget for the distance to the current destination.
        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove) {
            // Within 1 unit counts as arrived, which avoids overshooting on a large step.
            if (distanceToTarget > 1) {
                step = (status.moveSpeed) * Time.deltaTime;
                anim.SetFloat("speed", 1);
                transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
            } else {
                DestinationReached();
            }

            iTween.LookUpdate(gameObject, newPosition, 1);
        }
    }

    /// <summary>
    /// Stops and schedules EnableMove after one second, giving a short idle pause between walks.
    /// </summary>
    private void DestinationReached() {
        canMove = false;
        anim.SetFloat("speed", 0);
        Invoke("EnableMove", 1);
    }

    private void GetNewPosition() {
        if (isStatic) {
            return;
        }

        // Both axes share one range from the spawner, so destinations fall in a square area.
        float randomX = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = UnityEngine.Random.Range(spawner.minRandom, spawner.maxRandom);

        newPosition = new Vector3(randomX, transform.position.y, randomZ);
    }

    /// <summary>
    /// Each projectile rolls its own damage: with damage 100, every one lands between 95 and 105.
    /// Angles are yaw offsets from the facing: TriSpread fires at 0 and ±30 degrees, FiveSpread at
    /// 0, ±7.5 and ±22.5 (15 degrees apart), Surround eight shots 45 degrees apart.
    /// </summary>
    private void Attack() {
        Transform proj;
        switch (type) {
            case HunterShootType.Single:
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));
                break;

            case HunterShootType.TriSpread:
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -30));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 30));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));
                break;

            case HunterShootType.FiveSpread:
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -22.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 22.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                // center         
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * -7.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 7.5f));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));
                break;

            case HunterShootType.Surround:
                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation);
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 45));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 90));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 135));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 180));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 225));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 270));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));

                proj = EZ_PoolManager.Spawn(projectile, caster.position, transform.rotation * Quaternion.Euler(Vector3.up * 315));
                proj.GetComponent<EnemyProjectile>().Shoot(transform, status.damage * (UnityEngine.Random.Range(0.95f, 1.05f)));
                break;
        }

        // Range(0, 100) yields 0 to 99, so 30 of 100 values chain straight into another sequence.
        if (!oneShot) {
            if (UnityEngine.Random.Range(0, 100) < 30) {
                StartCoroutine(AttackSequence());
            } else {
                Invoke("EnableMove", 2f);
            }
        } else {
            Invoke("EnableMove", 2f);
        }
    }

    IEnumerator AttackSequence() {
        // Each sequence, chained ones included, sets the next interval; attackDelay 2 gives 1.6 to
        // 2.2 seconds.
        atkInterval = status.attackDelay * UnityEngine.Random.Range(0.8f, 1.1f);
        // Prevents a pending resume from starting the walk during the wind-up.
        if (IsInvoking("EnableMove")) {
            CancelInvoke("EnableMove");
        }

        status.GetReady();
        DisableMove();
        // The 0.3 second delay gives a pause before the enemy turns and triggers the attack
        // animation.
        yield return new WaitForSeconds(0.3f);

        isAttacking = true;
        anim.SetTrigger("attack");
    }

    private void DisableMove() {
        canMove = false;
        anim.SetFloat("speed", 0);
    }

    /// <summary>
    /// Picks a fresh destination and ends the attack and any pull before movement resumes.
    /// </summary>
    private void EnableMove() {
        GetNewPosition();
        isAttacking = false;
        pulled = false;
        canMove = true;
    }

    /// <summary>
    /// A null source or anti-pull status clears any current pull instead of starting one.
    /// </summary>
    public override void Pull(Transform source, float distance, float maxDistance) {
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

    /// <summary>
    /// Staggers the enemy for one second, replacing any pending resume, and delays the next attack
    /// by 0.3 seconds.
    /// </summary>
    public override void Hit() {
        if (!isFrozen) {
            if (IsInvoking("EnableMove")) {
                CancelInvoke("EnableMove");
            }

            DisableMove();
            Invoke("EnableMove", 1);

            atkTime -= 0.3f;
        }
    }

    public override void Dead() {
        if (IsInvoking("EnableMove")) {
            CancelInvoke("EnableMove");
        }

        // Stopping coroutines cancels an attack still waiting out its 0.3 second delay.
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);
        // Disabling the component ends Update, so no timer, pull or walking runs afterwards.
        this.enabled = false;
    }

    public override void SetTarget(Transform source) {
    }

    /// <summary>
    /// The base class runs first and may set freezeImmunity, which then skips all local effects.
    /// </summary>
    public override void Freeze(Freeze src) {
        base.Freeze(src);

        if (freezeImmunity) {
            return;
        }

        isFrozen = true;
        anim.speed = 0;
        status.health.SuperArmor(true);

        // Clearing center halts the pull drag, since Update requires both pulled and center;
        // atkTime restarts from zero.
        center = null;
        atkTime = 0;

        canMove = false;
    }

    /// <summary>
    /// Movement resumes toward the existing destination without choosing a new one.
    /// </summary>
    public override void EndFreeze() {
        base.EndFreeze();

        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        canMove = true;
    }

}
