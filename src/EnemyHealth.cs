/*
 * Tracks one enemy's health and applies hits, damage over time, heals, guard shields, curse
 * stacks, rage and ultimate thresholds, and death. Start caches sibling components and player
 * values, and SetHP must be called to set maxHp before any hit, since hpPercent divides by it.
 * TakeDamage first scales incoming damage by burn and soul-curse bonuses, then either spends the
 * hit on the guard or turns it into health loss through defense and multipliers, updates the boss
 * or normal HP bar, and reports to EnemyAI. Die hands out experience, notifies the summoner or
 * spawner, drops loot and schedules PopExp, Disappear and finally Destroi through Invoke and
 * iTween.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class EnemyHealth : MonoBehaviour
{
    [HideInInspector]
    public HpBarFollow hpBar;
    [HideInInspector]
    public DebuffScript debuff;
    public bool superarmor = false;
    public GameObject superarmorShield;
    public bool useParentTransform = false;
    public bool canUseGuard = false;
    public GameObject healFx;
    public Transform guardFx;
    public int guardCount = 0;
    public bool rageWhenCritical = false; //berserk gimmick
    public bool callHitOnGuard = false; //for shield passive
    public float guardFxOffset;
    public bool isAHealer;
    /// <summary>
    /// Set once by CheckRage; after that SuperArmor calls are ignored.
    /// </summary>
    bool raged;
    PlayerStatus ps;
    UISpriteAnimation furyAnim;
    HpBarFollow bossHpBar;
    EnemyAI ai;
    [HideInInspector]
    public EnemyStatus status;
    GameManager manager;
    Animator anim;
    float hp;
    float maxHp;
    bool disappearing;
    /// <summary>
    /// Copy of the Inspector superarmor value taken in Start, or set by rage; while true,
    /// SuperArmor(false) cannot lift the armor.
    /// </summary>
    bool alwaysSuperArmor;
    bool stunned;
    bool dead;
    [HideInInspector]
    public float time;
    float count;
    /// <summary>
    /// Divisor for enemy defense in TakeDamage; it is fetched again there while it is still zero.
    /// </summary>
    float playerLp;
    bool summonedUnit;
    EnemyAI summoner;
    float burnDmgAmpli;
    /// <summary>
    /// HP fraction below which CheckRage triggers: 0.5 for bosses, 0.4 otherwise, chosen in Start.
    /// </summary>
    float rageThreshold;
    bool halfBreached; // used for ult
    bool quarterBreached; //used for ult
    Material body;
    public GameObject shadow;
    public GameObject deactivateObject;
    public GameObject launchObject;
    bool fiftyBreached; //used for ult

    public bool isTreasureChestMonster;
    void Start()
	{
        manager = GameManager.instance;
        ai = GetComponent<EnemyAI>();
        status = GetComponent<EnemyStatus>();
        anim = GetComponent<Animator>();
        // Expects a child named body with a Renderer; its material is faded by UpdateAlpha during
        // Disappear.
        body = transform.Find("body").GetComponent<Renderer>().material;

        alwaysSuperArmor = superarmor;
        if (ActivePlayer.instance)
        {
            playerLp = ActivePlayer.instance.PlayerLP();
        }

        if (status.boss)
        {
            // A boss cannot be hit at first; EnableCollider turns the collider back on after three
            // seconds.
            GetComponent<Collider>().enabled = false;
            bossHpBar = GameManager.instance.bossHpBar.GetComponent<HpBarFollow>();
            furyAnim = bossHpBar.transform.Find("Foreground").GetComponent<UISpriteAnimation>();

            GameManager.instance.bossNameLabel.text = status.m_name;
            // Undo the fury animation and the clear color that CheckRage and Die leave on the
            // shared boss bar.
            furyAnim.enabled = false;
            furyAnim.GetComponent<UISprite>().spriteName = "hp_fg";
            bossHpBar.GetComponent<UISprite>().color = Color.white;
            bossHpBar.UpdateHpBar(1f);
            Invoke("EnableCollider", 3f);
        }

        if (alwaysSuperArmor && superarmorShield)
        {
            // Only enemies armored from the start get a visual shield, placed two units up and
            // kept there by FollowObject.
            GameObject shield = Instantiate(superarmorShield, transform.position + Vector3.up * 2, superarmorShield.transform.rotation);
            shield.GetComponent<FollowObject>().SetTarget(transform, Vector3.up * 2);
        }

        // EF_burn_amplify is a percentage: 20 gives 0.2, so hits on an enemy with a debuff deal
        // 1.2 times damage.
        burnDmgAmpli = (1f / 100) * ActivePlayer.instance.GetComponent<PlayerStatus>().EF_burn_amplify;

        if (status.boss)
        {
            rageThreshold = 0.5f;
        }
        else
        {
            rageThreshold = 0.4f;
        }

        ps = ActivePlayer.instance.GetComponent<PlayerStatus>();
	}
    /// <summary>
    /// Fills health to full; call it before the enemy can be hit or healed, since hpPercent and
    /// Heal depend on maxHp.
    /// </summary>
    public void SetHP(float health)
    {
        hp = maxHp = health;
    }
    public void UpdateHpBar()
    {
        hpBar.UpdateHpBar(hpPercent());
    }
	// Update is called once per frame
	void Update ()
    {
        // Block timing runs only for enemies that guard when blocking; curses time out for all.
        if (!guardWhenBlock)
        {
            UpdateCurse();
            return;
        }

        // A block lasts maxBlockTime seconds (2 by default, 999 after ForceGuard or
        // ActivateShield), then the enemy returns to idle and may move again.
        if (blocking)
        {
            blockTime +=  Time.deltaTime;
            if (blockTime >= maxBlockTime)
            {
                anim.SetTrigger("idle");
                blocking = false;
                blockTime = 0;
                GetComponent<EnemyAI>().SetMove(true);
            }
        }
        // Seven seconds after the guard breaks it is ready again with a fresh hit count. This runs
        // only for guardWhenBlock enemies, so other guards stay broken until ActivateShield or
        // ForceGuard resets them.
        if (!blockReady)
        {
            refreshTime += Time.deltaTime;
            if (refreshTime >= 7)
            {
                blockReady = true;
                refreshTime = 0;
                guardHits = 0;
            }
        }
        UpdateCurse();
    }
    /// <summary>
    /// Returns without any effect, not even retargeting, while the game is on hold or lost.
    /// Otherwise every hit, guarded or not, ends by making EnemyAI target the source.
    /// </summary>
    public void TakeDamage(Transform source, float damage, bool critical, float knockback, bool isSoulDmg, out bool dead)
    {
        dead = false;
        if (manager.state == GAME_STATE.HOLD)
            return;
        if (manager.lose)
            return;
        
        ps.HittingEnemy();

        // A snared enemy is not pushed back.
        if (status.snared)
        {
            knockback = 0;
        }
        if (playerLp == 0)
        {
            playerLp = ActivePlayer.instance.PlayerLP();
        }
        if (debuff != null)
        {
            damage += (burnDmgAmpli * damage);
        }

        // soulBonusDmg starts at -1, is read from the first soul source's SoulControl and then
        // reused. Example: boost 10 and curse stack 3 at 5 each give amp 25, so damage is
        // multiplied by 1.25.
        if (isSoulDmg)
        {
            if (soulBonusDmg == -1f)
                soulBonusDmg = source.GetComponent<SoulControl>().status.soulDmg_boost;
            float amp = soulBonusDmg + (curseDmgBoost * curseLevel);
            damage = damage * (1 + amp / 100);
        }

        // While the guard is ready, a hit only counts toward breaking it and deals no health
        // damage; the shield breaks on the hit where guardHits reaches guardCount.
        if (canUseGuard && blockReady)
        {
            guardHits++;
            // Example with guardCount 3: the first two hits are blocked and the third breaks the
            // shield; with guardCount 0 or 1 the first hit breaks it.
            if (guardHits < guardCount)
            {
                // Blocking enemies stop, lose superarmor and start the block timer that Update
                // ends; the popup shows zero damage.
                if (guardWhenBlock)
                {
                    superarmor = false;
                    GetComponent<EnemyAI>().SetMove(false);
                    if (!callHitOnGuard)
                        anim.SetTrigger("guard");
                    blocking = true;
                    blockTime = 0;
                    if (guardFx)
                        EZ_PoolManager.Spawn(guardFx, transform.position + Vector3.up * 3 + transform.forward * guardFxOffset, Quaternion.identity);
                    HudManager.instance.PopDamageEnemy(transform, 0, 0);
                }
                else
                {
                    if (guardFx)
                        EZ_PoolManager.Spawn(guardFx, transform.position + Vector3.up * 3 + transform.forward * guardFxOffset, Quaternion.identity);
                    HudManager.instance.PopDamageEnemy(transform, 0, 0);
                }
                if (callHitOnGuard)
                    GetComponent<EnemyAI>().Hit();
            }
            else
            {
                // The hit that breaks the guard deals no health damage either.
                if (guardWhenBlock)
                {
                    // Blocking enemies resume moving and EnemyAI reacts to the break; the other
                    // kind drops its superarmor and hides deactivateObject, launching a copy of
                    // launchObject.
                    blockReady = false;
                    blocking = false;
                    anim.SetTrigger("idle");
                    blockTime = 0;
                    if (guardFx)
                        EZ_PoolManager.Spawn(guardFx, transform.position + Vector3.up * 3, Quaternion.identity);
                    HudManager.instance.PopDamageEnemy(transform, 0, 0);
                    GetComponent<EnemyAI>().SetMove(true);
                    GetComponent<EnemyAI>().ShieldBreak();
                }
                else
                {
                    blockReady = false;
                    blocking = false;
                    superarmor = false;
                    if (guardFx)
                        EZ_PoolManager.Spawn(guardFx, transform.position + Vector3.up * 3, Quaternion.identity);
                    HudManager.instance.PopDamageEnemy(transform, 0, 0);
                    if (deactivateObject)
                    {
                        deactivateObject.SetActive(false);
                    }
                    // LaunchObject spawns at deactivateObject's position, so launchObject needs
                    // deactivateObject assigned.
                    if (launchObject)
                    {
                        LaunchObject();
                    }
                }
            }
        }
        else
        {
            // Hits on an enemy already at zero health are ignored.
            if (hp > 0)
            {
                // Defense divided by player LP, capped at 90, is the percent removed. Example:
                // defense 300 and LP 10 give 30, so 100 damage becomes 70, then 84 with no support
                // buff and 117.6 on a critical.
                float protection = status.defense / playerLp;
                if (protection > 90)
                    protection = 90;
                float dmgstat = (damage * ((100 - protection) / 100));
                // No support buff multiplies damage by 1.2, and a critical multiplies it again
                // by 1.4, in that order.
                if (manager.supportBuff == SUPPORT_BUFF.none)
                    dmgstat = dmgstat * 1.2f;
                if (critical)
                {
                    dmgstat *= 1.4f;
                    HudManager.instance.PopCritical(transform, 0, dmgstat);
                }
                else
                {
                
                    HudManager.instance.PopDamageEnemy(transform, 0, dmgstat);
                }
                hp -= dmgstat;


                // Superarmor skips knockback and the hit reaction below; callHitOnGuard enemies
                // still get EnemyAI.Hit.
                if (!superarmor)
                    Knockback(source, knockback);
                status.GetHit();
                if (hp <= 0)
                {
                    Die();
                }
                else
                {
                    // Bosses with the rage gimmick never check the ultimate thresholds, and the
                    // reverse.
                    if (status.boss)
                    {
                        SetBossHpBarValue(hpPercent());
                        if (rageWhenCritical)
                        {
                            CheckRage();
                        }
                        else
                        {
                            CheckUltThreshold();
                        }
                    }
                    else
                    {
                        if (rageWhenCritical)
                            CheckRage();
                        hpBar.UpdateHpBar(hpPercent());
                    }

                    if (!superarmor)
                    {
                        anim.SetTrigger("hit");
                        GetComponent<EnemyAI>().Hit();
                    }
                    else if (callHitOnGuard)
                        GetComponent<EnemyAI>().Hit();
                }
            }
        }

        GetComponent<EnemyAI>().SetTarget(source);
    }
    /// <summary>
    /// Applies damage over time unchanged: no defense, multipliers, knockback, hit reaction, rage
    /// or threshold checks.
    /// </summary>
    public void DebuffDamage(float damage, out bool dead)
    {
        dead = false;
        if (manager.state == GAME_STATE.HOLD)
            return;
        if (manager.lose)
            return;

        if (hp > 0)
        {
            HudManager.instance.PopDamageEnemy(transform, 0, damage);
            hp -= damage;
            if (hp <= 0)
            {
                Die();
            }
            else
            {
                if (status.boss)
                {
                    SetBossHpBarValue(hpPercent());
                }
                else
                {
                    hpBar.UpdateHpBar(hpPercent());
                }
            }
        }
    }

    /// <summary>
    /// Restores a percentage of maxHp, halved for healers and clamped to maxHp; dead enemies are
    /// not healed. Example: 20 percent of 500 is 100, or 50 for a healer.
    /// </summary>
    public void Heal(float percent)
    {
        if (hp <= 0)
            return;

        if (isAHealer)
        {
            percent = percent * 0.5f;
        }

        if (healFx)
        {
            Instantiate(healFx, transform.position, Quaternion.identity);
        }
        hp += (percent / 100) * maxHp;
        if (hp > maxHp)
            hp = maxHp;

        if (status.boss)
        {
            SetBossHpBarValue(hpPercent());
        }
        else
        {
            hpBar.UpdateHpBar(hpPercent());
        }
        
    }
    /// <summary>
    /// Guard state: blocking marks a block in progress, blockReady a guard that can absorb hits,
    /// guardHits the hits taken since it was last ready.
    /// </summary>
    bool blocking;
    float guardHits;
    float blockTime;
    float refreshTime;
    public bool guardWhenBlock = true;
    bool blockReady = true;
    float maxBlockTime = 2;
    /// <summary>
    /// Treasure chest monsters only tell EnemyAI and give no experience, drops or spawner notice.
    /// </summary>
    public void Die()
    {

        if (isTreasureChestMonster)
        {
            GetComponent<EnemyAI>().Dead();
            return;
        }
        // Any exception from removing the radar marker is swallowed.
        try { status._radar.Destroy(); }
        catch { }
        // Ends any freeze and prevents new ones before the death animation.
        ai.freezeImmunity = true;
        if (ai.isFrozen)
            ai.freezer.EndFreeze();
        if (status.boss)
        {
            StartCoroutine(BossDie());

            bossHpBar.UpdateHpBar(0);

            bossHpBar.GetComponent<UISprite>().color = Color.clear;
        }
        else
        {
            hpBar.DestroyHpBar();
        }

        // Only a boss that raged has started the berserk mode that this ends.
        if (raged && status.boss)
        {
            manager.BerserkEnd();
        }

        GetComponent<Collider>().enabled = false;
        GetComponent<EnemyAI>().Dead();
        gameObject.layer = 12;
        gameObject.tag = "Dead";
        anim.SetTrigger("die");
        // Fading starts after two seconds and the experience popup after one; PopExp reads finalXp
        // set below.
        Invoke("Disappear", 2f);

        // update player exp
        ActivePlayer player = ActivePlayer.instance;
        int playerLvl = player.GetComponent<PlayerStatus>().level;
        if (playerLvl > status.level)
        {
            int difference = playerLvl - status.level;
            // Each full five levels the player is above the enemy removes 10 percent, up to 50.
            // Example: player 17 and enemy 5 differ by 12, giving 20 percent, so 200 exp becomes
            // 160.
            int portion = (difference / 5) * 10;
            if (portion > 50)
                portion = 50;
            int discount = portion * (int)status.exp / 100;
            finalXp = (int)status.exp - discount;
        }
        else
        {
            finalXp = status.exp;
        }

        player.GetExp(finalXp);
        Invoke("PopExp", 1f);

        // inform the spawner; a clearOnDie boss has already cleared the stage in BossDie
        if (summonedUnit)
        {
            summoner.OneMinionKilled();
        }
        else if (!status.clearOnDie)
        {
            MonsterSpawner.instance.OneDie();
        }

        // drop stuff
        if (!status.boss)
        {
            // Normal enemies drop once, plus once each for double loot and daily boost, so up to
            // three times.
            ItemDropManager.instance.MonsterDrop(transform, status.gold);
            // handles doubleloot and dailyboost
            if (manager.doubleLoot)
            {
                ItemDropManager.instance.MonsterDrop(transform, status.gold);
            }
            if (manager.dailyBoost)
            {
                ItemDropManager.instance.MonsterDrop(transform, status.gold);
            }
        }
        else
        {
            ItemDropManager.instance.BossDrop(transform, status.clearOnDie);
        }
    }
    /// <summary>
    /// Death path for a treasure chest: like Die but with no death trigger, experience or drops,
    /// and the spawner is always told.
    /// </summary>
    public void TreasureDie()
    {
        try { status._radar.Destroy(); }
        catch { }
        ai.freezeImmunity = true;
        if (ai.isFrozen)
            ai.freezer.EndFreeze();
        hpBar.DestroyHpBar();
        GetComponent<Collider>().enabled = false;
        GetComponent<EnemyAI>().Dead();
        gameObject.layer = 12;
        gameObject.tag = "Dead";
        Invoke("Disappear", 2f);

        // inform the spawner
        MonsterSpawner.instance.OneDie();
    }
    /// <summary>
    /// Once health falls below rageThreshold, armor becomes permanent and antipull is set; a boss
    /// also starts berserk mode and the fury bar animation. Runs only once.
    /// </summary>
    private void CheckRage()
    {
        if (hpPercent() < rageThreshold && !raged)
        {
            superarmor = true;
            alwaysSuperArmor = true;
            raged = true;
            status.antipull = true;

            if (status.boss)
            {
                GetComponent<EnemyAI>().BerserkThresholdBreached();
                furyAnim.enabled = true;
                manager.BerserkStart();
                // The boss may have no BossSummon; the failure is swallowed.
                try
                {
                    GetComponent<BossSummon>().BerserkStart();
                }
                catch
                {

                }
            }
        }
    }
    /// <summary>
    /// Fires at most one threshold per hit, in order 65, 50, 25 percent. Example: one hit from 70
    /// to 20 percent fires only the 65 one; the next hit fires 50. A frozen boss defers all checks
    /// to a later hit.
    /// </summary>
    private void CheckUltThreshold()
    {
        if (ai.isFrozen)
            return;

        if (hpPercent() < 0.65f && !halfBreached)
        {
            halfBreached = true;
            GetComponent<EnemyAI>().UltHalfThresholdBreached();
        }
        else if (hpPercent() < 0.5f && !fiftyBreached)
        {
            fiftyBreached = true;
            GetComponent<EnemyAI>().FiftyThresholdBreached();
        }
        else if (hpPercent() < 0.25f && !quarterBreached)
        {
            quarterBreached = true;
            GetComponent<EnemyAI>().UltQuarterThresholdBreached();
        }
    }

    /// <summary>
    /// Random.Range with integers excludes the maximum, so forces are x 0 to 149, y 250 to 299 and
    /// z -100 to 99, with a fixed spin.
    /// </summary>
    private void LaunchObject()
    {
        GameObject launched = Instantiate(launchObject, deactivateObject.transform.position, deactivateObject.transform.rotation);
        Rigidbody rbody = launched.GetComponent<Rigidbody>();
        float zForce = Random.Range(-100, 100);
        float yForce = Random.Range(250, 300);
        float xForce = Random.Range(0, 150);

        rbody.AddForce(new Vector3(xForce, yForce, zForce));
        rbody.AddTorque(new Vector3(100, 200, 200));
    }
    private void EnableCollider()
    {
        GetComponent<Collider>().enabled = true;
    }
  
    /// <summary>
    /// Turns the enemy, or its parent, to face the source on the horizontal plane, then moves it
    /// back by amount along its own z. If WallBehind reports a wall it stays put and EnemyAI.Pull
    /// is called with empty arguments instead.
    /// </summary>
    private void Knockback(Transform source, float amount)
    {
        if (status.antiKnockback)
            return;
        if (useParentTransform)
        {
            transform.parent.LookAt(new Vector3(source.position.x, transform.parent.position.y, source.position.z));
            if (WallBehind(amount))
            {
                ai.Pull(null, 0, 0);
                return;
            }
            transform.parent.Translate(new Vector3(0, 0, -amount));
        }
        else
        {
            transform.LookAt(new Vector3(source.position.x, transform.position.y, source.position.z));
            if (WallBehind(amount))
            {
                status.QuickAntiPull();
                ai.Pull(null, 0, 0);
                return;
            }
            transform.Translate(new Vector3(0, 0, -amount));
        }
    }
    /// <summary>
    /// Casts twice the knockback distance behind this transform against the given layer mask, even
    /// when it was the parent that turned.
    /// </summary>
    private bool WallBehind(float amt)
    {
        if (Physics.Raycast(transform.position, -transform.forward, amt * 2, 557056))
        {
            return true;
        }
        return false;
    }
    private void SetBossHpBarValue(float percent)
    {
        bossHpBar.UpdateHpBar(percent);

    }
    /// <summary>
    /// Records the kill, then clears the stage or only the wave. Outside Endless Fortress it drops
    /// time scale to 0.2, raises it by 0.1 every 0.1 seconds while below baseTimeScale minus 0.6,
    /// then restores it; with base 1 the steps reach about 0.4. Two seconds later a clearOnDie boss
    /// kills all other enemies.
    /// </summary>
    IEnumerator BossDie()
    {
        RoomManager room = RoomManager.instance;
        manager.BossKill();
        if (status.clearOnDie)
        {
            manager.StageClear();
            room.SetBossFight(false);
        }
        else
        {
            room.WaveCleared();
        }
        
        bool useSlowMo = true;
        if (room.isEndlessFortress)
        {
            useSlowMo = false;
        }
        if (useSlowMo)
        {
            manager.SetTimeScale(0.2f, false);
            yield return new WaitForSeconds(0.4f);
            float currentTS = 0.2f;
            float baseTS = manager.baseTimeScale;
            while (currentTS < baseTS - 0.6f)
            {
                currentTS += 0.1f;
                manager.SetTimeScale(currentTS, false);
                yield return new WaitForSeconds(0.1f);
            }
            manager.SetTimeScale(manager.baseTimeScale, false);
            manager.ReturnTime();
        }
        yield return new WaitForSeconds(2f);

        if (status.clearOnDie)
        {
            manager.KillAllEnemy();
            RoomManager.instance.SetBossFight(false);
        }
    }
    /// <summary>
    /// Ignored after rage; while armor is permanent, only true can result.
    /// </summary>
    public void SuperArmor(bool state)
    {
        if (raged)
            return;

        if (alwaysSuperArmor)
        {
            superarmor = true;
        }
        else
        {
            superarmor = state;
        }
    }
    public float hpPercent()
    {
        return hp / maxHp;
    }
    public void SummonUnit(EnemyAI parent)
    {
        summonedUnit = true;
        summoner = parent;
    }
    /// <summary>
    /// A forced guard blocks up to 998 hits, breaks on the 999th, and a block lasts up to 999
    /// seconds.
    /// </summary>
    public void ForceGuard()
    {
        canUseGuard = true;
        blockReady = true;
        maxBlockTime = 999;
        guardCount = 999;
    }
    public void EndForcedGuard()
    {
        canUseGuard = false;
        blockReady = false;
        guardCount = 0;
        // A block still running ends with the forced guard; the caller gives movement back.
        blocking = false;
    }
    /// <summary>
    /// Breaks on hit number shieldHp; maxBlockTime stays 999 afterwards.
    /// </summary>
    public void ActivateShield(int shieldHp)
    {
        canUseGuard = true;
        blockReady = true;
        maxBlockTime = 999;
        guardCount = shieldHp;
    }
    [HideInInspector]
    public SoulCurse curse;
    int curseLevel = 0;
    float curseTimer = 0;
    float curseDuration = 0;
    float curseDmgBoost;
    float soulBonusDmg = -1;
    /// <summary>
    /// The curse expires curseDuration seconds after the latest ApplyCurse; the visual is destroyed
    /// and stacks reset, ending the soul damage bonus.
    /// </summary>
    private void UpdateCurse()
    {
        if (curse == null)
            return;
        curseTimer += Time.deltaTime;
        if (curseTimer >= curseDuration)
        {
            curseTimer = 0;
            Destroy(curse.gameObject);
            curseLevel = 0;
            curse = null;
        }
    }
    /// <summary>
    /// Each call refreshes duration, per-stack bonus and timer, even at the cap of six stacks. The
    /// first stack creates the curse visual; later ones redraw it with the new level.
    /// </summary>
    public void ApplyCurse(float duration, float stackDmg)
    {
        curseDuration = duration;
        curseDmgBoost = stackDmg;
        curseTimer = 0;
        if (curseLevel >= 6)
            return;

        if (curse == null)
        {
            curseLevel = 1;
            curse = HpBarManager.instance.CreateCurse(transform);
        }
        else
        {
            curseLevel += 1;
            curse.DrawCurse(transform, curseLevel);
        }
    }
    float finalXp;
    private void PopExp()
    {
        HudManager.instance.PopExp(transform, 0, (int)finalXp);
    }
    /// <summary>
    /// Fades the body over two seconds through iTween, which calls UpdateAlpha each step and
    /// Destroi at the end.
    /// </summary>
    private void Disappear()
    {
        manager.Kill(transform);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 2, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateAlpha", "oncomplete", "Destroi"));
        if (shadow)
            shadow.SetActive(false);
    }
    private void UpdateAlpha(float a)
    {
        body.SetFloat("_Transparency", a);
    }
    /// <summary>
    /// The final boss object is kept. Otherwise the whole root hierarchy is destroyed, including a
    /// parent used by useParentTransform.
    /// </summary>
    void Destroi()
    {
        if (status.finalBoss)
        {
            return;
        }

        if (transform == transform.root)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(transform.root.gameObject);
        }
    }
}
