/*
 * Drives a boss enemy that chases the active player while the player is within vision range, and
 * keeps chasing for five seconds after the player leaves that range. Inside attack range it starts
 * an attack on a cooldown. Attack places a spell object near the target and lets the boss move
 * again after four seconds. When a health threshold is crossed, Summon creates four minions and
 * forces a guard. Each minion death reported through OneMinionKilled lowers a count, and at zero
 * the guard ends and movement resumes. Freeze stops the animator and movement until EndFreeze
 * restores them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBoss_Gigan : EnemyAI
{
    public GameObject boom;
    public GameObject attackUnit;
    public GameObject spawnFx;
    /// <summary>
    /// Set to 4 by Summon and lowered by OneMinionKilled; the guard ends only when it lands exactly
    /// on zero.
    /// </summary>
    private float minionCount;
    
    private EnemyHealth health;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private float step;
    /// <summary>
    /// Cooldown in seconds, loaded from status.attackDelay; once it reaches zero or below,
    /// canAttack turns true again.
    /// </summary>
    private float waitForNextAttack;
    private bool canMove;
    private bool attackSucceed;
    private bool canAttack = true;
    /// <summary>
    /// Seconds spent chasing while out of vision range; reset to zero when it reaches 5 and the
    /// chase stops.
    /// </summary>
    private float chaseTimeOutsideVision;
    private bool chasing;
    /// <summary>
    /// Latest spell spawned by Attack, kept so Freeze can destroy it.
    /// </summary>
    private GameObject bullet;
    private bool isSummoning;


    // Start is called before the first frame update
    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();

        if (!status.boss) 
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // canMove starts false, so the boss stands still for its first second.
        Invoke("EnableMove", 1f);

    }

    // Update is called once per frame
    void Update()
    {
        //Is the game isn't over should enemy just idle.
        if (manager.state == GAME_STATE.PLAYING)
        {
            if (target == null)
            {
                target = ActivePlayer.instance.transform;
            }

            // The freeze check comes before the cooldown tick, so the attack cooldown does not
            // count down while frozen.
            if (isFrozen) 
                return;

            //The way enemies work is that when the player is spotted they chase until player
            //goes outside vision and after the chaseTimeOutsideVision a.k.a. time until the enemy "forgets"
            //about the target is up they stop chasing
            if (!canAttack)
            {
                waitForNextAttack -= Time.deltaTime;
                if (waitForNextAttack <= 0)
                {
                    canAttack = true;
                }
            }
             
            // The distance includes height difference, but movement stays at the boss's own y and
            // only closes x and z.
            distanceToTarget = Vector3.Distance(transform.position, target.position);
            if (distanceToTarget <= status.visionRange)
            {
                chasing = true;

                if (canMove)
                {
                    if (distanceToTarget > status.attackRange)
                    {
                        // Example: moveSpeed 3 with a 0.02 s frame gives a step of 0.06 units;
                        // MoveTowards never overshoots the target point.
                        step = status.moveSpeed * Time.deltaTime;
                        anim.SetFloat("speed", 1);
                        transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
                    }
                    else
                    {
                        anim.SetFloat("speed", 0);
                        // During cooldown this return also skips the LookUpdate below, so the boss
                        // does not turn toward the player.
                        if (!canAttack)
                        {
                            return;
                        }
                        // AttackSequence clears canAttack only when it really attacks, so while
                        // guarding or summoning this runs again every frame.
                        waitForNextAttack = status.attackDelay;
                        StartCoroutine(AttackSequence());
                    }

                    iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
                }
            }
            else if (chasing)
            {
                chasing = true;
                chaseTimeOutsideVision += Time.deltaTime;

                if (chaseTimeOutsideVision >= 5)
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
        else 
        {
            anim.SetFloat("speed", 0);
        }

    }

    private IEnumerator AttackSequence()
    {
        // No attack while guard is available or while summoning; the coroutine then just ends
        // after one frame.
        if (!health.canUseGuard && !isSummoning) 
        {
            status.GetReady();

            DisableMove();
            canAttack = false;
            yield return new WaitForSeconds(0.2f);
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.5f);


            anim.SetTrigger("attack");
        }
        else
        {
            yield return null;
        }

    }

    private void DisableMove() 
    {
        canMove = false;
    }

    private void EnableMove()
    {
        canMove = true;
    }

    //Unused
    public override void Pull(Transform source, float distance, float maxDistance)
    {
        return;
    }

    //Unused
    public override void Hit()
    {
        return;
    }

    public override void Dead()
    {
        // Stops a pending AttackSequence; disabling the component halts Update.
        StopAllCoroutines();
        this.enabled = false;
    }

    public override void SetTarget(Transform source)
    {
        chasing = true;
    }

    public override void SetMove(bool state)
    {
        canMove = state;
    }

    void Attack()
    {
        // Random.Range(-1, 1) * 3 shifts each axis by up to 3 units; for example, target x 10 with
        // a roll of 0.5 gives x 8.5.
        float spellX = target.position.x - Random.Range(-1f, 1f) * 3;
        float spellZ = target.position.z - Random.Range(-1f, 1f) * 3;

        // A fixed y of 0.01 keeps the spell just above the ground, whatever the target's height.
        Vector3 spellPos = new Vector3(spellX, 0.01f, spellZ);
        bullet = Instantiate(boom, spellPos, boom.transform.rotation);
        bullet.GetComponent<MageSpell>().Set(transform, status.damage);

        GetComponent<EnemyHealth>().SuperArmor(false);

        // Movement comes back four seconds after the spell is placed.
        Invoke("EnableMove", 4f);
    }    
    
    void Summon()
    {
        isSummoning = false;
        //Find the spawn 
        MonsterSpawner spawner = MonsterSpawner.instance;
        // Indices into spawner.spawnPos, so that array needs at least 15 entries.
        int[] spawnPoints = new int[] { 5, 6, 13, 14 };
        for (int i = 0; i < 4; i++)
        {
            GameObject clone = Instantiate(attackUnit, spawner.spawnPos[spawnPoints[i]].position, Quaternion.identity);
            // Passes this boss to each minion's health component.
            clone.GetComponent<EnemyHealth>().SummonUnit(this);
            Instantiate(spawnFx, spawner.spawnPos[spawnPoints[i]].position, spawnFx.transform.rotation);
        }

        // Set after spawning, and it overwrites any count left from an earlier summon.
        minionCount = 4;
        GetComponent<EnemyHealth>().ForceGuard();
    }   
    
    void AllMinionsDead()
    {
        anim.SetTrigger("idle");
        Invoke("EnableMove", 2f);
        GetComponent<EnemyHealth>().EndForcedGuard();
    }

    public override void OneMinionKilled()
    {
        minionCount--;

        // This is an exact comparison, so calls after zero drive the count negative without
        // triggering again.
        if (minionCount == 0)
        {
            AllMinionsDead();
        }
    }

    public override void UltHalfThresholdBreached()
    {
        // Both the half and the quarter threshold summon the same four-minion wave.
        Summon();
    }

    public override void UltQuarterThresholdBreached()
    {
        Summon();
    }

    public override void Freeze(Freeze src)
    {
        base.Freeze(src);

        // The base Freeze runs first, even when immunity skips the boss-specific freeze below.
        if (freezeImmunity)
        {
            return;
        }

        isFrozen = true;
        anim.speed = 0;
        Destroy(bullet);
        DisableMove();
    }

    public override void EndFreeze()
    {
        base.EndFreeze();
        isFrozen = false;
        anim.speed = 1;
        // Movement is enabled at once, even if a delayed EnableMove from Attack or AllMinionsDead
        // is still pending.
        EnableMove();
    }
}
