/*
 * Runs a stationary treasure boss with several stages: each defeat pays out that stage's loot and,
 * until the last stage, raises the stage and reloads health, gold, damage and level from baseStat.
 * Update starts an attack on a repeating timer whose delay shortens with the stage. Dead sends
 * each defeat to LevelUp or to the final RealDead.
 */
using System.Collections;
using UnityEngine;

public class EnemyBoss_Treasure : EnemyAI
{
    [System.Serializable]
    public struct TreasureStats
    {
        public int level;
        public float maxHealth;
        public float maxGold;
        public int ruby;
        public float power;
    }

    public TreasureStats[] baseStat;
    public GameObject slamVfx;
    public GameObject levelUpFx;
    AudioSource m_audio;

    public float attackDelayDecrement;

    EnemyHealth health;
    GameManager manager;
    Transform target;
    float distanceToTarget;
    EnemyStatus status;
    Animator anim;
    MonsterSpawner spawner;
    float waitForNextAttack;

    /// <summary>
    /// Index into baseStat; Dead only calls LevelUp while it is below the last index, so it never
    /// runs past the array.
    /// </summary>
    int stage;
    bool die;
    /// <summary>
    /// Stops Dead from paying out twice for one defeat.
    /// </summary>
    bool deadAlready;

    void Start()
    {
        manager = GameManager.instance;
        status = GetComponent<EnemyStatus>();
        health = GetComponent<EnemyHealth>();
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();
        spawner = MonsterSpawner.instance;
        if (!status.boss)
        {
            HpBarManager.instance.CreateMyHpBar(transform);
        }
        StartCoroutine(InitStatus());
    }

    IEnumerator InitStatus()
    {
        // Waits for the end of the frame before writing the stage's stats.
        yield return new WaitForEndOfFrame();
        health.SetHP(baseStat[stage].maxHealth);
        status.gold = baseStat[stage].maxGold;
        status.damage = baseStat[stage].power;
        status.level = baseStat[stage].level;

        // Example: with attackDelayDecrement 1.5, stage 2 gives 10 - 3 = 7 s, and stage 4 gives 4,
        // which is clamped up to 5 s.
        status.attackDelay = 10f - (stage * attackDelayDecrement);
        if (status.attackDelay <= 5) status.attackDelay = 5f;

        health.UpdateHpBar();
        yield return new WaitForEndOfFrame();
        // Shows MAX on the last stage, otherwise the 1-based stage number.
        string lv = stage == baseStat.Length - 1 ? "MAX" : (stage + 1).ToString();
        manager.SetTopTxt("Treasure Level " + lv);
    }

    void Update()
    {
        if (manager.state == GAME_STATE.PLAYING)
        {
            if (die) return;

            if (target == null) target = ActivePlayer.instance.transform;
            if (isFrozen) return;

            // waitForNextAttack starts at 0, so the first attack is queued on the first playing
            // frame; freezing pauses the countdown.
            waitForNextAttack -= Time.deltaTime;
            if (waitForNextAttack <= 0f)
            {
                waitForNextAttack = status.attackDelay;
                StartCoroutine(AttackSequence());
            }
        }
    }

    IEnumerator AttackSequence()
    {
        yield return new WaitForSeconds(0.2f);
        LookAt();
        anim.SetTrigger("attack");
    }

    void LookAt()
    {
        iTween.LookUpdate(gameObject, new Vector3(target.position.x, transform.position.y, target.position.z), 0.3f);
    }

    void Slam()
    {
        CamShaker.instance.EarthQuake(.5f, 1f);
        if (slamVfx) Instantiate(slamVfx, transform.position, slamVfx.transform.rotation);
        // Reaches anything on the Hero layer within 100 units but damages only the first collider
        // found; any exception, such as a missing PlayerHealth, is swallowed.
        Collider[] hit = Physics.OverlapSphere(transform.position, 100f, 1 << LayerMask.NameToLayer("Hero"));
        if (hit.Length > 0)
        {
            try
            {
                PlayerHealth heroHealth = hit[0].GetComponent<PlayerHealth>();
                heroHealth.TakeDamage(transform, status.damage);
            }
            catch { }
        }
    }

    void LevelUp()
    {
        if (status.dieclip) m_audio.PlayOneShot(status.dieclip);
        anim.SetTrigger("hit");
        stage++;
        if (levelUpFx) Instantiate(levelUpFx, transform.position, levelUpFx.transform.rotation);
        CamShaker.instance.EarthQuake(.5f, 2f);
        // Re-arms Dead for the next stage. Until InitStatus restores health, hits find it at zero
        // and deal none, so Dead is not reached again meanwhile.
        deadAlready = false;
        StartCoroutine(InitStatus());
    }

    void RealDead()
    {
        die = true;
        anim.SetTrigger("die");
        health.TreasureDie();
    }

    public override void Dead()
    {
        if (deadAlready) return;
        deadAlready = true;
        // Loot uses the current stage's values, before LevelUp raises the stage.
        ItemDropManager.instance.TreasureBossDrop(baseStat[stage].maxGold, baseStat[stage].ruby, transform);

        if (stage < baseStat.Length - 1)
        {
            LevelUp();
        }
        else
        {
            RealDead();
        }
    }

    public override void Freeze(Freeze src)
    {
        base.Freeze(src);
        if (freezeImmunity) return;
        isFrozen = true;
        anim.speed = 0;
        // Super armor is held only while frozen and is dropped again in EndFreeze.
        status.health.SuperArmor(true);
    }

    public override void EndFreeze()
    {
        base.EndFreeze();
        isFrozen = false;
        status.health.SuperArmor(false);
        anim.speed = 1;
    }
}
