/*
 * Drives a stationary dragon boss that attacks on a countdown and flies off at health thresholds.
 * Update counts waitForNextAttack down only while canAttack is set. When it expires, Update clears
 * canAttack and DecideMovement fires an animator trigger; methods such as GsChain, InfernoBlast
 * and Lazor set canAttack again. Four weighted basic attacks, chosen by where SetColCheck last
 * reported the player, are followed by one special attack. At half and quarter health the boss
 * stops attacking and flies, and two summoned minions report their deaths through OneMinionKilled.
 * The last death sets the land trigger, and ToGroundMode restores the attack cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBoss_DragonFormAiden : EnemyAI
{
    public AudioClip landSfx;
    public AudioClip roar;
    public AudioClip fly;

    [Header("Ground Slam")]
    public GameObject groundSlam;
    public Transform leftSlamPos;
    public Transform rightSlamPos;
    private Transform groundSlamPos;

    [Header("Inferno Blast")]
    public Transform infernoBlast;
    public Transform blastCaster;

    [Header("Tail Attack")]
    public GameObject tailAttack;
    public Transform tailAtkPos;
    public AudioClip tailAtkSfx;

    [Header("Fire Breath")]
    public Transform head;
    public Transform firePos;
    public GameObject fireBreath;
    public GameObject flameArea;
    public AudioClip breathSfx;

    [Header("Leizorrr")]
    public Transform laserPos;
    public GameObject lazor;
    public Transform prepPos;
    public GameObject prepObj;
    public AudioClip prepSfx;
    public AudioClip laserSfx;

    [Header("Fly/Ground Mode")]
    public GameObject attackUnit;
    public GameObject spawnFx;
    /// <summary>
    /// Living summoned minions; reaching 0 in OneMinionKilled starts the landing.
    /// </summary>
    private float minionCount;

    private AudioSource m_audio;

    public AudioClip[] clips;
    private EnemyHealth health;
    private GameManager manager;
    private Transform target;
    private float distanceToTarget;
    private EnemyStatus status;
    private Animator anim;
    private MonsterSpawner spawner;
    private float waitForNextAttack;
    private bool canAttack;
    private bool attackSucceed;
    /// <summary>
    /// Last body part reported by SetColCheck; it weights the choice of basic attack.
    /// </summary>
    private CwBodyPart playerPos;
    private int basicAtkCount;
    private int specialAtkCount;
    private bool readyToFly;
    private Collider col;
    /// <summary>
    /// laserCount and scancount count how many times in a row each special branch was picked.
    /// </summary>
    private int laserCount;
    private int scancount;
    private int gsIndex;

    // Start is called before the first frame update
    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();
        spawner = MonsterSpawner.instance;
        waitForNextAttack = status.attackDelay;
        col = GetComponent<Collider>();
        // Places the player at the first room's spawn when the fight begins.
        ActivePlayer.instance.transform.position = StageData.instance.roomData[0].playerSpawn.position;
        // Gives one second of grace before the first countdown starts.
        Invoke("EnableAttack", 1f);
    }

    private void EnableAttack()
    {
        canAttack = true;
    }

    // Update is called once per frame
    private void Update()
    {
        // Only the PLAYING state advances the countdown.
        if (manager.state != GAME_STATE.PLAYING)
        {
            return;
        }

        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        if (canAttack)
        {
            // The countdown runs only while canAttack is set and is refilled to attackDelay when
            // it fires.
            waitForNextAttack -= Time.deltaTime;
            if (waitForNextAttack <= 0.0f)
            {
                canAttack = false;
                waitForNextAttack = status.attackDelay;
                DecideMovement();
            }
        }
    }

    private void DecideMovement()
    {
        // Re-enables the collider in case a flight left it off.
        if (!col.enabled)
        {
            col.enabled = true;
        }

        // Counts 0 to 3 give basic attacks, and the fifth call gives a special attack and resets
        // the count, so the pattern is four basics then one special.
        if (basicAtkCount < 4)
        {
            DecideBasicMovement();
            basicAtkCount++;
        }
        else
        {
            DecideSpecialMovement();
            basicAtkCount = 0;
        }
    }

    private void DecideBasicMovement()
    {
        // Weights for stomp left, stomp right, shoot and tail swipe, in that order; each case sums
        // to 100.
        float[] percent = new float[4];
        switch (playerPos)
        {
            case CwBodyPart.leftHand:
                percent[0] = 50;
                percent[2] = 20;
                percent[3] = 30f;
                break;
            case CwBodyPart.rightHand:
                percent[1] = 50;
                percent[2] = 20;
                percent[3] = 30f;
                break;
            case CwBodyPart.tail:
                percent[3] = 100;
                break;
            default:
                percent[2] = 60f;
                percent[3] = 40f;
                break;
        }

        // The integer Random.Range gives 0 to 99. Left hand gives cumulative bounds of 50, 50, 70
        // and 100, so a roll of 60 lands between 50 and 70 and shoots. A zero weight produces two
        // equal bounds that no roll can fall between.
        float rand = Random.Range(0, 100);
        float[] percents = new float[4];
        percents[0] = percent[0];
        percents[1] = percents[0] + percent[1];
        percents[2] = percents[1] + percent[2];
        percents[3] = percents[2] + percent[3];
        if (rand >= 0f && rand < percents[0])
        {
            anim.SetTrigger("stompLeft");
        }
        else if (rand >= percents[0] && rand < percents[1])
        {
            anim.SetTrigger("stompRight");
        }
        else if (rand >= percents[1] && rand < percents[2])
        {
            anim.SetTrigger("shoot");
        }
        else if (rand >= percents[2] && rand < percents[3])
        {
            anim.SetTrigger("tailSwipe");
        }
    }

    private void DecideSpecialMovement()
    {
        // Even odds, but a branch picked twice in a row fires the other trigger instead. It keeps
        // doing so until the other branch is picked and resets its count.
        float rand = Random.Range(0, 100);
        if (rand < 50f)
        {
            scancount++;
            laserCount = 0;
            if (scancount < 2)
            {
                anim.SetTrigger("scanLeft");
            }
            else
            {
                anim.SetTrigger("lazor");
            }
        }
        else
        {
            laserCount++;
            scancount = 0;
            if (laserCount < 2)
            {
                anim.SetTrigger("lazor");
            }
            else
            {
                anim.SetTrigger("scanLeft");
            }
        }
    }

    private void Land()
    {
        m_audio.PlayOneShot(landSfx);
        CamShaker.instance.ShakeWithParam(0.6f, 0.8f);
    }

    private void Roar()
    {
        m_audio.PlayOneShot(roar);
    }

    private void Stomp()
    {
        m_audio.PlayOneShot(landSfx);
    }



    private void StompLeft()
    {
        groundSlamPos = leftSlamPos;
        CamShaker.instance.ShakeWithParam(1f, 1.2f);
        StartCoroutine(GsChain());
    }

    private void StompRight()
    {
        groundSlamPos = rightSlamPos;
        CamShaker.instance.ShakeWithParam(1f, 1.2f);
        StartCoroutine(GsChain());
    }

    private IEnumerator GsChain()
    {
        // Eight slams with indices 0 to 7, 0.13 s apart; canAttack returns only after the last
        // one.
        gsIndex = 0;
        while (gsIndex <= 7)
        {
            GroundSlam(gsIndex);
            gsIndex++;
            yield return new WaitForSeconds(0.13f);
        }
        canAttack = true;
    }

    private void GroundSlam(int gsIndex)
    {
        // Distance ahead along the boss's forward axis: index 0 gives -2, 1 gives 4.5 and 2 gives
        // 11, each step 6.5 further, up to 43.5 at index 7. The parameter shadows the field of the
        // same name.
        float offset = (gsIndex * 9f / 2f) + ((gsIndex - 1) * 2);
        GameObject atk = Instantiate(groundSlam, groundSlamPos.position + transform.TransformDirection(Vector3.forward * offset),
           groundSlamPos.rotation * groundSlam.transform.rotation);
        atk.GetComponent<EnemyGroundSlam>().SetDamage(transform, status.damage);
    }

    private void InfernoBlast()
    {
        // fire blast
        for (int i = 0; i < 5; i++)
        {
            // Five pooled bombs, all aimed at the player's position at the moment of the cast.
            Transform bomb = EZ_Pooling.EZ_PoolManager.Spawn(infernoBlast, blastCaster.position, transform.rotation);
            bomb.GetComponent<EnemyBomb>().Shoot(transform, status.damage, target.position);
        }
        // Reopens the countdown right away with a full delay.
        canAttack = true;
        waitForNextAttack = status.attackDelay;
    }

    private void TailAttack()
    {
        m_audio.PlayOneShot(tailAtkSfx);
        GameObject atk = Instantiate(tailAttack, tailAtkPos.position, transform.rotation);
        atk.GetComponent<EnemyProjectile>().Shoot(transform, status.damage);
    }

    private void FireBreath()
    {
        m_audio.PlayOneShot(breathSfx);
        CamShaker.instance.EarthQuake(0.5f, 4f);
        // The breath is parented to the head so it follows the head's movement.
        Instantiate(fireBreath, head);
        StartCoroutine(FireGround());
    }

    private IEnumerator FireGround()
    {
        // The burning ground appears 2 s after the breath starts.
        yield return new WaitForSeconds(2f);
        Instantiate(flameArea, firePos.position, firePos.rotation);
    }

    private void UltPrep()
    {
        m_audio.PlayOneShot(prepSfx);
        Instantiate(prepObj, prepPos);
    }

    private void Lazor()
    {
        CamShaker.instance.EarthQuake(0.5f, 6f);
        m_audio.PlayOneShot(laserSfx);
        GameObject atk = Instantiate(lazor, laserPos.position, laserPos.rotation);
        // Deals three times the base damage; the countdown reopens only after 5 s.
        atk.GetComponent<CrimsonWyvernBlaster>().SetStatus(transform, status.damage * 3);
        Invoke("EnableAttack", 5f);
    }

    private void ToFlyMode()
    {
        m_audio.PlayOneShot(fly);
        CombatCamera.instance.ChangeView();
        // Attacks stay off while the boss is airborne; landing is driven by minion deaths.
        canAttack = false;
        Summon();
    }

    private void ToGroundMode()
    {
        m_audio.PlayOneShot(landSfx);
        CamShaker.instance.ShakeWithParam(0.6f, 0.8f);
        CombatCamera.instance.ChangeView();
        // Adds an extra 3 s before the first attack after landing, and the counters restart so the
        // cycle begins with basic attacks.
        waitForNextAttack = status.attackDelay + 3f;
        canAttack = true;
        readyToFly = false;
        basicAtkCount = 0;
        specialAtkCount = 0;
        // The collider was disabled at the threshold; this turns it back on after about a second.
        StartCoroutine(MakeSureColliderExist());
    }

    private IEnumerator MakeSureColliderExist()
    {
        // Waits a second before enabling, so the collider comes back a moment after landing.
        while (!col.enabled)
        {
            yield return new WaitForSeconds(1f);
            col.enabled = true;
        }
    }

    private void Summon()
    {
        MonsterSpawner spawner = MonsterSpawner.instance;
        // Minions appear at spawner points 4 and 7, and each one is handed this boss through
        // SummonUnit.
        int[] spawnNumber = new int[2] { 4, 7 };
        for (int i = 0; i < 2; i++)
        {
            GameObject minion = Instantiate(attackUnit, spawner.spawnPos[spawnNumber[i]].position, Quaternion.identity);
            minion.GetComponent<EnemyHealth>().SummonUnit(this);
            Instantiate(spawnFx, spawner.spawnPos[spawnNumber[i]].position, spawnFx.transform.rotation);
        }
        minionCount = 2;
    }

    private void AllMinionsDead()
    {
        anim.SetTrigger("land");
    }

    public void SetColCheck(CwBodyPart part)
    {
        playerPos = part;
    }

    public override void OneMinionKilled()
    {
        // The land trigger fires only when the count reaches exactly 0.
        minionCount--;
        if (minionCount == 0)
        {
            AllMinionsDead();
        }
    }

    public override void Dead()
    {
        // Hides the child named Wall, then halts coroutines and Update.
        transform.Find("Wall").gameObject.SetActive(false);
        StopAllCoroutines();
        enabled = false;
    }

    public override void FiftyThresholdBreached()
    {
        // Cancels pending EnableAttack calls and a running slam chain so neither can restart
        // attacks in flight.
        CancelInvoke();
        StopAllCoroutines();
        canAttack = false;
        col.enabled = false;
        // Removes any debuff object from the boss before takeoff.
        if (health.debuff)
        {
            Destroy(health.debuff.gameObject);
        }
        anim.SetTrigger("fly");
    }

    public override void UltQuarterThresholdBreached()
    {
        // Repeats the half-health takeoff, giving a second flight and a second minion wave.
        CancelInvoke();
        StopAllCoroutines();
        canAttack = false;
        col.enabled = false;
        if (health.debuff)
        {
            Destroy(health.debuff.gameObject);
        }
        anim.SetTrigger("fly");
    }
}
