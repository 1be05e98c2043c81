/*
 * Drives an enemy that walks toward a target picked by SetLine from
 * DemonMarch.instance.targetPool, then attacks in melee or with a pooled projectile depending on
 * isMelee. Update runs only while the game state is PLAYING and does nothing until a target is
 * set. It counts the cooldown, handles pulls, and either walks or starts AttackSequence. Attack
 * applies the hit and schedules movement to return 2 seconds later. There is no chase outside
 * vision range, and the wind-up sets no super armor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAI_DemonMarch : EnemyAI {

    public bool isMelee;
    public Transform caster;
    public Transform hitFx;
    public float attackRadius;
    public LayerMask attackLayer;

    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    Animator anim;
    
    float step;
    float waitForNextAttack = 0;
    bool canMove;
    bool canAttack = true;

    int lineIndex;

    Transform center;
    float pullDistance;
    float releaseDistance;
    bool pulled;

    Transform damagePos;

    void Start () {
        manager = GameManager.instance;

        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
            HpBarManager.instance.CreateMyHpBar(this.transform);

        if (!isMelee)
        {
            // Ranged enemies get a random whole-number attack range from 20 to 39, since the
            // integer overload of Random.Range excludes its upper bound.
            status.attackRange = Random.Range(20, 40);
        }
            
        Invoke("EnableMove", 1);

        // An empty child object that Attack moves to each melee hit point; Dead destroys it.
        damagePos = new GameObject().transform;
        damagePos.parent = transform;
    }
    
    void Update () {
        if(manager.state == GAME_STATE.PLAYING)
        {

            if (target == null)
            {
                return;
            }
            
            // The cooldown ticks before the freeze check, so it keeps counting down while frozen.
            if (!canAttack)
            {
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0)
                {
                    canAttack = true;
                }
            }

            if (!isFrozen)
            {
                if (pulled && center)
                {
                    // A snared enemy is not dragged by a pull.
                    if (status.snared)
                        return;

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

                                // AttackSequence clears canAttack before its first yield, so this
                                // branch starts one sequence per cooldown.
                                waitForNextAttack = status.attackDelay;
                                StartCoroutine(AttackSequence());
                            }
                            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
                        }
                    }
                }
            }

            
            
        }
        else
        {
            anim.SetFloat("speed", 0);
        }
    }

    void Attack()
    {

        // Damage varies between 95% and 105% of status.damage, e.g. 38 to 42 for 40.
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);

        if (isMelee)
        {

            // Only the first collider found on attackLayer within attackRadius of caster is
            // checked for the Hero tag. When nothing is found, check[0] throws and the empty catch
            // ends the swing with no effect.
            Collider[] check = Physics.OverlapSphere(caster.position, attackRadius, attackLayer);

            try
            {
                if (check[0].CompareTag("Hero"))
                {
                    PlayerHealth heroHealth = check[0].transform.GetComponent<PlayerHealth>();
                    heroHealth.TakeDamage(transform, dmg);

                    // The hit effect appears 2 units up and 2 units ahead of this enemy, not at
                    // the hero.
                    Vector3 spawnPos = transform.position + Vector3.up * 2 + transform.forward * 2;
                    damagePos.position = spawnPos;

                    if (hitFx)
                        EZ_Pooling.EZ_PoolManager.Spawn(hitFx, spawnPos, Quaternion.identity);
                }
            }
            catch { }
        }
        else
        {
            // For ranged enemies hitFx is the projectile; it is spawned from the pool at caster,
            // facing this enemy's direction, and handed the damage.
            Transform projectile = EZ_Pooling.EZ_PoolManager.Spawn(hitFx, caster.position, transform.rotation);
            projectile.GetComponent<EnemyProjectile_DemonMarch>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
        }
        
        // Runs after either branch, so movement resumes 2 seconds after every attack, hit or miss.
        Invoke("EnableMove", 2);
    }

    IEnumerator AttackSequence()
    {
        status.GetReady();
        DisableMove();
        
        canAttack = false;
        yield return new WaitForSeconds(0.2f);

        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);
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

    /// <summary>
    /// Chooses which targetPool entry this enemy walks toward; until it is called, Update returns
    /// at once.
    /// </summary>
    public void SetLine(int idx)
    {
        lineIndex = idx;
        target = DemonMarch.instance.targetPool[idx];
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

    /// <summary>
    /// Each hit with less than 0.8 seconds of cooldown left adds 0.2 and blocks attacking, e.g. 0.1
    /// becomes 0.3.
    /// </summary>
    public override void Hit()
    {
        if (waitForNextAttack < 0.8f)
        {
            canAttack = false;
            waitForNextAttack = waitForNextAttack + 0.2f;
        }
    }

    public override void Dead()
    {
        StopAllCoroutines();
        enabled = false;

        Destroy(damagePos.gameObject);
    }

    /// <summary>
    /// Lets outside code switch movement on or off directly, without the delayed EnableMove calls.
    /// </summary>
    public override void SetMove(bool state)
    {
        canMove = state;
    }

    public override void Freeze(Freeze src)
    {
        base.Freeze(src);

        if (freezeImmunity)
            return;

        isFrozen = true;

        anim.speed = 0;
        status.health.SuperArmor(true);

        // Clearing center drops Update out of the pull branch on its next unfrozen frame, where
        // pulled is reset.
        center = null;

        DisableMove();
    }

    public override void EndFreeze()
    {
        base.EndFreeze();

        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        EnableMove();
    }
}
