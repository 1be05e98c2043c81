/*
 * Drives a melee charger that walks toward the hero on the ground plane while it is within vision
 * range. It keeps following for up to five seconds after losing sight, and attacks once within
 * attack range and off cooldown. Update owns movement and the cooldown, and AttackSequence winds
 * the attack up. The attacking flag, raised by Attack and cleared by AttackEnd, decides whether
 * touching the hero deals damage and a stun. Pull, Freeze, Hit and ForceSnare take control away by
 * changing the same canMove, pulled, center and cooldown fields that Update reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class EnemyAI_Charger : EnemyAI {

    public XftWeapon.XWeaponTrail wepTrail1;
    public XftWeapon.XWeaponTrail wepTrail2;
    public Transform hitFx;

    public GameObject readyFx;

    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    Animator anim;

    float step;
    float waitForNextAttack = 0;
    bool canMove;
    bool canAttack = true;
    bool attacking = false;
    public float stunduration;

    float chaseTimeOutsideVision = 0;
    bool chasing = false;

    Transform center;
    float pullDistance;
    float releaseDistance;
    bool pulled;

    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if(!status.boss)
            HpBarManager.instance.CreateMyHpBar(this.transform);

        // Movement stays off for the first second after spawn.
        Invoke("EnableMove", 1);

        DisableTrail();
    }

    void Update () {
        
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }

        if (target == null)
            target = ActivePlayer.instance.transform;

        // Frozen and snared enemies return before the cooldown below, so the attack cooldown
        // pauses while either holds.
        if (isFrozen)
            return;

        if (status.snared)
            return;
        
        if (!canAttack)
        {
            waitForNextAttack -= Time.deltaTime;
            if(waitForNextAttack <= 0)
            {
                canAttack = true;
            }
        }

        // Testing center as well as pulled means that clearing center, as Freeze does, sends the
        // next frame into the else branch, which resets pulled.
        if(pulled && center)
        {
            distanceToTarget = Vector3.Distance(transform.position, center.position);

            // Example with distance 2 and maxDistance 10: at 8 units from the source the enemy is
            // dragged toward it at 20 units per second until it is within 2; beyond 10 the pull
            // ends.
            if (distanceToTarget > releaseDistance)
                pulled = false;

            if (distanceToTarget > pullDistance)
            {
                step = 20 * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
            }
            
        }
        else
        {
            pulled = false;
            distanceToTarget = Vector3.Distance(transform.position, target.position);
            
            if (distanceToTarget <= status.visionRange)
            {
                chasing = true;
                if(canMove)
                {
                    if (distanceToTarget > status.attackRange)
                    {
                        step = status.moveSpeed * Time.deltaTime;
                        anim.SetFloat("speed", 1);
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                    }
                    else
                    {
                        anim.SetFloat("speed", 0);

                        if (!canAttack)
                        {
                            return;
                        }

                        if (status.snared)
                            return;

                        // AttackSequence clears canAttack before its first yield, in this same
                        // frame, so only one sequence starts per cooldown.
                        waitForNextAttack = status.attackDelay;
                        StartCoroutine(AttackSequence());
                    }
                    iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
                }
            }
            else if(chasing)
            {
                chasing = true;
                // Time outside vision accumulates until it reaches 5 seconds; then the chase ends
                // until the hero is seen again or SetTarget is called.
                chaseTimeOutsideVision += Time.deltaTime;
                if(chaseTimeOutsideVision >= 5)
                {
                    chaseTimeOutsideVision = 0;
                    chasing = false;
                    anim.SetFloat("speed", 0);
                }
                else if (canMove)
                {
                    step = status.moveSpeed * Time.deltaTime;
                    anim.SetFloat("speed", 1);
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                }
            }
        }
    }

    void Attack()
    {
        attacking = true;
    }

    IEnumerator AttackSequence()
    {
        // Super armor and stopped movement last until AttackEnd, and movement only returns 2.5
        // seconds after that.
        status.GetReady();
        GetComponent<EnemyHealth>().SuperArmor(true);
        DisableMove();

        canAttack = false;
        yield return new WaitForSeconds(0.1f);
        
        if (readyFx)
            readyFx.SetActive(true);

        transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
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

    void EnableTrail()
    {
        if(wepTrail1)
            wepTrail1.Activate();
        if (wepTrail2)
            wepTrail2.Activate();
    }

    void DisableTrail()
    {
        if (wepTrail1)
            wepTrail1.StopSmoothly(0.3f);
        if (wepTrail2)
            wepTrail2.StopSmoothly(0.3f);
    }

    void AttackEnd()
    {
        attacking = false;
        GetComponent<EnemyHealth>().SuperArmor(false);
        Invoke("EnableMove", 2.5f);
    }

    void OnCollisionEnter(Collision other)
    {
        // Contact only hurts objects tagged Hero while attacking is true. Damage is drawn between
        // 95% and 105% of status.damage, e.g. 95 to 105 for 100, and a stun of stunduration
        // seconds follows.
        if (attacking)
            if (other.transform.CompareTag("Hero"))
            {
                float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
                other.transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);

                other.transform.GetComponent<PlayerHealth>().Stun(stunduration);

                if (hitFx)
                    EZ_PoolManager.Spawn(hitFx, other.transform.position + Vector3.up * 2, Quaternion.identity);

                CamShaker.instance.ShakeWithParam(0.6f, 0.3f);
            }
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {

        // Antipull or a null source cancels any current pull; otherwise the source becomes the
        // point Update drags the enemy toward.
        if (status.antipull)
        {
            pulled = false;
            center = null;
            return;
        }

        if (source == null)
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

    public override void Hit()
    {

        // Hits only extend a cooldown under 0.8 seconds, adding 0.2 each time: 0 becomes 0.2, then
        // 0.4, and so on, so hits alone keep it below about 1 second.
        if(waitForNextAttack < 0.8f)
        {
            canAttack = false;
            waitForNextAttack = waitForNextAttack + 0.2f;
        }
    }

    public override void Dead()
    {
        StopAllCoroutines();
        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        chasing = true;
    }

    public override void Freeze(Freeze src)
    {
        base.Freeze(src);

        if (freezeImmunity)
            return;

        isFrozen = true;

        anim.speed = 0;
        status.health.SuperArmor(true);

        center = null;

        DisableMove();

        // Clearing attacking stops contact damage while frozen.
        attacking = false;
    }

    public override void EndFreeze()
    {
        base.EndFreeze();

        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        EnableMove();
    }


    public override void ForceSnare()
    {
        anim.SetTrigger("idle");

        // AttackEnd drops super armor and schedules movement in 2.5 seconds, so the snare cancels
        // the charge in progress.
        AttackEnd();

        DisableTrail();
    }
}
