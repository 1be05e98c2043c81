/*
 * Runs a boss that chases the player and cycles its attacks: two basic attacks, then one of two
 * skills at random. Update walks it toward the target until it is in attack range, then calls
 * AttackReady, which starts AttackSequence to lock movement and fire an animator trigger.
 * Animation events call the hit methods such as Attack, Throw and GroundImpact. SkillEnd later
 * restores movement and attacking through delayed Invokes. Crossing a health threshold starts a
 * high jump that summons five minions, and when they all die the "smash" trigger fires. Freezing
 * pauses the animator and cancels pending Invokes, and ending the freeze resumes through SkillEnd.
 */
using System.Collections;
using System.Collections.Generic;
using EZ_Pooling;
using UnityEngine;

public class EnemyBoss_BogBerserker : EnemyAI
{
    public Transform groundAttackRef, leapAttackRef;
    public GameObject slashFx,
        groundAtkFx,
        whirlwind,
        groundImpact;
    public Transform axeBarrageSrc,
        whirlwindSrc;
    public Transform throwingAxe;
    public Vector3 slashPos,
        slashRot;
    public float attackRadius;

    [Header("minions")]
    public GameObject[] minions;
    public Transform spawnFx;

    /// <summary>
    /// Counts minions still alive from the last Summon. It is set to 5 and counted down by
    /// OneMinionKilled.
    /// </summary>
    float minionCount;

    GameObject warning;
    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    EnemyHealth health;
    Animator anim;

    float step;

    /// <summary>
    /// Base speed and range saved in Start. SkillEnd puts them back after HighJump overrides them.
    /// </summary>
    float tempRange,
        tempSpd;
    bool canMove,
        trackTarget,
        canAttack = true;

    /// <summary>
    /// Cycles 0, 1, 2: counts 0 and 1 start basic attacks, and count 2 starts a skill and resets to
    /// 0.
    /// </summary>
    int basicAtkCount;

    /// <summary>
    /// highJump blocks AttackReady until GroundImpact clears it. youShouldJump keeps
    /// MakeSureHeJumps re-triggering the jump until HighJump runs.
    /// </summary>
    bool highJump,
        youShouldJump;

    void Start()
    {
        // Both stay off during the taunt. Movement returns after 2 seconds, and attacking only
        // once EnableAttack runs.
        canAttack = canMove = false;
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        tempSpd = status.moveSpeed;
        tempRange = status.attackRange;
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        anim.SetTrigger("taunt");
        Invoke("EnableMove", 2f);
    }

    void Update()
    {
        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }
        // The target is fetched lazily and fetched again if it becomes null.
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (isFrozen)
        {
            return;
        }

