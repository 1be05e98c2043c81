/*
 * Runs a stationary caster boss that fires on a timer, teleports between volleys and collects up
 * to four elemental orbs that shape its attacks. Update drives two timers. The attack timer starts
 * a charge-up and shot, and TeleportCheck runs after each shot to decide whether the boss keeps
 * firing, teleports to a random spot or teleports to a fixed middle point. From the middle the
 * boss either casts a special skill or channels behind a shield, and a finished channel adds an
 * orb. The orbs in spawnedOrbs are mirrored into debuffs, which feed the projectile, the magic
 * circle and the skill choice. isAttacking stays true from a shot until TeleportDone, or a
 * TeleportCheck that does not teleport, clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBoss_BoguWarlock : EnemyAI
{
    /// <summary>
    /// When set, Start fills all four orb slots at once instead of the boss earning them by
    /// channeling.
    /// </summary>
    public bool startsWithAllOrbs;
    [Header("References")]
    public float rotationSpeed;
    public GameObject orbParent;
    public GameObject shield;
    public GameObject orbPopFx;
    public GameObject skillIndicator;
    public ParticleSystem shieldBreak;
    public ParticleSystem energyCharge;
    public GameObject[] orbsPrefab;
    /// <summary>
    /// Instance of orbParent created in Start; its children Orb1 to Orb4 are the slots that orbs
    /// are parented to.
    /// </summary>
    private GameObject orbs;
    /// <summary>
    /// Set at half health; makes every teleport count double in TeleportCheck.
    /// </summary>
    private bool rage;

    [Header("Basic Attack")]
    public Transform projectileSource;
    public GameObject projectile;
    public ParticleSystem magCircle;

    [Header("Special Attack")]
    public GameObject flame2;
    public GameObject ice2;
    public GameObject thunder2;

    [Header("Sfx")]
    public AudioClip clip_Charge;

    [Header("minions")]
    public GameObject[] minions;
    public Transform spawnFx;

    [Header("Clips")]
    public AudioClip magicCircleClip;
    public AudioClip gatherOrbClip;
    public AudioClip shieldBreakClip;

    private GameManager manager;
    private Transform target;
    private MonsterSpawner spawner;
    private EnemyStatus status;
    private EnemyHealth health;
    private Animator anim;
    private Material body;
    private AudioSource m_audio;

    private bool canAttack;
    private bool isAttacking;
    private bool trackTarget;
    private bool channeling;
    /// <summary>
    /// Shot and teleport counters that TeleportCheck uses to space out normal and middle teleports.
    /// </summary>
    private int basicAtkCount;
    private int teleportCount;
    /// <summary>
    /// Number of filled slots, 0 to 4; it is also the index of the next free slot in orbsPos.
    /// </summary>
    private int orbCount;

    private float attackTimer;
    private float channelingTimer;

    private enum WarlockSkill
    {
        flame2,
        ice2,
        thunder2
    }
    private WarlockSkill selectedSkill;
    private Transform[] orbsPos = new Transform[4];
    private List<GameObject> spawnedOrbs = new List<GameObject>();
    /// <summary>
    /// Entries 0 to 2 are played with the same random index as the orb prefab, so the pop matches
    /// the orb's element; entry 3 is the void pop used on reroll.
    /// </summary>
    private ParticleSystem[] popFxs = new ParticleSystem[4];
    private ParticleSystem[] skillFxs = new ParticleSystem[3];
    private GameObject[] circles = new GameObject[3];
    /// <summary>
    /// One entry per spawned orb, in the same order: burn, freeze or none. SetDebuffs rebuilds it
    /// whenever the orbs change.
    /// </summary>
    private List<DebuffType> debuffs = new List<DebuffType>();

    /// <summary>
    /// Seconds a channel must run uninterrupted to add an orb; it drops to 1.8 at half health.
    /// </summary>
    private float channelTime = 3.5f;

    // Start is called before the first frame update
    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        // Bosses skip the floating HP bar created here.
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        target = ActivePlayer.instance.transform;
        spawner = MonsterSpawner.instance;
        // Uses the material of the body child so UpdateAlpha can fade the boss in and out.
        body = transform.Find("body").GetComponent<Renderer>().material;
        m_audio = GetComponent<AudioSource>();

        // These lookups must run before SetMagicCircle and AddAnOrb, which index these arrays.
        circles[0] = magCircle.transform.Find("Flame").gameObject;
        circles[1] = magCircle.transform.Find("Ice").gameObject;
        circles[2] = magCircle.transform.Find("Thunder").gameObject;
        popFxs[0] = orbPopFx.transform.Find("Flame").GetComponent<ParticleSystem>();
        popFxs[1] = orbPopFx.transform.Find("Ice").GetComponent<ParticleSystem>();
        popFxs[2] = orbPopFx.transform.Find("Thunder").GetComponent<ParticleSystem>();
        popFxs[3] = orbPopFx.transform.Find("Void").GetComponent<ParticleSystem>();
        skillFxs[0] = skillIndicator.transform.Find("FlameII").GetComponent<ParticleSystem>();
        skillFxs[1] = skillIndicator.transform.Find("IceII").GetComponent<ParticleSystem>();
        skillFxs[2] = skillIndicator.transform.Find("ThunderII").GetComponent<ParticleSystem>();
        trackTarget = true;

        // The orb holder is a separate object that is handed this transform and an offset 3.5
        // units up, rather than being parented to the boss.
        orbs = Instantiate(orbParent, transform.position, Quaternion.identity);
        orbs.GetComponent<FollowObject>().SetTarget(transform, Vector3.up * 3.5f);
        orbsPos[0] = orbs.transform.Find("Orb1");
        orbsPos[1] = orbs.transform.Find("Orb2");
        orbsPos[2] = orbs.transform.Find("Orb3");
        orbsPos[3] = orbs.transform.Find("Orb4");

        // Hides every circle while debuffs is still empty.
        SetMagicCircle();
        if (startsWithAllOrbs)
        {
            for (int i = 0; i < 4; i++)
            {
                AddAnOrb();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While the game holds, nothing advances, including the channel timer.
        if (manager.state == GAME_STATE.HOLD)
        {
            return;
        }

        if (target == null)
        {
            target = ActivePlayer.instance.transform;
        }

        // Freezing halts attack timing, channeling and turning; the timers keep their values and
        // resume after EndFreeze.
        if (isFrozen)
        {
            return;
        }

        UpdateAttack();
        UpdateChanneling();
        if (trackTarget)
        {
            LookatEnemy();
        }
    }

    private void UpdateChanneling()
    {
        // Counts up while channeling. Reaching channelTime without ShieldBreak clearing channeling
        // grants an orb through ChannelingSucceed.
        if (channeling)
        {
            channelingTimer += Time.deltaTime;
            if (channelingTimer >= channelTime)
            {
                channeling = false;
                channelingTimer = 0f;
                ChannelingSucceed();
            }
        }
    }

    private void UpdateAttack()
    {
        if (isAttacking)
        {
            return;
        }
        // The timer runs only between attacks; with attackDelay 1.5, a new charge starts 1.5 s
        // after isAttacking is cleared.
        attackTimer += Time.deltaTime;
        if (attackTimer >= status.attackDelay)
        {
            attackTimer = 0f;
            AttackReady();
        }
    }

    private void AttackReady()
    {
        isAttacking = true;
        magCircle.Play();
        m_audio.PlayOneShot(magicCircleClip);
        // The 0.8 s delay lets the magic circle and its sound play before the projectile leaves.
        Invoke("Shoot", 0.8f);
    }

    private void Shoot()
    {
        // Each thunder orb (debuff none) adds 2 s, so two thunder orbs and one flame orb give a
        // bonusTime of 4.
        float bonusTime = 0f;
        for (int i = 0; i < debuffs.Count; i++)
        {
            if (debuffs[i] == DebuffType.none)
            {
                bonusTime += 2f;
            }
        }
        GameObject atk = Instantiate(projectile, projectileSource.position, transform.rotation);
        atk.GetComponent<BoguWarlockProjectile>().Shoot(transform, status.damage, bonusTime, debuffs, 3f);
        // TeleportCheck runs half a second after the shot and decides what follows.
        Invoke("TeleportCheck", 0.5f);
    }

    private void Flame2()
    {
        if (flame2 == null)
        {
            return;
        }
        // Spawned 3 units above the boss; every laser child gets the boss as its owner along with
        // its damage.
        GameObject atk = Instantiate(flame2, transform.position + Vector3.up * 3f, flame2.transform.rotation);
        BoguWarlockLaser[] lasers = atk.GetComponentsInChildren<BoguWarlockLaser>();
        foreach (BoguWarlockLaser l in lasers)
        {
            l.StartAttack(transform, status.damage);
        }
        CamShaker.instance.EarthQuake(0.5f, 2f);
        Destroy(atk, 4f);
        // Flame ends its skill phase after 2 s while the laser object lives 4 s. Ice's icicle
        // shower calls SpecialAttackEnd itself.
        Invoke("SpecialAttackEnd", 2f);
    }
    
    private void Ice2()
    {
        if (ice2 == null)
        {
            return;
        }
        // The shower is centred on the player's current position and also receives the target
        // transform.
        GameObject atk = Instantiate(ice2, target.position, ice2.transform.rotation);
        atk.transform.GetChild(0).GetComponent<BoguWarlockIcicleShower>().StartAttack(transform, status.damage, target);
    }

    private void Thunder2()
    {
        if (thunder2 == null)
        {
            return;
        }
        StartCoroutine(ThunderStrike());
    }

    private IEnumerator ThunderStrike()
    {
        // Ends the skill phase at once, so turning and the forced teleport 1 s later begin while
        // the strikes are still falling.
        SpecialAttackEnd();
        // Three rounds, each with three bursts within 6 units of the boss and then three within 5
        // units of the player, 0.15 s apart: 18 bursts over about 2.7 s.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                float randomX = transform.position.x - Random.Range(-1f, 1f) * 6;
                float randomZ = transform.position.z - Random.Range(-1f, 1f) * 6;
                // A height of 0.01 keeps each burst just above the floor.
                Vector3 newPosition = new Vector3(randomX, 0.01f, randomZ);
                GameObject burst = Instantiate(thunder2, newPosition, Quaternion.identity);
                burst.GetComponent<MageSpell>().Set(transform, status.damage);
                yield return new WaitForSeconds(0.15f);
            }

            for (int j = 0; j < 3; j++)
            {
                float randomX = target.position.x - Random.Range(-1f, 1f) * 5;
                float randomZ = target.position.z - Random.Range(-1f, 1f) * 5;
                Vector3 newPosition = new Vector3(randomX, 0.01f, randomZ);
                GameObject burst = Instantiate(thunder2, newPosition, Quaternion.identity);
                burst.GetComponent<MageSpell>().Set(transform, status.damage);
                yield return new WaitForSeconds(0.15f);
            }
        }
    }

    /// <summary>
    /// Candidates depend only on which orb types are present, not on how many. With two flame orbs
    /// and one thunder orb, flame2 and thunder2 each have a 1 in 2 chance.
    /// </summary>
    private void SelectSpecialAttack()
    {
        int burnCount = 0;
        int freezeCount = 0;
        int noneCount = 0;
        List<int> candidates = new List<int>();
        for (int i = 0; i < debuffs.Count; i++)
        {
            switch(debuffs[i])
            {
                case DebuffType.burn:
                    burnCount++;
                    break;
                case DebuffType.freeze:
                    freezeCount++;
                    break;
                case DebuffType.none:
                    noneCount++;
                    break;
            }
        }

        if (burnCount > 0)
        {
            candidates.Add(0);
        }
        if (freezeCount > 0)
        {
            candidates.Add(1);
        }
        if (noneCount > 0)
        {
            candidates.Add(2);
        }
        // Candidate values follow the WarlockSkill order, so the cast is direct. Every debuff
        // entry is one of the three counted types, so the list has an entry whenever any orb
        // exists.
        int rnd = Random.Range(0, candidates.Count);
        selectedSkill = (WarlockSkill)candidates[rnd];
    }

    private void ShowIndicator()
    {
        // Plays the warning effect for the skill that SelectSpecialAttack chose earlier.
        switch(selectedSkill)
        {
            case WarlockSkill.flame2:
                skillFxs[0].Play();
                break;
            case WarlockSkill.ice2:
                skillFxs[1].Play();
                break;
            case WarlockSkill.thunder2:
                skillFxs[2].Play();
                break;
        }
    }

    private void CommenceSpecialAttack()
    {
        switch (selectedSkill)
        {
            case WarlockSkill.flame2:
                Flame2();
                break;
            case WarlockSkill.ice2:
                Ice2();
                break;
            case WarlockSkill.thunder2:
                Thunder2();
                break;
        }
        // After casting, every orb is rerolled into a new random type while the count stays the
        // same.
        RerollOrbs();
    }

    public void SpecialAttackEnd()
    {
        // Resumes turning toward the player and schedules a normal teleport 1 s later.
        trackTarget = true;
        Invoke("ForceTeleport", 1f);
    }

    private void SummonMinion()
    {
        if (minions.Length == 0)
        {
            return;
        }

        // When the player is more than 8 units away, the minion appears at the midpoint between
        // the two, offset by at most one unit along the cross product with world right. When the
        // player is closer, the spawner picks the spot.
        float dist = Vector3.Distance(transform.position, target.position);
        if (dist > 8f)
        {
            Vector3 centerVec = (transform.position - target.position).normalized;
            Vector3 rotatedVec = Vector3.Cross(centerVec, Vector3.right);
            Vector3 centerPos = (transform.position + target.position) / 2f;
            Vector3 spawnPos = centerPos + rotatedVec + Vector3.up * 0.01f;
            Instantiate(minions[Random.Range(0, minions.Length)], spawnPos, Quaternion.identity);
            Instantiate(spawnFx, spawnPos, spawnFx.transform.rotation);
        }
        else
        {
            spawner.SpawnAtRandomPos(minions[Random.Range(0, minions.Length)]);
        }
    }

    private void TeleportCheck()
    {
        // Clears these triggers so that none left set from an earlier state fires alongside the
        // next one.
        anim.ResetTrigger("channel");
        anim.ResetTrigger("break");
        anim.ResetTrigger("idle");
        // Teleports on every second shot. Outside rage, every second teleport becomes a middle
        // teleport, so the cycle is shot, shot and teleport, shot, shot and middle teleport. In
        // rage each teleport adds 2, so every teleport goes to the middle.
        basicAtkCount++;
        if (basicAtkCount > 1)
        {
            basicAtkCount = 0;
            anim.SetTrigger("teleport");
            Disappear();
            teleportCount++;
            if (rage)
            {
                teleportCount++;
            }
            if (teleportCount > 1)
            {
                teleportCount = 0;
                // Stops turning so the facing set by TeleportMiddle holds; isAttacking stays true
                // through the skill or channel that follows.
                trackTarget = false;
                anim.ResetTrigger("teleport");
                anim.SetTrigger("teleportMid");
                Disappear();
            }
        }
        else
        {
            // No teleport this time, so the attack timer may start again.
            isAttacking = false;
        }
    }

    private void ForceTeleport()
    {
        // Resets the shot count so the boss fires twice before TeleportCheck teleports it again.
        basicAtkCount = 0;
        anim.SetTrigger("teleport");
        Disappear();
    }

    private void Teleport()
    {
        // Draws random x and z within the spawner's range until the spot is at least 6 units from
        // the current position; the height is kept.
        Vector3 pos;
        do
        {
            float randomX = Random.Range(spawner.minRandom, spawner.maxRandom);
            float randomZ = Random.Range(spawner.minRandom, spawner.maxRandom);
            pos = new Vector3(randomX, transform.position.y, randomZ);
        }
        while (Vector3.Distance(transform.position, pos) < 6f);
        transform.position = pos;
        Appear();
    }

    private void TeleportDone()
    {
        // Reopens the attack timer and turning once a teleport finishes.
        isAttacking = false;
        trackTarget = true;
    }

    private void TeleportMiddle()
    {
        // Uses spawn point 21 as the middle spot and faces the boss 180 degrees about y,
        // regardless of where the player is.
        transform.position = spawner.spawnPos[21].position;
        transform.eulerAngles = Vector3.up * 180f;
        Appear();
    }

    private void TeleportMiddleDone()
    {
        if (orbCount > 0)
        {
            // Each orb adds 25% skill chance. With 3 orbs, a Random.Range(0, 100) roll below 75
            // casts a skill, and 4 orbs always cast; with no orbs the boss always channels.
            float skillChance = orbCount * 25;
            if (Random.Range(0, 100) < skillChance)
            {
                Invoke("ActivatingSkill", 0.5f);
            }
            else
            {
                Invoke("StartChanneling", 0.5f);
            }
        }
        else
        {
            Invoke("StartChanneling", 0.5f);
        }
    }

    private void ActivatingSkill()
    {
        anim.SetTrigger("skill");
    }

    private void StartChanneling()
    {
        SummonMinion();
        m_audio.Play();
        // The health shield and the visual shield go up together; ShieldBreak or ChannelingSucceed
        // turns both off.
        health.ActivateShield(10);
        anim.SetTrigger("channel");
        energyCharge.Play();
        // The timer is reset here and on both exits, so each channel lasts channelTime from its
        // own start.
        channelingTimer = 0f;
        channeling = true;
        shield.SetActive(true);
    }

    private void ChannelingSucceed()
    {
        m_audio.Stop();
        energyCharge.Stop();
        shield.SetActive(false);
        shieldBreak.Play();
        health.EndForcedGuard();
        // Adds an orb up to the limit of four; with four already, only the effects and the
        // teleport happen.
        AddAnOrb();
        anim.SetTrigger("idle");
        trackTarget = true;
        Invoke("ForceTeleport", 1.5f);
    }

    private void SetMagicCircle()
    {
        // Turns every circle off first so only the elements present in debuffs show; duplicate
        // types simply reactivate the same circle.
        for (int i = 0; i < circles.Length; i++)
        {
            circles[i].SetActive(false);
        }
        for (int i = 0; i < debuffs.Count; i++)
        {
            switch (debuffs[i])
            {
                case DebuffType.burn:
                    circles[0].SetActive(true);
                    break;
                case DebuffType.freeze:
                    circles[1].SetActive(true);
                    break;
                case DebuffType.none:
                    circles[2].SetActive(true);
                    break;
            }
        }
    }
    
    private void SetDebuffs()
    {
        debuffs.Clear();
        foreach (GameObject orb in spawnedOrbs)
        {
            DebuffType type;
            // Instantiate names each copy after its prefab plus (Clone), and that name identifies
            // an orb's type. Any orb matching neither of the first two prefabs counts as none.
            if (orb.name == orbsPrefab[0].name + "(Clone)")
            {
                type = DebuffType.burn;
            }
            else if (orb.name == orbsPrefab[1].name + "(Clone)")
            {
                type = DebuffType.freeze;
            }
            else
            {
                type = DebuffType.none;
            }
            debuffs.Add(type);
        }
    }

    private void RerollOrbs()
    {
        // Keeps the count, destroys every orb and refills the slots from 0; for example, three
        // orbs become three new random ones in slots 0 to 2.
        int keptCount = orbCount;
        foreach (GameObject obj in spawnedOrbs)
        {
            Destroy(obj);
        }
        spawnedOrbs.Clear();
        orbCount = 0;

        for (int i = 0; i < keptCount; i++)
        {
            int rnd = Random.Range(0, 3);
            GameObject orb = orbsPrefab[rnd];

            GameObject o = Instantiate(orb, orbsPos[orbCount]);
            o.transform.localPosition = Vector3.zero;
            spawnedOrbs.Add(o);
            orbCount++;
        }
        // Plays one void pop for the whole reroll instead of a pop per element.
        popFxs[3].Play();
        SetDebuffs();
        SetMagicCircle();
    }

    private void AddAnOrb()
    {
        // With all four slots full, nothing changes and no sound plays.
        if (orbCount == 4)
        {
            return;
        }
        m_audio.PlayOneShot(gatherOrbClip);
        // The integer Random.Range excludes 3, so it picks prefab 0 to 2; the same index plays the
        // matching pop effect.
        int rnd = Random.Range(0, 3);
        GameObject orb = orbsPrefab[rnd];
        popFxs[rnd].Play();

        GameObject o = Instantiate(orb, orbsPos[orbCount]);
        o.transform.localPosition = Vector3.zero;
        spawnedOrbs.Add(o);
        orbCount++;
        SetDebuffs();
        SetMagicCircle();
    }

    private void Disappear()
    {
        // iTween calls UpdateAlpha on this object at each step, with values running from 1 down to
        // 0 over 0.7 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0,
            "time", 0.7f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateAlpha"));
    }

    private void Appear()
    {
        // Fades back in from 0 to 1 over 1.8 s, slower than the fade-out.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
            "time", 1.8f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateAlpha"));
    }

    private void UpdateAlpha(float a)
    {
        body.SetFloat("_Transparency", a);
    }

    private void LookatEnemy()
    {
        Vector3 direction = target.position - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        // Slerping by rotationSpeed times the frame time turns the boss part of the way each
        // frame, so a higher rotationSpeed turns it faster.
        Vector3 rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime).eulerAngles;
        transform.eulerAngles = rotation;
    }

    private void DisableAttack()
    {
        canAttack = false;
    }

    private void EnableAttack()
    {
        canAttack = true;
    }

    public override void Dead()
    {
        // Cancels pending teleports and channel results, stops any thunder strikes, then disables
        // Update so the timers stop.
        CancelInvoke();
        StopAllCoroutines();
        enabled = false;
        spawnedOrbs.Clear();
        debuffs.Clear();
    }

    public override void FiftyThresholdBreached()
    {
        // At half health the boss shoots faster, counts teleports double and channels for 1.8 s
        // instead of 3.5 s.
        status.attackDelay = 1.5f;
        rage = true;
        channelTime = 1.8f;
    }

    public override void UltQuarterThresholdBreached()
    {
        // Shortens attackDelay again, leaving rage and channelTime as they were set at half
        // health.
        status.attackDelay = 1f;
    }

    public override void ShieldBreak()
    {
        m_audio.Stop();
        m_audio.PlayOneShot(shieldBreakClip);
        shield.SetActive(false);
        energyCharge.Stop();
        shieldBreak.Play();
        // Clearing channeling stops UpdateChanneling, so an interrupted channel grants no orb.
        channeling = false;
        trackTarget = true;
        channelingTimer = 0f;
        health.EndForcedGuard();
        anim.SetTrigger("break");
        Invoke("ForceTeleport", 1.5f);
    }

    public override void Freeze(Freeze src)
    {
        // The base only records the freezer; the state and animator change only when the boss is
        // not immune.
        base.Freeze(src);
        if (freezeImmunity)
        {
            return;
        }
        isFrozen = true;
        anim.speed = 0f;
    }

    public override void EndFreeze()
    {
        base.EndFreeze();
        // Restores the flag and animation speed that the Freeze override changed.
        isFrozen = false;
        anim.speed = 1f;
    }
}
