/*
 * Drives a ranged enemy that wanders between random points, pauses, and periodically attacks the
 * player, and it reacts to pulls, hits, freezes and death. Each frame, Update stops on game hold
 * or freeze, applies any pull toward a center, turns to face, calls Walk, and adds to atkTime
 * until it reaches atkInterval, which starts AttackSequence. Movement is gated by canMove:
 * DisableMove and DestinationReached clear it, and a delayed Invoke of EnableMove picks a new
 * point and sets it again. Most paths that schedule EnableMove cancel any pending call first, so a
 * later schedule replaces an earlier one.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyAI_Mage : EnemyAI
{
    public GameObject projectile;
    public Transform shootProjectile;
    public Transform shootCaster;
    public bool isStatic;
    public bool rotatingAttack;
    public bool isBoss;

    GameManager manager;
    
    Transform target;
    float distanceToTarget;

    EnemyStatus status;
    Animator anim;

    MonsterSpawner spawner;
    float step;
    float atkTime;
    bool canMove;
    bool isAttacking;
    bool reached = true;
    Transform center;
    float pullDistance;
    float releaseDistance;
    bool pulled;
    /// <summary>
    /// Starts at 1, so the first rotating attack takes the else branch and plays "shoot", then
    /// alternates with "attack".
    /// </summary>
    int attackIdx = 1;

    Vector3 newPosition;
    float atkInterval;
    /// <summary>
    /// Number of spells per boss Disaster; BerserkThresholdBreached raises it to 6 for later runs.
    /// </summary>
    int disasterCount = 4;

    private void Start()
    {
        // The int overload excludes the maximum, so the first attack comes after 1 or 2 seconds.
        atkInterval = Random.Range(1, 3);
        manager = GameManager.instance;
        spawner = MonsterSpawner.instance;
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();

        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }

        // Makes the enemy stand still for one second before EnableMove picks its first
        // destination.
        DestinationReached();
    }

    private void Update()
    {
        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (manager.state == GAME_STATE.HOLD)
        {
            anim.SetFloat("speed", 0);
            return;
        }

        if (isFrozen) { return; }

        // While pulled, a snare halts the rest of Update. Passing releaseDistance clears pulled,
        // but this frame's pull step still runs.
        if (pulled && center)
        {
            if (status.snared) { return; }

            distanceToTarget = Vector3.Distance(transform.position, center.position);
            if (distanceToTarget > releaseDistance)
            {
                pulled = false;
            }

            if (distanceToTarget > pullDistance)
            {
                step = 20f * Time.deltaTime;
                // Drags the enemy toward the center at 20 units per second and keeps its own
                // height.
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(center.position.x, transform.position.y, center.position.z), step);
            }
        }

        if (isStatic && canMove)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }

        if (isAttacking)
        {
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }

        Walk();

        // Keeps counting during an attack; Hit subtracts from it to postpone the next one.
        atkTime += Time.deltaTime;


        if (atkTime >= atkInterval)
        {
            atkTime = 0;
            StartCoroutine(AttackSequence());
        }
    }

    private void Walk()
    {
        if (isStatic)
        {
            return;
        }

        distanceToTarget = Vector3.Distance(transform.position, newPosition);

        if (canMove)
        {
            // Within 1 unit counts as arrival. DestinationReached clears canMove, so it runs once,
            // and EnableMove picks the next point a second later.
            if (distanceToTarget > 1f)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1);
                transform.position = Vector3.MoveTowards(transform.position, newPosition, step);
            }
            else
            {
                DestinationReached();
            }

            iTween.LookUpdate(gameObject, newPosition, 1);

        }
    }

    void DestinationReached()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
        Invoke("EnableMove", 1f);
    }

    void GetNewPosition()
    {
        if (isStatic)
        {
            return;
        }

        // Picks x and z independently within the spawner's range and keeps the current height.
        float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
        float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);

        newPosition = new Vector3(randomX, transform.position.y, randomZ);
    }

    void Attack()
    {
        Vector3 targetPos = new Vector3(target.position.x, 0.01f, target.position.z);

        GameObject bullet = Instantiate(projectile, targetPos, projectile.transform.rotation);
        bullet.GetComponent<MageSpell>().Set(transform, status.damage);

        Invoke("EnableMove", 2);
    }

    void Shoot()
    {
        Transform clone = EZ_PoolManager.Spawn(shootProjectile, shootCaster.position, transform.rotation);
        // Varies the damage by up to 5 percent either way.
        clone.GetComponent<EnemyProjectile>().Shoot(transform, Random.Range(0.95f, 1.05f) * status.damage);
        if (IsInvoking("EnableMove")) { CancelInvoke("EnableMove"); }
        Invoke("EnableMove", 2);
    }

    IEnumerator AttackSequence()
    {
        // Sets the next interval; with an attackDelay of 2 it falls between 1.6 and 2.2 seconds.
        atkInterval = status.attackDelay * Random.Range(0.8f, 1.1f);

        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }

        status.GetReady();

        if (!isStatic)
        {
            DisableMove();
        }

        // For non-boss attacks, this coroutine schedules no EnableMove, so movement resumes only
        // when Attack, Shoot or Hit schedules it.
        yield return new WaitForSeconds(0.3f);

        isAttacking = true;

        if (!isBoss)
        {
            if (rotatingAttack)
            {
                if (attackIdx == 0)
                {
                    anim.SetTrigger("attack");
                    attackIdx = 1;
                }
                else
                {
                    anim.SetTrigger("shoot");
                    attackIdx = 0;
                }
            }
            else
            {
                anim.SetTrigger("attack");
            }
        }
        else
        {
            anim.SetBool("ult", true);
            // Each boss spell lands at the target's position at that moment; four spells take
            // about 2.2 seconds including the final wait.
            StartCoroutine(Disaster());
        }
    }

    IEnumerator Disaster()
    {
        for (int i = 0; i < disasterCount; i++)
        {
            Vector3 targetPos = new Vector3(target.position.x, 0.01f, target.position.z);

            GameObject bullet = Instantiate(projectile, targetPos, projectile.transform.rotation);
            bullet.GetComponent<MageSpell>().Set(transform, status.damage);

            yield return new WaitForSeconds(0.55f);
        }

        atkInterval = status.attackDelay * Random.Range(0.8f, 1.1f);
        anim.SetBool("ult", false);

        if (IsInvoking("EnableMove")) { CancelInvoke("EnableMove"); }

        Invoke("EnableMove", 2);
    }

    void DisableMove()
    {
        canMove = false;
        anim.SetFloat("speed", 0);
    }

    void EnableMove()
    {
        GetNewPosition();
        isAttacking = false;
        pulled = false;
        canMove = true;
    }

    public override void Pull(Transform source, float distance, float maxDistance)
    {
        // Anti-pull status or a null source clears any active pull instead of starting one.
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
        if (IsInvoking("EnableMove"))
        {
            CancelInvoke("EnableMove");
        }

        DisableMove();

        Invoke("EnableMove", 1);
        // Each hit pushes the next attack back by 0.3 seconds; atkTime can go negative.
        atkTime -= 0.3f;
    }

    public override void Dead()
    {
        anim.SetBool("ult", false);
        if (IsInvoking("EnableMove")) { CancelInvoke("EnableMove"); }

        // Stopping coroutines abandons any pending attack or Disaster, and disabling the component
        // ends Update.
        StopAllCoroutines();
        DisableMove();
        iTween.Stop(gameObject);

        enabled = false;
    }

    public override void SetTarget(Transform source)
    {
    }

    public override void BerserkThresholdBreached()
    {
        disasterCount = 6;
    }

    // Freezes enemy in time
    public override void Freeze(Freeze src)
    {
        base.Freeze(src);
        // freezeImmunity is checked only after the base call, so the base runs even for immune
        // enemies.
        if (freezeImmunity) { return; }

        isFrozen = true;
        anim.speed = 0;
        status.health.SuperArmor(true);
        center = null;
        canMove = false;
        // Clearing center ends any pull, and stopping coroutines drops an attack in progress.
        StopAllCoroutines();
    }

    // Stops freeze
    public override void EndFreeze()
    {
        base.EndFreeze();

        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
        // Restores movement without picking a new point, so the enemy resumes toward its previous
        // destination.
        canMove = true;
        isAttacking = false;
        anim.SetBool("ult", false);
    }
}
