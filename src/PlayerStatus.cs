/*
 * Builds and tracks one player character's combat stats for a Unity scene. Start loads the saved
 * attribute record for the chosen character, then SetCharacterProperties layers base stats,
 * equipment, passives and costumes onto the serialized field values, caps a few of them and
 * derives per-skill data. During play, experience, MP, fury, skill usage and the wyvern counter
 * all mutate this shared state. Progress is written back into the same attribute object and
 * flagged through GameDataManager.DataUpdated. Skill and fury calls reach the per-character
 * control components and the GameManager UI.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour
{
    /// <summary>
    /// Per-skill runtime snapshot built by SetSkillAttributes: level and exp mirror the saved
    /// record, damage, cooldown and attribute are interpolated from the skill database for that
    /// level, and mp is the cost after burst and conserve are applied.
    /// </summary>
    [System.Serializable]
    public struct SkillData
    {
        public int level;
        public int exp;
        public float damage;
        public float cooldown;
        public float attribute;
        public float mp;
    }

    /// <summary>
    /// Selects every per-character branch below; Gate takes a reduced path in Start and GetHit.
    /// </summary>
    public Character character;

    [HideInInspector]
    public int level;
    /// <summary>
    /// Maximum values: every load step adds onto these serialized defaults, and current MP is
    /// tracked separately in currentMp.
    /// </summary>
    public float hp;
    public float mp;

    public float defense;
    public float attackSpeed;
    public float damage;
    public float critical;
    public float moveSpeed;
    [HideInInspector]
    public float normalSpd;
    public float cd_Roll;
    /// <summary>
    /// Saved character record; stats are read from it and level, exp, skill and passive progress
    /// are written back before DataUpdated is called.
    /// </summary>
    private PlayerAttributes attributes;
    public SkillDatabase skill;

    public GameObject levelUpFx;
    public GameObject mpRecoverFx;

    [HideInInspector]
    public SkillData skillA;
    [HideInInspector]
    public SkillData skillB;
    [HideInInspector]
    public SkillData skillC;
    [HideInInspector]
    public SkillData skillD;

    //passive atributes
    [HideInInspector]
    public float passive1ValA;
    [HideInInspector]
    public float passive1ValB;
    [HideInInspector]
    public float passive2ValA;
    [HideInInspector]
    public float passive2ValB;
    [HideInInspector]
    public float passive3ValA;
    [HideInInspector]
    public float passive3ValB;
    [HideInInspector]
    public float passive4ValA;
    [HideInInspector]
    public float passive4ValB;

    //level based stats
    [HideInInspector]
    public float statHp;
    [HideInInspector]
    public float statDmg;
    [HideInInspector]
    public float statCrit;
    [HideInInspector]
    public float statDef;

    //specific stats
    private int maxLevel;
    private float currentExp;
    private float maxExp;
    /// <summary>
    /// MP currently available; kept between 0 and mp by the recovery methods and reduced by
    /// HaveEnoughMP.
    /// </summary>
    private float currentMp;

    /// <summary>
    /// Attribute point counts loaded from the save; only INT is read later (by SetPassiveSoul) and
    /// only IncreaseINT adds to its count.
    /// </summary>
    private int STR;
    private int AGI;
    private int INT;
    private int VIT;

    public float hpRegen;
    public float mpRegen;

    public float stunResist;
    public float flameResist;
    public float iceResist;
    public float poisonResist;

    /// <summary>
    /// Defaults to 10 and is raised by Alaster's first passive.
    /// </summary>
    public float block = 10f;
    
    [HideInInspector]
    public float guardian_debuffLimit = 20f;
    [HideInInspector]
    public float guardian_blockThreshold = 9999f;
    [HideInInspector]
    public float HLS_buff_pct;
    [HideInInspector]
    public float HLS_hp_threshold;
    [HideInInspector]
    public float AT_refresh;
    [HideInInspector]
    public float cooldownReduction;

    [HideInInspector]
    public float EF_burn_duration;
    [HideInInspector]
    public float EF_burn_amplify;

    [HideInInspector]
    public float avoid_death;
    [HideInInspector]
    public float free_spell;
    [HideInInspector]
    public float crit_boost;
    [HideInInspector]
    public float powershot_mod;
    [HideInInspector]
    public float powershot_chance;
    [HideInInspector]
    public float composure_crit;

    [HideInInspector]
    public float soulAtk_chance;
    [HideInInspector]
    public float soulDmg_boost;
    [HideInInspector]
    public float soulReserve_chance;
    [HideInInspector]
    public float curse_duration;
    [HideInInspector]
    public float curse_dmgPerStack;

    [HideInInspector]
    public float burst;
    [HideInInspector]
    public float conserve;
    [HideInInspector]
    public float frenzy;
    [HideInInspector]
    public float focus;
    [HideInInspector]
    public float temper;
    [HideInInspector]
    public float lifesteal;
    [HideInInspector]
    public float manasteal;

    [HideInInspector]
    public GameManager manager;
    private UISlider expBar;
    private PlayerCombatStatusBar mpBar;
    private UISlider furyBar;
    private UILabel levelLbl;
    private GameDataManager gdm;
    private UILabel mpBarVal;
    [HideInInspector]
    public PlayerHealth health;
    private DailyQuest dq;

    //fury
    private float maxFury = 100f;
    private float furyPoint;
    private float furyOnAttack = 2f;
    private float furyOnHit = 1.5f;
    /// <summary>
    /// Gain per hit dealt while chargeCooldown is set, instead of furyOnAttack.
    /// </summary>
    private float furyOnCd = 0.6f;
    /// <summary>
    /// Length in seconds of the window opened by a hit in which the reduced furyOnCd gain applies.
    /// </summary>
    private float furyCd = 3f;
    private float furyCdCount;
    /// <summary>
    /// Points drained per second while fury is active; computed in Start from frenzy.
    /// </summary>
    private float furyDepletion;
    [HideInInspector]
    public bool furyActivated;
    [HideInInspector]
    public bool chargeCooldown;

    private Equipment[] eq;

    [HideInInspector]
    public bool isFlameWyvern;
    [HideInInspector]
    public bool isVoidWyvern;
    [Header("WyvernMaster")]
    public GameObject flameWyvern;
    public GameObject voidWyvern;
    public GameObject counter_flame;
    public GameObject counter_void;
    public GameObject max_flame;
    public GameObject max_void;
    /// <summary>
    /// Skill uses counted toward the wyvern summon; reset to 0 after the fifteenth use.
    /// </summary>
    private int wyvernCount = 0;

    /// <summary>
    /// Caches singletons and components, then either takes the Gate path or loads the character
    /// record and builds all stats. The frenzy-based drain rate and PlayerHealth.SetStatus come
    /// after SetCharacterProperties because frenzy and the stats they read are only final once
    /// equipment has been applied.
    /// </summary>
    private void Start()
    {
        gdm = GameDataManager.instance;
        manager = GameManager.instance;
        health = GetComponent<PlayerHealth>();
        dq = DailyQuest.instance;

        // Gate skips attribute loading and UI binding entirely: it only gets level 1 and a health
        // setup.
        if (character == Character.Gate)
        {
            level = 1;
            health.SetStatus();
            return;
        }

        // UI references stay null without a GameManager; the Update methods that use them check
        // for null first.
        if (manager)
        {
            expBar = manager.playerExpBar.GetComponent<UISlider>();
            mpBar = manager.playerMpBar.GetComponent<PlayerCombatStatusBar>();
            mpBarVal = mpBar.transform.Find("value").GetComponent<UILabel>();
            levelLbl = manager.playerLevel;
            furyBar = manager.furyBar.GetComponent<UISlider>();
            UpdateFuryBar();
        }

        switch (character)
        {
            case Character.Alaster:
                attributes = gdm.LoadAlasterData();
                SetCharacterProperties();
                //store default skill attributes
                try
                {
                    GetComponent<AlasterControl>().AllSkillInitialized();
                }
                catch { }
                break;
            case Character.Edna:
                attributes = gdm.LoadEdnaData();
                SetCharacterProperties();
                //store default skill attributes
                try
                {
                    GetComponent<EdnaControl>().AllSkillInitialized();
                }
                catch { }
                break;
            case Character.Louisa:
                attributes = gdm.LoadLouisaData();
                SetCharacterProperties();
                try
                {
                    GetComponent<LouisaControl>().AllSkillInitialized();
                }
                catch { }
                break;
            case Character.Soul:
                attributes = gdm.LoadSoulData();
                SetCharacterProperties();
                try
                {
                    GetComponent<SoulControl>().AllSkillInitialized();
                }
                catch { }
                break;
        }

        // Base fury duration of 20 seconds extended by frenzy percent. Example: frenzy 50 gives 20
        // + 10 = 30 seconds, so furyDepletion = 100 / 30, about 3.33 points per second.
        float frenzyEffect = 20f + (20f * frenzy / 100f); //20s base duration w/ +20% each effect
        furyDepletion = maxFury / frenzyEffect;

        //load initial stats
        try
        {
            GetComponent<PlayerHealth>().SetStatus();
        }
        catch { }

        // Reading .material gives each renderer its own material instance before the tint is set
        // to white.
        SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < smrs.Length; i++)
        {
            smrs[i].material.color = Color.white;
        }
    }

    /// <summary>
    /// Order matters: SetAllStatus sets level and base stats, SetEquip fills eq which the passives
    /// read at index 3 (weapon), and the passives then read stats that already include equipment.
    /// All of these add onto current field values, so the totals stack if this runs again on
    /// already-built stats.
    /// </summary>
    public void SetCharacterProperties()
    {
        switch (character)
        {
            case Character.Alaster:
                SetAllStatus();
                SetEquip();
                SetPassiveAlaster();
                SetCostume();
                break;

            case Character.Edna:
                SetAllStatus();
                SetEquip();
                SetPassiveEdna();
                SetCostume();
                break;

            case Character.Louisa:
                SetAllStatus();
                SetEquip();
                SetPassiveLouisa();
                SetCostume();
                break;

            case Character.Soul:
                SetAllStatus();
                SetEquip();
                SetPassiveSoul();
                SetCostume();
                break;
        }

        //in case it reach over 99
        if (level > 99)
        {
            level = 1;
            STR = AGI = INT = VIT = 0;
            hp = 1f;
            mp = 1f;
            damage = 0f;
            defense = 0f;
        }

        // Cooldown reduction is capped at 55 for Edna and 40 for all others. Example: Alaster with
        // 52 total is held at 40.
        float redCap = character == Character.Edna ? 55 : 40; //hardcoded cap
        if (HLS_hp_threshold == 0f)
        {
            // A threshold left at 0 is replaced with -999 so an unset value becomes far negative.
            HLS_hp_threshold = -999f;
        }
        if (cooldownReduction > redCap)
        {
            cooldownReduction = redCap;
        }
        if (attackSpeed > 40f)
        {
            attackSpeed = 40f;
        }

        // Max MP is floored to a whole number and current MP starts full. Example: 412.8 becomes
        // 412 for both.
        currentMp = mp = Mathf.FloorToInt(mp);
        if (mpBar)
        {
            mpBar.SetMaxVal(Mathf.RoundToInt(mp));
            UpdateMpBar();
        }

        // Skill data is built only after cooldownReduction is capped and burst and conserve are
        // set by equipment, because SetSkillAttributes reads those fields.
        skillA = SetSkillAttributes(1);
        skillB = SetSkillAttributes(2);
        skillC = SetSkillAttributes(3);
        skillD = SetSkillAttributes(4);

        //speed
        normalSpd = moveSpeed;

        //wyvern
        CheckWyvernMasterCostume();
    }

    /// <summary>
    /// Drives two timers each frame: fury drain while active, and the charge window opened by
    /// HittingEnemy, which closes once furyCdCount passes furyCd (3 seconds) and then resets the
    /// count.
    /// </summary>
    private void Update()
    {
        if (furyActivated)
        {
            DepleteFury();
        }

        if (chargeCooldown)
        {
            furyCdCount += Time.deltaTime;
            if (furyCdCount > furyCd)
            {
                chargeCooldown = false;
                furyCdCount = 0f;
            }
        }
    }

    /// <summary>
    /// Applies boosts, forwards the boosted amount to the manager, and adds it to currentExp. Each
    /// bonus is a fraction of the original amount, so they add linearly: with all three flags, 100
    /// becomes 100 + 50 + 50 + 100 = 300. It levels up at most once per call, and any surplus
    /// carries into the next level even if it exceeds the new threshold.
    /// </summary>
    public void GainExp(float amount)
    {
        // Nothing is gained at max level, and zero gains skip the manager call and the save.
        if (level == maxLevel)
            return;

        if (amount == 0f)
            return;

        float bonus = 0f;
        if (manager.moreExp)
        {
            bonus += amount * 0.5f;
        }
        if (manager.premium)
        {
            bonus += amount * 0.5f;
        }
        if (manager.dailyBoost)
        {
            bonus += amount;
        }
        amount += bonus;

        manager.GetExp(amount);

        currentExp += amount;

        if (currentExp >= maxExp)
        {
            currentExp -= maxExp;
            LevelUp();
        }

        UpdateEXPBar();

        // The save keeps only the remainder within the current level.
        attributes.exp = currentExp;
        gdm.DataUpdated();
    }

    /// <summary>
    /// Grants a share of the current level's requirement, with none of the boost flags applied.
    /// Example: pct 25 with maxExp 400 gives 100. Level-up and save handling are the same as in
    /// GainExp.
    /// </summary>
    public void GainExpByPct(float pct)
    {
        if (level == maxLevel)
            return;

        float amount = (pct / 100f) * maxExp;

        manager.GetExp(amount);

        currentExp += amount;

        if (currentExp >= maxExp)
        {
            currentExp -= maxExp;
            LevelUp();
        }

        UpdateEXPBar();


        attributes.exp = currentExp;
        gdm.DataUpdated();
    }

    /// <summary>
    /// Adds one point to every attribute, raises the level, loads the next requirement, refreshes
    /// UI and effects, checks unlocks and refills MP to the new maximum. Stats rise before level++,
    /// so PlayerHealth.LevelUp runs after hp has already been raised.
    /// </summary>
    private void LevelUp()
    {
        if (level == maxLevel) return;

        //increase all attribute by 1
        IncreaseAllAttribute();
        //increase level
        level++;
        // The table row is indexed by level - 1 with the new level: reaching level 3 reads
        // table[2]. At max level no row exists, so maxExp keeps its last value.
        if (level < maxLevel) maxExp = gdm.expTable.table[level - 1].nextLevelExp;
        attributes.level = level;
        gdm.DataUpdated();

        //reset if max level
        if (level == maxLevel)
        {
            // At the cap, stored and current exp are zeroed so the bar reads empty.
            attributes.exp = currentExp = 0f;
            gdm.DataUpdated();
        }

        //change UI label
        levelLbl.text = level.ToString();

        //instantiate levelup effect
        if (levelUpFx)
        {
            GameObject go = Instantiate(levelUpFx, transform.position, levelUpFx.transform.rotation);
            go.GetComponent<FollowObject>().SetTarget(transform);
        }

        CheckLevelUpUnlocks();

        GetComponent<PlayerHealth>().LevelUp();
        // Current MP is refilled to the raised maximum.
        currentMp = mp;
        mpBar.SetMaxVal(Mathf.RoundToInt(mp));
        UpdateMpBar();
    }

    private void IncreaseAllAttribute()
    {
        IncreaseSTR(1);
        IncreaseAGI(1);
        IncreaseINT(1);
        IncreaseVIT(1);
    }

    /// <summary>
    /// Per-point gains come from the attribute record's rates; STR adds physical damage only for
    /// Alaster, Louisa and Soul.
    /// </summary>
    private void IncreaseSTR(int amount)
    {
        if (character == Character.Alaster || character == Character.Louisa || character == Character.Soul)
        {
            damage += attributes.Patk() * amount;
        }
        defense += attributes.Def() * amount;
        stunResist += attributes.Stun() * amount;
    }

    private void IncreaseAGI(int amount)
    {
        critical += attributes.Crit() * amount;
        cooldownReduction += attributes.CdRed() * amount;
        attackSpeed += attributes.Aspd() * amount;
    }

    /// <summary>
    /// Edna's damage comes from INT through Matk, in place of STR's Patk.
    /// </summary>
    private void IncreaseINT(int amount)
    {
        INT += amount;

        if (character == Character.Edna)
        {
            damage += attributes.Matk() * amount;
        }

        mp += attributes.Mp() * amount;
        mpRegen += attributes.MpRegen() * amount;
    }

    /// <summary>
    /// One elemental resistance rate is added to flame, ice and poison alike.
    /// </summary>
    private void IncreaseVIT(int amount)
    {
        flameResist += attributes.EleRes() * amount;
        iceResist += attributes.EleRes() * amount;
        poisonResist += attributes.EleRes() * amount;

        hp += attributes.Hp() * amount;
        hpRegen += attributes.HpRegen() * amount;
    }

    private void UpdateEXPBar()
    {
        // Fraction of the current level filled; the slider is touched only when it is bound.
        float val = currentExp / maxExp;
        if (expBar)
        {
            expBar.value = val;
        }
    }

    private void UpdateFuryBar()
    {
        float val = furyPoint / maxFury;
        if (furyBar)
        {
            furyBar.value = val;
        }

    }

    /// <summary>
    /// Fills fury instantly unless it is already active or full, and signals the manager that fury
    /// is ready.
    /// </summary>
    public void MaxFury()
    {
        if (furyActivated || furyPoint >= maxFury)
            return;

        furyPoint = maxFury;
        manager.FuryReady();
        UpdateFuryBar();
    }

    /// <summary>
    /// Adds fury for a hit dealt, scaled by temper percent. Only the first hit of a window gets the
    /// full gain: it sets chargeCooldown, and later hits within the 3 second window get furyOnCd
    /// instead. The window is not extended by those later hits. Example: temper 50 gives 2 + 1 = 3
    /// for the first hit and 0.6 + 0.3 = 0.9 for later ones.
    /// </summary>
    public void HittingEnemy()
    {
        // No gain while fury runs or once the bar is full. The last gain can push furyPoint past
        // maxFury, for example 99 + 3 = 102.
        if (furyActivated || furyPoint >= maxFury) return;

        if (chargeCooldown)
            furyPoint += furyOnCd + (furyOnCd * temper / 100f); //cd related
        else
            furyPoint += furyOnAttack + (furyOnAttack * temper / 100f); //attack related

        if (!chargeCooldown)
            chargeCooldown = true;

        if (furyPoint >= maxFury)
        {
            manager.FuryReady();
        }

        UpdateFuryBar();
    }

    /// <summary>
    /// Fury from hits taken is a flat 1.5 with no temper scaling and no charge window.
    /// </summary>
    public void GetHit()
    {
        if (character == Character.Gate)
            return;

        if (furyActivated || furyPoint >= maxFury) return;

        furyPoint += furyOnHit;

        UpdateFuryBar();

        if (furyPoint >= maxFury)
        {
            manager.FuryReady();
        }
    }

    /// <summary>
    /// Called each frame from Update while fury is active; ends fury once the points reach zero or
    /// below.
    /// </summary>
    public void DepleteFury()
    {
        furyPoint -= furyDepletion * Time.deltaTime;
        UpdateFuryBar();

        if (furyPoint <= 0f)
        {
            DeactivateFury();
        }
    }

    /// <summary>
    /// Routes the fury button to the character's own activation handler, which is a different
    /// method name for Edna.
    /// </summary>
    public void TriggerActivation()
    {
        switch (character)
        {
            case Character.Alaster:
                GetComponent<AlasterControl>().BtnAwakenPressed();
                break;
            case Character.Edna:
                GetComponent<EdnaControl>().BtnPyroStormPressed();
                break;
            case Character.Louisa:
                GetComponent<LouisaControl>().BtnAwakenPressed();
                break;
            case Character.Soul:
                GetComponent<SoulControl>().BtnAwakenPressed();
                break;
        }
    }

    /// <summary>
    /// Adds 2 move speed, 30 + focus crit and 30 cooldown reduction. DeactivateFury removes the
    /// same amounts, so focus must not change in between or crit will drift.
    /// </summary>
    public void ActivateFury()
    {
        furyActivated = true;
        health.SetFury(true);
        moveSpeed += 2f;
        critical += 30f + focus;
        cooldownReduction += 30f;
    }

    /// <summary>
    /// Zeroes the bar, informs the manager and health, and undoes the ActivateFury bonuses; Soul
    /// also ends its wings.
    /// </summary>
    private void DeactivateFury()
    {
        furyPoint = 0f;
        furyActivated = false;
        manager.DeactivateFury();
        health.SetFury(false);

        moveSpeed = normalSpd;
        critical -= 30f + focus;
        cooldownReduction -= 30f;

        //soul coming out
        if (character == Character.Soul)
        {
            GetComponent<SoulControl>().EndWings();
        }
    }

    /// <summary>
    /// Subtracts fury directly, with no bar refresh and no check for reaching zero.
    /// </summary>
    public void UseFuryPoint(float amt)
    {
        furyPoint -= amt;
    }

    /// <summary>
    /// Re-sends the ready signal when a full bar carries over, so the new scene's manager learns of
    /// it.
    /// </summary>
    public void CheckFuryNextScene()
    {
        if (furyPoint >= maxFury)
        {
            manager.FuryReady();
        }
    }

    private void UpdateMpBar()
    {
        if (mpBar)
        {
            // The bar shows current MP rounded to a whole number.
            mpBar.UpdateVal(Mathf.RoundToInt(currentMp));
        }
    }

    /// <summary>
    /// Adds the flat mpRegen once per call, clamped to max MP.
    /// </summary>
    public void RegenMp()
    {
        currentMp += mpRegen;
        if (currentMp > mp)
        {
            currentMp = mp;
        }

        UpdateMpBar();
    }

    /// <summary>
    /// Restores a percentage of max MP, clamped at max. Example: mp 500 and pct 20 give 100. The
    /// popup shows the computed amount even when the clamp gave less.
    /// </summary>
    public void RecoverMP(float pct)
    {
        float amount = (pct / 100f) * mp;

        if (currentMp + amount >= mp)
        {
            currentMp = mp;
        }
        else
        {
            currentMp += amount;
        }
        HudManager.instance.PopHealMP(transform, 0f, amount);

        //instantiate mana effect
        if (mpRecoverFx)
        {
            GameObject go = Instantiate(mpRecoverFx, transform.position, mpRecoverFx.transform.rotation);
            go.GetComponent<FollowObject>().SetTarget(transform);
        }

        UpdateMpBar();
    }

    /// <summary>
    /// Same as RecoverMP but with a flat amount, and the effect is optional.
    /// </summary>
    public void RecoverMPFixed(float amount, bool useFx)
    {
        if (currentMp + amount >= mp)
        {
            currentMp = mp;
        }
        else
        {
            currentMp += amount;
        }
        HudManager.instance.PopHealMP(transform, 0f, amount);

        //instantiate mana effect
        if (useFx && mpRecoverFx)
        {
            GameObject go = Instantiate(mpRecoverFx, transform.position, mpRecoverFx.transform.rotation);
            go.GetComponent<FollowObject>().SetTarget(transform);
        }

        UpdateMpBar();
    }

    /// <summary>
    /// Copies level and exp from the save, sets maxLevel and the current requirement, reads the
    /// attribute counts, and adds the saved base stats onto the serialized defaults.
    /// </summary>
    private void SetAllStatus()
    {
        level = attributes.level;
        currentExp = attributes.exp;
        if (levelLbl)
        {
            levelLbl.text = level.ToString();
        }

        // Example: a 49-row table gives maxLevel 50, and a level 1 character needs
        // table[0].nextLevelExp.
        maxLevel = gdm.expTable.table.Length + 1;
        if (level < maxLevel)
        {
            maxExp = gdm.expTable.table[level - 1].nextLevelExp;
        }

        UpdateEXPBar();

        STR = attributes.GetSTR();
        AGI = attributes.GetAGI();
        INT = attributes.GetINT();
        VIT = attributes.GetVIT();

        damage += attributes.damage;
        defense += attributes.defense;
        critical += attributes.critical;
        attackSpeed += attributes.attackSpeed;

        hp += attributes.hp;
        hpRegen += attributes.hpRegen;

        mp += attributes.mp;
        mpRegen += attributes.mpRegen;

        stunResist += attributes.stunResist;
        flameResist += attributes.flameResist;
        iceResist += attributes.iceResist;
        poisonResist += attributes.poisonResist;

        cooldownReduction += attributes.cooldownRed;
    }

    /// <summary>
    /// Unlocks are exact level matches, so they fire only when LevelUp passes through that level:
    /// skill B at 5, skill C at 10, all four passives set to 1 at 15, and skill D at 20.
    /// </summary>
    private void CheckLevelUpUnlocks()
    {
        if (level == 5)
        {
            UnlockSkillB();
        }

        if (level == 10)
        {
            UnlockSkillC();
        }

        if (level == 15)
        {
            attributes.passiveA = 1;
            attributes.passiveB = 1;
            attributes.passiveC = 1;
            attributes.passiveD = 1;
        }

        if (level == 20)
        {
            UnlockSkillD();
        }

        gdm.DataUpdated();
    }

    /// <summary>
    /// Writes level 1 to the save, rebuilds the runtime data from it, then tells the control
    /// component to enable the skill.
    /// </summary>
    private void UnlockSkillB()
    {
        attributes.skillB_lv = 1;
        skillB = SetSkillAttributes(2);

        GetComponent<CharacterControl>().UnlockSkillB();
    }

    private void UnlockSkillC()
    {
        attributes.skillC_lv = 1;
        skillC = SetSkillAttributes(3);

        GetComponent<CharacterControl>().UnlockSkillC();
    }

    private void UnlockSkillD()
    {
        attributes.skillD_lv = 1;
        skillD = SetSkillAttributes(4);

        GetComponent<CharacterControl>().UnlockSkillD();
    }

    /// <summary>
    /// Routes one equipment option into the matching stat. Attribute options are floored to whole
    /// points and converted through the per-point rates, so 3.7 STR counts as 3 points. Recharge
    /// feeds AT_refresh and Resistance adds to all four resistances; options with no case are
    /// ignored.
    /// </summary>
    private void AddValueTo(Options opt, float val)
    {
        switch (opt)
        {
            case Options.ATK:
                damage += val;
                break;
            case Options.DEF:
                defense += val;
                break;
            case Options.CRIT:
                critical += val;
                break;
            case Options.ASPD:
                attackSpeed += val;
                break;

            case Options.HP:
                hp += val;
                break;
            case Options.MP:
                mp += val;
                break;
            case Options.HP_regen:
                hpRegen += val;
                break;
            case Options.MP_regen:
                mpRegen += val;
                break;

            case Options.STR:
                IncreaseSTR(Mathf.FloorToInt(val));
                break;
            case Options.AGI:
                IncreaseAGI(Mathf.FloorToInt(val));
                break;
            case Options.INT:
                IncreaseINT(Mathf.FloorToInt(val));
                break;
            case Options.VIT:
                IncreaseVIT(Mathf.FloorToInt(val));
                break;

            case Options.CooldownReduce:
                cooldownReduction += val;
                break;

            case Options.StunResist:
                stunResist += val;
                break;
            case Options.FlameResist:
                flameResist += val;
                break;
            case Options.IceResist:
                iceResist += val;
                break;
            case Options.PoisonResist:
                poisonResist += val;
                break;

            case Options.Burst:
                burst += val;
                break;
            case Options.Conserve:
                conserve += val;
                break;
            case Options.Recharge:
                AT_refresh += val;
                break;
            case Options.Frenzy:
                frenzy += val;
                break;
            case Options.Focus:
                focus += val;
                break;
            case Options.Temper:
                temper += val;
                break;

            case Options.LifeSteal:
                lifesteal += val;
                break;
            case Options.ManaSteal:
                manasteal += val;
                break;

            case Options.Resistance:
                stunResist += val;
                flameResist += val;
                iceResist += val;
                poisonResist += val;
                break;
        }
    }

    /// <summary>
    /// The slot order armor, glove, shoes, weapon is fixed; the passives read eq[3] as the weapon.
    /// Main options are scaled by the item's enhance level, while sub options and sockets add their
    /// raw values.
    /// </summary>
    private void SetEquip()
    {
        eq = new Equipment[4];
        eq[0] = attributes.GetArmor();
        eq[1] = attributes.GetGlove();
        eq[2] = attributes.GetShoes();
        eq[3] = attributes.GetWeapon();

        for (int i = 0; i < eq.Length; i++)
        {
            AddValueTo(eq[i].mainOption1.option, InventoryManager.GetEnhancedValue(eq[i].mainOption1.value, eq[i].enhanceLevel));
            AddValueTo(eq[i].mainOption2.option, InventoryManager.GetEnhancedValue(eq[i].mainOption2.value, eq[i].enhanceLevel));
            AddValueTo(eq[i].subOption1.option, eq[i].subOption1.value);
            AddValueTo(eq[i].subOption2.option, eq[i].subOption2.value);
            AddValueTo(eq[i].subOption3.option, eq[i].subOption3.value);
            AddValueTo(eq[i].socket1.option, eq[i].socket1.value);
            AddValueTo(eq[i].socket2.option, eq[i].socket2.value);
        }
    }

    /// <summary>
    /// Each owned costume flag (an int of 1 in PlayerPrefs) adds a fixed bonus, and flags stack
    /// independently. Missing keys read as 0 and add nothing. Soul's bonus sets come in a different
    /// order from the other characters.
    /// </summary>
    private void SetCostume()
    {
        switch (character)
        {
            case Character.Alaster:
                if (PlayerPrefs.GetInt("costume_alaster_1") == 1)
                {
                    hp += 400f;
                    mp += 250f;

                }
                if (PlayerPrefs.GetInt("costume_alaster_2") == 1)
                {
                    hp += 300f;
                    mp += 150f;
                    critical += 5f;
                }
                if (PlayerPrefs.GetInt("costume_alaster_3") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_alaster_4") == 1)
                {
                    hp += 500f;
                    mp += 200f;
                    stunResist += 10f;
                    flameResist += 10f;
                    iceResist += 10f;
                    poisonResist += 10f;
                }
                if (PlayerPrefs.GetInt("costume_alaster_5") == 1)
                {
                    hp += 300f;
                    mp += 100f;
                    critical += 10f;
                }
                break;

            case Character.Edna:
                if (PlayerPrefs.GetInt("costume_edna_1") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_edna_2") == 1)
                {
                    hp += 300f;
                    mp += 150f;
                    critical += 5f;
                }
                if (PlayerPrefs.GetInt("costume_edna_3") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_edna_4") == 1)
                {
                    hp += 500f;
                    mp += 200f;
                    stunResist += 10f;
                    flameResist += 10f;
                    iceResist += 10f;
                    poisonResist += 10f;
                }
                if (PlayerPrefs.GetInt("costume_edna_5") == 1)
                {
                    hp += 300f;
                    mp += 100f;
                    critical += 10f;
                }
                break;

            case Character.Louisa:
                if (PlayerPrefs.GetInt("costume_louisa_1") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_louisa_2") == 1)
                {
                    hp += 300f;
                    mp += 150f;
                    critical += 5f;
                }
                if (PlayerPrefs.GetInt("costume_louisa_3") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_louisa_4") == 1)
                {
                    hp += 500f;
                    mp += 200f;
                    stunResist += 10f;
                    flameResist += 10f;
                    iceResist += 10f;
                    poisonResist += 10f;
                }
                if (PlayerPrefs.GetInt("costume_louisa_5") == 1)
                {
                    hp += 300f;
                    mp += 100f;
                    critical += 10f;
                }
                break;

            case Character.Soul:
                if (PlayerPrefs.GetInt("costume_soul_1") == 1)
                {
                    hp += 500f;
                    mp += 200f;
                    stunResist += 10f;
                    flameResist += 10f;
                    iceResist += 10f;
                    poisonResist += 10f;
                }
                if (PlayerPrefs.GetInt("costume_soul_2") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_soul_3") == 1)
                {
                    hp += 300f;
                    mp += 150f;
                    critical += 5f;
                }
                if (PlayerPrefs.GetInt("costume_soul_4") == 1)
                {
                    hp += 400f;
                    mp += 250f;
                }
                if (PlayerPrefs.GetInt("costume_soul_5") == 1)
                {
                    hp += 300f;
                    mp += 100f;
                    critical += 10f;
                }
                break;
        }
    }

    /// <summary>
    /// Builds one tier's data from the save and the skill database. Level 1 and level 7 use the
    /// stored base and final values, and other levels interpolate linearly. Example: level 3, base
    /// damage 100 and delta 10 give 120. The cost is then scaled by burst and conserve, and the
    /// cooldown by cooldownReduction.
    /// </summary>
    public SkillData SetSkillAttributes(int tier)
    {
        SkillData s = new SkillData();
        // Tier 1 is the default so db is always assigned before use.
        SkillDatabase.Skill db = skill.tier1;

        switch (tier)
        {
            case 1:
                s.level = attributes.skillA_lv;
                s.exp = attributes.skillA_exp;
                db = skill.tier1;
                break;
            case 2:
                s.level = attributes.skillB_lv;
                s.exp = attributes.skillB_exp;
                db = skill.tier2;
                break;
            case 3:
                s.level = attributes.skillC_lv;
                s.exp = attributes.skillC_exp;
                db = skill.tier3;
                break;
            case 4:
                s.level = attributes.skillD_lv;
                s.exp = attributes.skillD_exp;
                db = skill.tier4;
                break;
            default:
                s.level = 0;
                break;
        }

        switch (s.level)
        {
            case 1:
                s.damage = db.baseDamageModifier;
                s.cooldown = db.baseCooldown;
                s.attribute = db.baseCustomAttribute;
                break;
            case 7:
                s.damage = db.finalDamageModifier;
                s.cooldown = db.finalCooldown;
                s.attribute = db.finalCustomAttribute;
                break;
            default:
                s.damage = db.baseDamageModifier + (db.deltaDamagModifier * (s.level - 1));
                s.cooldown = db.baseCooldown - (db.deltaCooldown * (s.level - 1));
                s.attribute = db.baseCustomAttribute + (db.deltaCustomAttribute * (s.level - 1));
                break;
        }

        //mp usage
        float burstCapable = 2f * burst;
        float power = burstCapable - conserve;
        s.mp = db.mpUsage + (db.mpUsage * power / 100f);

        //in-battle cd reduction
        if (cooldownReduction > 0)
        {
            // Percentage reduction. Example: 25 reduction turns an 8 second cooldown into 6.
            s.cooldown = ((100f - cooldownReduction) / 100f) * s.cooldown;
        }

        return s;
        
    }

    /// <summary>
    /// Records quest progress and wyvern stacks on every use, even at the level 7 cap. Below the
    /// cap it adds one exp to both the runtime copy and the save. When exp reaches
    /// skill.nextExp[level - 1] it raises the saved level and rebuilds the data, which also resets
    /// the runtime exp from the saved 0.
    /// </summary>
    public void SkillUseA()
    {
        if (dq)
        {
            dq.UseSkill(character);
        }

        WyvernCounter();

        if (skillA.level == 7)
            return;

        skillA.exp++;
        attributes.skillA_exp++;
        if (skillA.exp >= skill.nextExp[skillA.level - 1])
        {
            attributes.skillA_lv++;
            attributes.skillA_exp = 0;

            skillA = SetSkillAttributes(1);

            BattleLog.instance.CreateLog("[[ffff00]" + skill.tier1.name + "[-]] level up!");
        }

        gdm.DataUpdated();
    }

    /// <summary>
    /// Same flow as SkillUseA for tier 2, using skill.tier2.
    /// </summary>
    public void SkillUseB()
    {
        if (dq)
        {
            dq.UseSkill(character);
        }

        WyvernCounter();

        if (skillB.level == 7)
            return;

        skillB.exp++;
        attributes.skillB_exp++;
        if (skillB.exp >= skill.nextExp[skillB.level - 1])
        {
            attributes.skillB_lv++;
            attributes.skillB_exp = 0;

            skillB = SetSkillAttributes(2);

            BattleLog.instance.CreateLog("[[ffff00]" + skill.tier2.name + "[-]] level up!");
        }

        gdm.DataUpdated();
    }

    /// <summary>
    /// Same flow as SkillUseA for tier 3, using skill.tier3.
    /// </summary>
    public void SkillUseC()
    {
        if (dq)
        {
            dq.UseSkill(character);
        }

        WyvernCounter();

        if (skillC.level == 7)
            return;

        skillC.exp++;
        attributes.skillC_exp++;
        if (skillC.exp >= skill.nextExp[skillC.level - 1])
        {
            attributes.skillC_lv++;
            attributes.skillC_exp = 0;

            skillC = SetSkillAttributes(3);

            BattleLog.instance.CreateLog("[[ffff00]" + skill.tier3.name + "[-]] level up!");
        }

        gdm.DataUpdated();
    }

    /// <summary>
    /// Same flow as SkillUseA for tier 4, using skill.tier4.
    /// </summary>
    public void SkillUseD()
    {
        if (dq)
        {
            dq.UseSkill(character);
        }

        WyvernCounter();

        if (skillD.level == 7)
            return;

        skillD.exp++;
        attributes.skillD_exp++;
        if (skillD.exp >= skill.nextExp[skillD.level - 1])
        {
            attributes.skillD_lv++;
            attributes.skillD_exp = 0;

            skillD = SetSkillAttributes(4);

            BattleLog.instance.CreateLog("[[ffff00]" + skill.tier4.name + "[-]] level up!");
        }

        gdm.DataUpdated();
    }

    /// <summary>
    /// Checks and charges the MP for skill 1 to 4; any other number costs 0 and always passes.
    /// </summary>
    public bool HaveEnoughMP(int num)
    {

        float consumedMP;

        switch (num)
        {
            case 1:
                consumedMP = skillA.mp;
                break;
            case 2:
                consumedMP = skillB.mp;
                break;
            case 3:
                consumedMP = skillC.mp;
                break;
            case 4:
                consumedMP = skillD.mp;
                break;
            default:
                consumedMP = 0f;
                break;
        }

        // On a shortfall, pops the missing amount (cost - current) and charges nothing.
        if (currentMp - consumedMP < 0)
        {
            HudManager.instance.PopLowMp(transform, 3f, consumedMP - currentMp);
            return false;
        }
        else if (UnityEngine.Random.Range(0, 100) < free_spell)
        {
            //don't extract mp from char
        }
        else
        {
            currentMp -= consumedMP;
        }
        UpdateMpBar();
        return true;
    }

    /// <summary>
    /// Each passive level maps to values the same way: 20 uses the final values, 1 to 19 use base +
    /// delta × (level - 1), and 0 leaves the stats alone. Example: level 5 with base 10 and delta 2
    /// gives 18. Here the first passive adds a percentage of the enhanced weapon main stat, so 10
    /// percent of 200 adds 20 damage.
    /// </summary>
    public void SetPassiveAlaster()
    {
        //p1
        int val = attributes.passiveA;
        if (val == 20)
        {
            passive1ValA = skill.p1.finalAttributeA;
            passive1ValB = skill.p1.finalAttributeB;

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            block += passive1ValB;
        }
        else if (val != 0)
        {
            passive1ValA = skill.p1.baseAttributeA + (skill.p1.deltaAttributeA * (val - 1));
            passive1ValB = skill.p1.baseAttributeB + (skill.p1.deltaAttributeB * (val - 1));

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            block += passive1ValB;
        }
        //p2
        val = attributes.passiveB;
        if (val == 20)
        {
            passive2ValA = skill.p2.finalAttributeA;
            passive2ValB = skill.p2.finalAttributeB;

            // Percentage of the current move speed. Example: 5 percent on 6 gives 6.3, which
            // normalSpd later snapshots.
            moveSpeed += (passive2ValA / 100f) * moveSpeed;
            AT_refresh += passive2ValB;
        }
        else if (val != 0)
        {
            passive2ValA = skill.p2.baseAttributeA + (skill.p2.deltaAttributeA * (val - 1));
            passive2ValB = skill.p2.baseAttributeB + (skill.p2.deltaAttributeB * (val - 1));

            moveSpeed += (passive2ValA / 100f) * moveSpeed;
            AT_refresh += passive2ValB;
        }
        //p3
        val = attributes.passiveC;
        if (val == 20)
        {
            passive3ValA = skill.p3.finalAttributeA;
            passive3ValB = skill.p3.finalAttributeB;

            guardian_blockThreshold += passive3ValA;
            guardian_debuffLimit += passive3ValB;
        }
        else if (val != 0)
        {
            passive3ValA = skill.p3.baseAttributeA + (skill.p3.deltaAttributeA * (val - 1));
            passive3ValB = skill.p3.baseAttributeB + (skill.p3.deltaAttributeB * (val - 1));

            guardian_blockThreshold += passive3ValA;
            guardian_debuffLimit += passive3ValB;
        }
        else
        {
            // With this passive at 0 the guardian values go back to their field defaults.
            guardian_blockThreshold = 9999f;
            guardian_debuffLimit = 20f;
        }
        //p4
        val = attributes.passiveD;
        if (val == 20)
        {
            passive4ValA = skill.p4.finalAttributeA;
            passive4ValB = skill.p4.finalAttributeB;

            HLS_buff_pct += passive4ValA;
            HLS_hp_threshold += passive4ValB;
        }
        else if (val != 0)
        {
            passive4ValA = skill.p4.baseAttributeA + (skill.p4.deltaAttributeA * (val - 1));
            passive4ValB = skill.p4.baseAttributeB + (skill.p4.deltaAttributeB * (val - 1));

            HLS_buff_pct += passive4ValA;
            HLS_hp_threshold += passive4ValB;
        }
    }

    /// <summary>
    /// Edna's first passive scales damage by a percentage of itself, so it sees base and equipment
    /// damage but no costume bonus. Burn chance goes to EdnaControl, and any exception from that is
    /// swallowed.
    /// </summary>
    public void SetPassiveEdna()
    {
        //p1
        int val = attributes.passiveA;
        if (val == 20)
        {
            passive1ValA = skill.p1.finalAttributeA;
            passive1ValB = skill.p1.finalAttributeB;

            damage += (passive1ValA / 100f) * damage;
            try
            {
                GetComponent<EdnaControl>().burnChance += passive1ValB;
            }
            catch { }
        }
        else if (val != 0)
        {
            passive1ValA = skill.p1.baseAttributeA + (skill.p1.deltaAttributeA * (val - 1));
            passive1ValB = skill.p1.baseAttributeB + (skill.p1.deltaAttributeB * (val - 1));

            damage += (passive1ValA / 100f) * damage;
            try
            {
                GetComponent<EdnaControl>().burnChance += passive1ValB;
            }
            catch { }
        }

        //p2
        val = attributes.passiveB;
        if (val == 20)
        {
            passive2ValA = skill.p2.finalAttributeA;

            // The conversion is passed as a fraction: 30 becomes 0.3.
            if (manager)
                manager.SetEnergyLeechConversion(passive2ValA / 100f);
        }
        else if (val != 0)
        {
            passive2ValA = skill.p2.baseAttributeA + (skill.p2.deltaAttributeA * (val - 1));

            if (manager)
                manager.SetEnergyLeechConversion(passive2ValA / 100f);
        }

        //p3
        val = attributes.passiveC;
        if (val == 20)
        {
            passive3ValA = skill.p3.finalAttributeA;
            passive3ValB = skill.p3.finalAttributeB;

            // This bonus counts toward the 55 cap applied afterward in SetCharacterProperties.
            cooldownReduction += passive3ValA;
            free_spell += passive3ValB;
        }
        else if (val != 0)
        {
            passive3ValA = skill.p3.baseAttributeA + (skill.p3.deltaAttributeA * (val - 1));
            passive3ValB = skill.p3.baseAttributeB + (skill.p3.deltaAttributeB * (val - 1));

            cooldownReduction += passive3ValA;
            free_spell += passive3ValB;
        }

        //p4
        val = attributes.passiveD;
        if (val == 20)
        {
            passive4ValA = skill.p4.finalAttributeA;
            passive4ValB = skill.p4.finalAttributeB;

            EF_burn_duration += passive4ValA;
            EF_burn_amplify += passive4ValB;
        }
        else if (val != 0)
        {
            passive4ValA = skill.p4.baseAttributeA + (skill.p4.deltaAttributeA * (val - 1));
            passive4ValB = skill.p4.baseAttributeB + (skill.p4.deltaAttributeB * (val - 1));

            EF_burn_duration += passive4ValA;
            EF_burn_amplify += passive4ValB;
        }
    }

    /// <summary>
    /// Louisa's first passive adds weapon-based damage and attack speed. The 40 attack speed cap is
    /// applied after this in SetCharacterProperties.
    /// </summary>
    public void SetPassiveLouisa()
    {
        //p1
        int val = attributes.passiveA;
        if (val == 20)
        {
            passive1ValA = skill.p1.finalAttributeA;
            passive1ValB = skill.p1.finalAttributeB;

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            attackSpeed += passive1ValB;
        }
        else if (val != 0)
        {
            passive1ValA = skill.p1.baseAttributeA + (skill.p1.deltaAttributeA * (val - 1));
            passive1ValB = skill.p1.baseAttributeB + (skill.p1.deltaAttributeB * (val - 1));

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            attackSpeed += passive1ValB;
        }

        //p2
        val = attributes.passiveB;
        if (val == 20)
        {
            passive2ValA = skill.p2.finalAttributeA;

            crit_boost += passive2ValA;
        }
        else if (val != 0)
        {
            passive2ValA = skill.p2.baseAttributeA + (skill.p2.deltaAttributeA * (val - 1));

            crit_boost += passive2ValA;
        }

        //p3
        val = attributes.passiveC;
        if (val == 20)
        {
            passive3ValA = skill.p3.finalAttributeA;
            passive3ValB = skill.p3.finalAttributeB;

            powershot_mod += passive3ValA;
            powershot_chance += passive3ValB;
        }
        else if (val != 0)
        {
            passive3ValA = skill.p3.baseAttributeA + (skill.p3.deltaAttributeA * (val - 1));
            passive3ValB = skill.p3.baseAttributeB + (skill.p3.deltaAttributeB * (val - 1));

            powershot_mod += passive3ValA;
            powershot_chance += passive3ValB;
        }

        // Without the third passive, powershot_mod falls back to 120.
        if (powershot_mod == 0f)
        {
            powershot_mod = 120f;
        }

        //p4
        val = attributes.passiveD;
        if (val == 20)
        {
            passive4ValA = skill.p4.finalAttributeA;

            composure_crit += passive4ValA;
        }
        else if (val != 0)
        {
            passive4ValA = skill.p4.baseAttributeA + (skill.p4.deltaAttributeA * (val - 1));

            composure_crit += passive4ValA;
        }
    }

    /// <summary>
    /// Same level mapping as the other passives, with weapon-based damage on the first passive.
    /// </summary>
    public void SetPassiveSoul()
    {
        //p1
        int val = attributes.passiveA;
        if (val == 20)
        {
            passive1ValA = skill.p1.finalAttributeA;
            passive1ValB = skill.p1.finalAttributeB;

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            soulAtk_chance += passive1ValB;
        }
        else if (val != 0)
        {
            passive1ValA = skill.p1.baseAttributeA + (skill.p1.deltaAttributeA * (val - 1));
            passive1ValB = skill.p1.baseAttributeB + (skill.p1.deltaAttributeB * (val - 1));

            damage += (passive1ValA / 100f) * InventoryManager.GetEnhancedValue(eq[3].mainOption1.value, eq[3].enhanceLevel);
            soulAtk_chance += passive1ValB;
        }

        //p2
        val = attributes.passiveB;
        if (val == 20)
        {
            passive2ValA = skill.p2.finalAttributeA;
            passive2ValB = skill.p2.finalAttributeB;

            // Scales with the INT count, which includes points from equipment via IncreaseINT.
            // Example: 50 percent of 40 INT adds 20.
            soulDmg_boost += (passive2ValA / 100f) * INT;
        }
        else if (val != 0)
        {
            passive2ValA = skill.p2.baseAttributeA + (skill.p2.deltaAttributeA * (val - 1));
            passive2ValB = skill.p2.baseAttributeB + (skill.p2.deltaAttributeB * (val - 1));

            soulDmg_boost += (passive2ValA / 100f) * INT;
        }

        //p3
        val = attributes.passiveC;
        if (val == 20)
        {
            passive3ValA = skill.p3.finalAttributeA;
            passive3ValB = skill.p3.finalAttributeB;

            curse_duration += passive3ValA;
            curse_dmgPerStack += passive3ValB;
        }
        else if (val != 0)
        {
            passive3ValA = skill.p3.baseAttributeA + (skill.p3.deltaAttributeA * (val - 1));
            passive3ValB = skill.p3.baseAttributeB + (skill.p3.deltaAttributeB * (val - 1));

            curse_duration += passive3ValA;
            curse_dmgPerStack += passive3ValB;
        }

        if (powershot_mod == 0f)
        {
            powershot_mod = 120f;
        }

        //p4
        val = attributes.passiveD;
        if (val == 20)
        {
            passive4ValA = skill.p4.finalAttributeA;

            soulReserve_chance += passive4ValA;
        }
        else if (val != 0)
        {
            passive4ValA = skill.p4.baseAttributeA + (skill.p4.deltaAttributeA * (val - 1));

            soulReserve_chance += passive4ValA;
        }
    }

    /// <summary>
    /// Forwards to the control component that matches the character; Gate has no branch.
    /// </summary>
    public void EnableMove()
    {
        if (character == Character.Alaster)
        {
            GetComponent<AlasterControl>().EnableMove();
        }
        if (character == Character.Edna)
        {
            GetComponent<EdnaControl>().EnableMove();

        }
        if (character == Character.Louisa)
        {
            GetComponent<LouisaControl>().EnableMove();
        }
        if (character == Character.Soul)
        {
            GetComponent<SoulControl>().EnableMove();
        }
    }

    /// <summary>
    /// The key is the lowercased character name, for example costume_edna. A stored 6 sets the
    /// flame flag, 7 the void flag, and any other value clears both.
    /// </summary>
    private void CheckWyvernMasterCostume()
    {
        int costume = PlayerPrefs.GetInt("costume_" + character.ToString().ToLower());

        if (costume == 6)
        {
            isFlameWyvern = true;
        }  
        else if (costume == 7)
        {
            isVoidWyvern = true;
        }
        else
        {
            isFlameWyvern = isVoidWyvern = false;
        }
    }

    /// <summary>
    /// Counts skill uses while a wyvern flag is set. Uses 1 to 14 show a numbered stack marker, and
    /// the fifteenth summons the wyvern, shows the max marker two units up and resets the count.
    /// </summary>
    private void WyvernCounter()
    {
        if (!isFlameWyvern && !isVoidWyvern)
        {
            return;
        }

        wyvernCount++;

        if (wyvernCount >= 15)
        {
            SummonWyvern();
            wyvernCount = 0;

            GameObject maxStack = isFlameWyvern ? max_flame : max_void;
            Instantiate(maxStack, transform.position + Vector3.up * 2f, Quaternion.identity);
        }
        else
        {
            GameObject counter = isFlameWyvern ? counter_flame : counter_void;
            GameObject go = HpBarManager.instance.CreateCustom(transform, counter);
            go.GetComponent<WyvernStack>().SetNumber(wyvernCount.ToString());
        }
    }

    private void SummonWyvern()
    {
        // A temporary child at local z -5 converts that offset behind the player into world space;
        // it is destroyed once the position is read.
        GameObject go = new GameObject();
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(0f, 0f, -5f);
        Vector3 spawnPos = go.transform.position;
        Destroy(go);

        if (isFlameWyvern)
        {
            GameObject wyvern = Instantiate(flameWyvern, spawnPos, transform.rotation);
            wyvern.GetComponent<Player_WyvernLord>().CommenceAttack(this);
        }
        else
        {
            GameObject wyvern = Instantiate(voidWyvern, spawnPos, transform.rotation);
            wyvern.GetComponent<Player_WyvernLord>().CommenceAttack(this);
        }
    }

    /// <summary>
    /// Fills the bar without levelling; the next nonzero GainExp then crosses the threshold.
    /// </summary>
    public void SetExpMax()
    {
        currentExp = maxExp;
    }

    /// <summary>
    /// Levels up without touching currentExp.
    /// </summary>
    public void InstaLevelUp()
    {
        LevelUp();
    }

    /// <summary>
    /// Deletes only the character's saved PlayerPrefs key; stats already built in memory are
    /// unchanged.
    /// </summary>
    public void ResetCharacterData()
    {
        switch(character)
        {
            case Character.Alaster:
                PlayerPrefs.DeleteKey("alaster_attributes");
                break;
            case Character.Edna:
                PlayerPrefs.DeleteKey("edna_attributes");
                break;
            case Character.Louisa:
                PlayerPrefs.DeleteKey("louisa_attributes");
                break;
            case Character.Soul:
                PlayerPrefs.DeleteKey("soul_attributes");
                break;
        }
    }
}