        distanceToTarget = Vector3.Distance(transform.position, target.position);
        if (canMove)
        {
            // Keeping the boss's own y makes it slide across the ground rather than climb toward
            // the player.
            if (distanceToTarget > status.attackRange)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1);
                transform.position = Vector3.MoveTowards(
                    transform.position,
                    new Vector3(target.position.x, transform.position.y, target.position.z),
                    step
                ); // move towards
            }
            else
            {
                AttackReady();
                anim.SetFloat("speed", 0);
            }
            iTween.LookUpdate(
                gameObject,
                new Vector3(target.position.x, transform.position.y, target.position.z),
                1
            );
        }
        else
        {
            anim.SetFloat("speed", 0);
        }

        // Lets the animator turn the boss toward the player while movement is locked.
        if (trackTarget)
        {
            iTween.LookUpdate(
                gameObject,
                new Vector3(target.position.x, transform.position.y, target.position.z),
                1
            );
        }
    }

    void AttackReady()
    {
        if (highJump)
        {
            return;
        }

        if (canAttack)
        {
            // A basic attack is melee under distance 10 and a leap otherwise. A snared boss out of
            // melee range does nothing, but the count still advances.
            if (basicAtkCount < 2)
            {
                //2 times basic
                if (distanceToTarget < 10)
                {
                    StartCoroutine(AttackSequence("attack"));
                }
                else if (!status.snared)
                {
                    StartCoroutine(AttackSequence("leap"));
                }
                basicAtkCount++;
            }
            else
            {
                // The integer Random.Range(0, 100) yields 0 to 99, so each skill has a 50 in 100
                // chance.
                float coin = Random.Range(0, 100);
                if (coin < 50)
                {
                    //skillA
                    StartCoroutine(AttackSequence("skillA"));
                }
                else
                {
                    //skillB
                    StartCoroutine(AttackSequence("skillB"));
                }
                basicAtkCount = 0;
            }
        }
    }

    IEnumerator AttackSequence(string command)
    {
        // Movement and attacking are switched off first so Update cannot start another sequence
        // every frame while this one waits.
        status.GetReady();
        DisableMove();
        canAttack = false;
        yield return new WaitForSeconds(0.3f);
        iTween.LookUpdate(
            gameObject,
            new Vector3(target.position.x, this.transform.position.y, target.position.z),
            0.5f
        );
        anim.SetTrigger(command);
    }

    /// <summary>
    /// A frozen boss ignores this, and EndFreeze calls it again. CancelInvoke drops any earlier
    /// pending EnableMove or EnableAttack, so only this delay applies.
    /// </summary>
    void SkillEnd(float timeToRegainMovement)
    {
        if (isFrozen)
        {
            return;
        }
        status.moveSpeed = tempSpd;
        status.attackRange = tempRange;
        CancelInvoke();
        Invoke("EnableMove", timeToRegainMovement);
        Invoke("EnableAttack", timeToRegainMovement);
    }

    /// FUNCTIONS THAT CALLED MIGHT BY THE ANIMATOR

    void LookatEnemy()
    {
        //look at target while preparing for attack
        iTween.LookUpdate(
            gameObject,
            new Vector3(target.position.x, transform.position.y, target.position.z),
            0.5f
        );
    }

    void Attack()
    {
        Instantiate(
            slashFx,
            transform.position + transform.TransformDirection(slashPos),
            transform.rotation * Quaternion.Euler(slashRot)
        );
        Instantiate(groundAtkFx, groundAttackRef.position, Quaternion.identity);
        // Damage varies by ±5%. For example, damage 100 gives 95 to 105.
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] col = Physics.OverlapSphere(
            groundAttackRef.position,
            attackRadius,
            1 << LayerMask.NameToLayer("Hero")
        );
        // Only the first hero found is hit. An empty overlap result makes col[0] throw, and the
        // catch skips the hit.
        try
        {
            col[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            col[0].transform.GetComponent<PlayerHealth>().Stun(2f);
        }
        catch { }
        CamShaker.instance.EarthQuake(0.2f, 0.7f);
    }

    void LeapAttack()
    {
        Instantiate(
            slashFx,
            transform.position + transform.TransformDirection(slashPos),
            transform.rotation * Quaternion.Euler(slashRot)
        );
        Instantiate(groundAtkFx, leapAttackRef.position, Quaternion.identity);
        float dmg = Random.Range(0.95f * status.damage, 1.05f * status.damage);
        Collider[] col = Physics.OverlapSphere(
            leapAttackRef.position,
            attackRadius,
            1 << LayerMask.NameToLayer("Hero")
        );
        try
        {
            col[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            col[0].transform.GetComponent<PlayerHealth>().Stun(2f);
        }
        catch { }
        CamShaker.instance.EarthQuake(0.2f, 0.7f);
    }

    void Throw()
    {
        transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
        Transform axe = EZ_PoolManager.Spawn(
            throwingAxe,
            axeBarrageSrc.position,
            transform.rotation
        );
        // The thrown axe deals 1.5 times base damage and aims at the player's position at the
        // moment of throwing.
        axe.GetComponent<EnemyBomb>().Shoot(transform, 1.5f * status.damage, target.position);
    }

    void Whirlwind()
    {
        GameObject windblade = Instantiate(
            whirlwind,
            whirlwindSrc.position,
            transform.rotation
        );
        windblade.GetComponent<EnemyProjectile>().Shoot(transform, 1.3f * status.damage);
    }

    /// <summary>
    /// Clears youShouldJump to end the retry loop. Moving at speed 5 with range 2 makes the
    /// airborne boss follow the player closely. The collider stays off until GroundImpact.
    /// </summary>
    void HighJump()
    {
        youShouldJump = false;
        EnableMove();
        status.moveSpeed = 5;
        status.attackRange = 2;
        GetComponent<Collider>().enabled = false;
        Summon();
    }

    /// <summary>
    /// The landing hit uses twice the radius and damage and a 5-second stun. It also clears
    /// highJump so AttackReady works again.
    /// </summary>
    void GroundImpact()
    {
        Instantiate(groundImpact, groundAttackRef.position, Quaternion.identity);
        float dmg = 2f * status.damage;
        Collider[] col = Physics.OverlapSphere(
            groundAttackRef.position,
            attackRadius * 2,
            1 << LayerMask.NameToLayer("Hero")
        );
        try
        {
            col[0].transform.GetComponent<PlayerHealth>().TakeDamage(transform, dmg);
            col[0].transform.GetComponent<PlayerHealth>().Stun(5f);
        }
        catch { }
        CamShaker.instance.EarthQuake(0.3f, 1.3f);
        GetComponent<Collider>().enabled = true;
        highJump = false;
    }

    void Summon()
    {
        if (minions.Length == 0)
            return;
        MonsterSpawner ms = MonsterSpawner.instance;
        // Five fixed indexes into the spawner's spawnPos array, with one minion placed at each.
        int[] spawnPoints = new int[5] { 5, 6, 13, 14, 22 }; //spawn points

        for (int i = 0; i < 5; i++)
        {
            int pick = Random.Range(0, minions.Length);
            GameObject minion = Instantiate(
                minions[pick],
                ms.spawnPos[spawnPoints[i]].position,
                Quaternion.identity
            );
            // Links each minion to this boss.
            minion.GetComponent<EnemyHealth>().SummonUnit(this);
            EZ_PoolManager.Spawn(
                spawnFx,
                ms.spawnPos[spawnPoints[i]].position,
                spawnFx.transform.rotation
            );
        }
        minionCount = 5;
    }

    void AllMinionsDead()
    {
        anim.SetTrigger("smash");
    }

    void EnableTrack()
    {
        trackTarget = true;
    }

    void DisableTrack()
    {
        trackTarget = false;
    }

    void DisableMove()
    {
        canMove = false;
    }

    void EnableMove()
    {
        canMove = true;
    }

    void DisableAttack()
    {
        canAttack = false;
    }

    void EnableAttack()
    {
        canAttack = true;
    }

    /// <summary>
    /// SkillEnd(999f) restores speed and range and pushes any re-enable about 999 seconds away.
    /// MakeSureHeJumps repeats the "jump" trigger each second in case it did not take.
    /// </summary>
    void StartHighJump()
    {
        if (isFrozen)
        {
            return;
        }
        youShouldJump = true;
        highJump = true;
        DisableMove();
        DisableAttack();
        anim.SetTrigger("jump");
        SkillEnd(999f); //used once per boss, just cancel everything else
        StartCoroutine(MakeSureHeJumps());
    }

    IEnumerator MakeSureHeJumps()
    {
        yield return new WaitForSeconds(1f);
        while (youShouldJump)
        {
            highJump = true;
            DisableMove();
            DisableAttack();
            anim.SetTrigger("jump");
            yield return new WaitForSeconds(1f);
        }
    }

    public override void Pull(Transform source, float distance, float maxDistance) { }

    public override void Hit() { }

    /// <summary>
    /// Disabling the component stops Update, and StopAllCoroutines ends any pending attack sequence
    /// or jump retry.
    /// </summary>
    public override void Dead()
    {
        StopAllCoroutines();
        enabled = false;
    }

    public override void SetTarget(Transform source) { }

    public override void UltHalfThresholdBreached()
    {
        StartHighJump();
    }

    public override void UltQuarterThresholdBreached()
    {
        StartHighJump();
    }

    /// <summary>
    /// With 5 minions summoned, the fifth kill brings the count to 0 and triggers the smash.
    /// </summary>
    public override void OneMinionKilled()
    {
        minionCount--;
        if (minionCount == 0)
        {
            AllMinionsDead();
        }
    }

    /// <summary>
    /// The base call runs before the immunity check. An animator speed of 0 also halts animation
    /// events, so no attack lands while frozen.
    /// </summary>
    public override void Freeze(Freeze src)
    {
        base.Freeze(src);
        if (freezeImmunity)
        {
            return;
        }
        isFrozen = true;
        anim.speed = 0;
        DisableMove();
        CancelInvoke();
    }

    /// <summary>
    /// isFrozen is cleared before SkillEnd so its frozen guard passes. Movement and attacking come
    /// back 4 seconds later.
    /// </summary>
    public override void EndFreeze()
    {
        base.EndFreeze();
        isFrozen = false;
        anim.speed = 1;
        SkillEnd(4f);
    }
}
