/*
 * Drives a melee enemy that walks toward the hero within vision range and attacks when it is in
 * attack range and off cooldown. Above 60% health it only uses the basic attack; below that it
 * alternates one spin with two basic attacks. The spin is a coroutine that damages the hero around
 * the enemy every half second under super armor while spinning stays true. AttackSequence ends any
 * running spin before a new wind-up. Freeze, Pull and Hit change the same canMove, center and
 * cooldown fields that Update reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAI_Fighter : EnemyAI {

    public Transform caster;
    public GameObject hitFx;
    public float attackRadius;
    public XftWeapon.XWeaponTrail wepTrail;

    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    EnemyHealth health;
    Animator anim;
    
    float step;
    float waitForNextAttack = 0;
    bool canMove;
    bool canAttack = true;
    bool spinning;

    float chaseTimeOutsideVision = 0;
    bool chasing = false;

    Transform center;
    float pullDistance;
    float releaseDistance;
    bool pulled;

    bool spinUsed;
    int basicAtkCount;

    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        // The weapon trail is initialised and hidden at spawn; EnableTrail and DisableTrail show
        // it and fade it later.
        if(wepTrail)
        {
            wepTrail.Init();
            wepTrail.Deactivate();
        }
        
        anim.SetTrigger("taunt");

        if (!status.boss)
            HpBarManager.instance.CreateMyHpBar(this.transform);

        Invoke("EnableMove", 1);
    }

    void Update () {

        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }

        if (target == null)
            target = ActivePlayer.instance.transform;

        // All per-frame logic, including the cooldown countdown, stops while frozen.
        if (!isFrozen)
        {
            if (!canAttack)
            {
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0)
                {
                    canAttack = true;
                }
            }

            if (pulled && center)
            {
                distanceToTarget = Vector3.Distance(transform.position, center.position);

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
                    if (canMove)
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

                            waitForNextAttack = status.attackDelay;

                            // Example below 60% health: the first attack is a spin and the next
                            // two are basic attacks. The second of those resets the counter and
                            // spinUsed, so the attack after it spins again.
                            float hpPercent = health.hpPercent();
                            if (hpPercent >= 0.6f)
                            {
                                StartCoroutine(AttackSequence("attack"));
                            }
                            else if(hpPercent < 0.6f)
                            {
                                if (!spinUsed)
                                {
                                    spinUsed = true;
                                    StartCoroutine(AttackSequence("spin"));
                                }
                                else
                                {
                                    StartCoroutine(AttackSequence("attack"));
                                    basicAtkCount++;
                                    if(basicAtkCount == 2)
                                    {
                                        basicAtkCount = 0;
                                        spinUsed = false;
                                    }
                                }
                                
                            }
                            
                        }
                        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
                    }
                }
            }
        }
    }

    void Attack()
    {

        // Damage varies between 95% and 105% of status.damage.
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);

        // Only the first collider on the Hero layer within attackRadius of caster is hit. If none
        // is found, check[0] throws and the empty catch skips damage and the hit effect, but
        // movement and super armor are still restored below.
        Collider[] check = Physics.OverlapSphere(caster.position, attackRadius, 1 << LayerMask.NameToLayer("Hero"));

        try
        {
            PlayerHealth heroHealth = check[0].transform.GetComponent<PlayerHealth>();
            heroHealth.TakeDamage(transform, dmg);

            // Hit effects here are instantiated, not pooled, 3 units above the hero.
            Instantiate(hitFx, check[0].transform.position + Vector3.up * 3, Quaternion.identity);
        }
        catch { }

        Invoke("EnableMove", 2);
        GetComponent<EnemyHealth>().SuperArmor(false);
    }

    /// <summary>
    /// Starting a spin allows movement again and runs Spinning under super armor until EndSpin or
    /// the next AttackSequence clears spinning.
    /// </summary>
    void StartSpin()
    {
        health.SuperArmor(true);
        EnableMove();
        spinning = true;
        StartCoroutine(Spinning());
    }

    void EndSpin()
    {
        spinning = false;
        StopCoroutine(Spinning());
        health.SuperArmor(false);
        canAttack = true;
        waitForNextAttack = 6f;
    }

    IEnumerator Spinning()
    {
        while (spinning)
        {
            if (!isFrozen)
            {
                // Spin damage spreads wider, 90% to 110% of status.damage. It is checked within
                // twice attackRadius around the enemy itself rather than around caster, and frozen
                // ticks deal nothing while the loop keeps waiting.
                float dmg = Random.Range(0.9f * status.damage, 1.1f * status.damage);

                Collider[] check = Physics.OverlapSphere(transform.position, attackRadius * 2, 1 << LayerMask.NameToLayer("Hero"));
                if (check.Length > 0)
                {
                    try
                    {
                        PlayerHealth heroHealth = check[0].transform.GetComponent<PlayerHealth>();
                        heroHealth.TakeDamage(transform, dmg);

                        Instantiate(hitFx, check[0].transform.position + Vector3.up * 3, Quaternion.identity);
                    }
                    catch { }
                }
            }

            // Ticks are 0.5 seconds apart, so a 3 second spin makes about 6 damage checks.
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator AttackSequence(string command)
    {
        // A spin in progress is ended before a new wind-up, which also drops its super armor.
        if(spinning)
        {
            EndSpin();
        }

        status.GetReady();
        DisableMove();

        canAttack = false;
        // After 0.2 seconds the enemy turns toward the hero over 0.5 seconds and fires the chosen
        // trigger, attack or spin.
        yield return new WaitForSeconds(0.2f);

        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);
        anim.SetTrigger(command);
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
        if (wepTrail)
            wepTrail.Activate();
    }

    void DisableTrail()
    {
        if (wepTrail)
            wepTrail.StopSmoothly(0.3f);
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {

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

        // Hits only add 0.2 seconds while less than 0.5 seconds of cooldown remain, e.g. 0.4
        // becomes 0.6 and further hits leave it alone; each hit also fades the weapon trail.
        if(waitForNextAttack < 0.5f)
        {
            canAttack = false;
            waitForNextAttack = waitForNextAttack + 0.2f;
        }

        DisableTrail();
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

        // Sets canMove directly rather than through DisableMove.
        canMove = false;
    }

    public override void EndFreeze()
    {
        base.EndFreeze();

        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        // Movement returns at once on thaw.
        canMove = true;
    }
}
