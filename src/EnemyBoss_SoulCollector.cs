/*
 * Runs a boss that closes on the player, swings when in attack range, and after a count of basic
 * attacks switches to a skill: a thrown scythe or, once enraged at half health, a timed series of
 * projectile volleys. Each frame, Update runs three steps in order: UpdateMovement starts attacks,
 * UpdateAttack runs the cooldown after an attack has ended, and LookatEnemy turns the body. The
 * flags isAttacking, canAttack, canMove, trackTarget and performSkill are the shared state that
 * sequences these steps. Handlers such as Idle, GetWeapon and Scytharang, which Update does not
 * call, advance or release that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBoss_SoulCollector : EnemyAI
{
    [Header("Local References")]
    public GameObject weapon;
    public GameObject soulCharge;
    public float rotationSpeed;

    [Header("Prefab References")]
    public GameObject scytharang;
    public GameObject darkSoul;
    public AudioClip[] clips;

    GameManager manager;
    Transform target;
    EnemyStatus status;
    EnemyHealth health;
    Animator anim;
    AudioSource m_audio;

    /// <summary>
    /// True while a swing or skill is in progress; the cooldown in UpdateAttack only counts while
    /// it is false.
    /// </summary>
    bool isAttacking;
    bool trackTarget;
    bool performSkill;
    bool enraged;

    int basicAtkCount;
    /// <summary>
    /// Lowered to 1 on enrage, so one basic attack falls between skills instead of two.
    /// </summary>
    int maxBasicAttack = 2;
    float attackTimer;

    float distanceToTarget;
    float step;

    bool canAttack = true;
    bool canMove = true;

    float waitForNextAttack;

    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        // Bosses skip the floating HP bar; other units get one attached to their transform.
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        target = ActivePlayer.instance.transform;
        m_audio = GetComponent<AudioSource>();
        trackTarget = true;
    }

    void Update()
    {
        // Nothing here runs while the game is held or the boss is frozen, so the cooldown timer
        // pauses too; coroutines already started keep running.
        if (manager.state == GAME_STATE.HOLD) return;
        if (isFrozen) return;
        if (target == null) target = ActivePlayer.instance.transform;
        UpdateMovement();
        UpdateAttack();
        if (trackTarget)
            LookatEnemy();
    }

    #region Update Unit and Attack
    void UpdateMovement()
    {
        // canAttack also gates walking: it is false during the cooldown after an attack, so the
        // boss stands still until AttackReady sets it again.
        if (!canAttack) return;
        distanceToTarget = Vector3.Distance(transform.position, target.position);
        if (distanceToTarget <= status.visionRange && canMove)
        {
            if (distanceToTarget > status.attackRange)
            {
                step = status.moveSpeed * Time.deltaTime;
                anim.SetFloat("speed", 1);
                // Moves toward the target's x and z only, keeping the boss's own height.
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, transform.position.y, target.position.z), step);
            }
            else
            {
                anim.SetFloat("speed", 0);
                if (!canAttack) return;
                if (isAttacking) return;
                isAttacking = true;
                // Locks movement, turning and new attacks for the swing; canAttack stays false so
                // UpdateAttack starts its cooldown once isAttacking is cleared.
                canAttack = canMove = trackTarget = false;
                anim.SetTrigger("attack");
            }
            // Runs in both branches, so the boss keeps facing the target while approaching and on
            // the frame a swing starts.
            iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 1);
        }
    }

    void UpdateAttack()
    {
        // Counts only in the gap after an attack has finished (isAttacking false) and before the
        // next is allowed (canAttack false).
        if (isAttacking) return;
        if (canAttack) return;
        attackTimer += Time.deltaTime;
        if (attackTimer >= status.attackDelay)
        {
            attackTimer = 0f;
            AttackReady();
        }
    }

    void AttackReady()
    {
        anim.SetFloat("speed", 0);
        // The count is checked before it is raised: after a skill it is 0, two cooldowns raise it
        // to 1 and 2 with a basic attack after each, and the third cooldown picks a skill; the
        // opening swing comes before any cooldown, so three basics precede the first skill.
        if (basicAtkCount >= maxBasicAttack)
        {
            basicAtkCount = 0;
            int skillRoll = Random.Range(0, 2);
            // The int overload of Random.Range excludes its upper bound, so the roll is 0 or 1;
            // before enrage it is forced to 0 and the skill is always the scythe.
            if (!enraged) skillRoll = 0;
            if (skillRoll == 0)
            {
                performSkill = true;
                anim.SetTrigger("scytharang");
                canAttack = canMove = trackTarget = false;
                isAttacking = true;
            }
            // Soul Terror
            else
            {
                performSkill = true;
                anim.SetTrigger("soulterror");
                canAttack = canMove = false;
                // Unlike the scythe, Soul Terror keeps trackTarget on so the boss turns toward the
                // player between volleys.
                isAttacking = trackTarget = true;
                StartCoroutine(SoulTerror());
            }
        }
        else
        {
            basicAtkCount++;
            // Reopens the gate so the next in-range frame of UpdateMovement starts a basic attack.
            canAttack = true;
        }
    }

    /// <summary>
    /// Hides the held weapon while the thrown copy flies, and GetWeapon shows it again; damage is
    /// rolled once between 1.95 and 2.05 times base, and the aim point is the target's position
    /// raised by the boss's own height.
    /// </summary>
    public void Scytharang()
    {
        weapon.SetActive(false);
        GameObject g = Instantiate(scytharang, transform.position, transform.rotation);
        g.GetComponent<EnemyBoomerang>().Shoot(transform, Random.Range(1.95f, 2.05f) * status.damage, target.position + Vector3.up * transform.position.y);
    }

    /// <summary>
    /// Fires seven volleys, the first after 1 s and the rest 0.4 s apart: three single shots, two
    /// pairs and two triples, 13 projectiles in all; isAttacking stays set at the end, so the
    /// cooldown waits until it is cleared.
    /// </summary>
    IEnumerator SoulTerror()
    {
        yield return new WaitForSeconds(1f);
        Shoot(0);
        yield return new WaitForSeconds(0.4f);
        Shoot(0);
        yield return new WaitForSeconds(0.4f);
        Shoot(0);
        yield return new WaitForSeconds(0.4f);
        Shoot(1);
        yield return new WaitForSeconds(0.4f);
        Shoot(1);
        yield return new WaitForSeconds(0.4f);
        Shoot(2);
        yield return new WaitForSeconds(0.4f);
        Shoot(2);
        yield return new WaitForSeconds(0.4f);
        performSkill = false;
        anim.SetTrigger("idle");
    }

    public void Shoot(int index)
    {
        // A frozen boss fires nothing; a Soul Terror's volleys that fall in the freeze are lost.
        if (isFrozen) return;
        // Every volley plays clips[2], so the clips array needs at least three entries.
        m_audio.PlayOneShot(clips[2]);
        // Each pattern spreads its shots by yaw offsets around the boss's facing: 1 is ±20°, 2 is
        // 0 and ±35°, 3 is ±10° and ±30°; every projectile rolls its own damage between 2.05 and
        // 2.55 times base.
        switch (index)
        {
            case 0:
                GameObject g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation);
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                break;

            case 1:
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * -20));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * 20));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                break;

            case 2:
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation);
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * 35));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * -35));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                break;

            case 3:
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * -10));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * -30));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * 10));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                g = Instantiate(darkSoul, soulCharge.transform.position, transform.rotation * Quaternion.Euler(Vector3.up * 30));
                g.GetComponent<EnemyProjectile>().Shoot
                    (transform,
                    Random.Range(2.05f, 2.55f) * status.damage);
                break;
        }
    }

    void LookatEnemy()
    {
        // The direction keeps its vertical part, so the boss also pitches toward a target above or
        // below it.
        Vector3 dir = target.position - transform.position;
        Quaternion q = Quaternion.LookRotation(dir);
        // Slerp by rotationSpeed * deltaTime closes only that fraction of the remaining angle per
        // frame; for example, speed 5 at 60 fps closes about 8% each frame.
        transform.eulerAngles = Quaternion.Slerp(transform.rotation, q, rotationSpeed * Time.deltaTime).eulerAngles;
    }

    /// <summary>
    /// Ends the scythe skill and restores the weapon, movement and turning, but leaves canAttack
    /// false so a full cooldown runs before AttackReady.
    /// </summary>
    public void GetWeapon()
    {
        performSkill = false;
        weapon.SetActive(true);
        anim.SetTrigger("idle");
        canMove = trackTarget = true;
        isAttacking = false;
        attackTimer = 0f;
    }

    public void PlaySound(int index)
    {
        m_audio.PlayOneShot(clips[index]);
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
    /// Releases a basic swing back to walking, but does nothing while performSkill is set, so it
    /// cannot cut a skill short.
    /// </summary>
    void Idle()
    {
        if (performSkill) return;
        isAttacking = false;
        canMove = true;
        trackTarget = true;
    }
    #endregion

    #region Override Base Class
    public override void Dead()
    {
        // Stops any running Soul Terror or Flinch and disables the component so Update no longer
        // runs.
        CancelInvoke();
        StopAllCoroutines();
        enabled = false;
    }

    public override void FiftyThresholdBreached()
    {
        // Enrage is permanent: it opens the Soul Terror roll, allows one basic attack per skill
        // cycle and locks the boss into an immediate Soul Terror.
        enraged = true;
        maxBasicAttack = 1;
        performSkill = true;
        canAttack = canMove = false;
        isAttacking = trackTarget = true;
        if (!isFrozen)
            StartCoroutine(Flinch());
    }

    IEnumerator Flinch()
    {
        // Plays the flinch, then after 0.5 s hands over to the Soul Terror animation and volleys.
        anim.SetTrigger("flinch");
        yield return new WaitForSeconds(0.5f);
        anim.SetTrigger("soulterror");
        StartCoroutine(SoulTerror());
    }

    public override void Freeze(Freeze src)
    {
        base.Freeze(src);
        // Immune bosses carry on; otherwise the animator is paused and pending Invoke calls are
        // cancelled, while the isFrozen check in Update halts movement and cooldown.
        if (freezeImmunity) return;
        isFrozen = true;
        anim.speed = 0;
        CancelInvoke();
    }

    public override void EndFreeze()
    {
        // Restores normal animator speed, and Update resumes on the next frame.
        base.EndFreeze();
        isFrozen = false;
        anim.speed = 1;
    }

    #endregion
}
