/*
 * Decides and spawns pooled loot pickups for monster kills, bosses, treasure chests and life orbs.
 * Start reads the difficulty, premium status and active scene name to build cumulative percentage
 * thresholds and a three-slot material table. MonsterDrop then rolls one number against those
 * thresholds, while boss and treasure drops run as coroutines that spawn items 0.15 seconds apart.
 * Most spawns go through EZ_PoolManager at the shared objPos, and each pickup's DropItem component
 * receives the amount or item id. Start must run before any drop call, since gm, the thresholds
 * and loots are set there.
 */
using EZ_Pooling;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemDropManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last ItemDropManager to wake is the one callers
    /// reach.
    /// </summary>
    public static ItemDropManager instance;
    public Transform gold;
    public Transform commonPouch;
    public Transform gear;
    public Transform lifeOrb;

    public Transform voidSoul;
    public Transform galeSoul;
    public Transform glacialSoul;
    public Transform infernoSoul;

    public Transform ruby;
    public Transform jewels;

    [Header("Extras")]
    public Transform healthOrb;
    public Transform manaOrb;

    /// <summary>
    /// Source of the current drop; the health and mana orb spawners read its live position, while
    /// the other spawners use objPos.
    /// </summary>
    Transform sourceObj;

    /// <summary>
    /// Slots 0 and 1 hold the stage's two common materials and slot 2 its soul; Start either fills
    /// all three or sets all three to none.
    /// </summary>
    CraftMaterials[] loots = new CraftMaterials[3];

    //Loot chance
    float chance = 30;
    /// <summary>
    /// After Start these hold cumulative upper bounds on a 0 to 100 roll, not separate chances.
    /// </summary>
    float normalLoot;
    float rubyLoot;
    float rareLoot;
    float jewelLoot;

    //Properties
    GameManager gm;
    RoomManager room;
    int stageLv;
    int soulId;

    /// <summary>
    /// Shared spawn point. Boss and treasure coroutines read it across many frames, so a new drop
    /// call made while one is running moves its remaining spawns.
    /// </summary>
    Vector3 objPos;

    bool miniBoss;
    /// <summary>
    /// Set by BossDrop; no shown code clears it, so after a final boss drop MonsterDrop keeps
    /// spawning at that boss's position.
    /// </summary>
    bool final;
    bool isDemonMarch;

    string stageIndex;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        gm = GameManager.instance;
        room = RoomManager.instance;

        //Stage data
        StageData data = StageData.instance;
        DifficultyManager diff = DifficultyManager.instance;

        // Skipped in endless fortress, which leaves normalLoot and rareLoot at zero before the
        // accumulation below; MonsterDrop and BossDrop return early there anyway.
        if (!RoomManager.instance.isEndlessFortress)
        {
            switch (diff.difficulty)
            {
                case Difficulty.normal:

                    stageLv = data.normal.level;

                    normalLoot = 10;
                    rareLoot = 0.2f;

                    break;
                case Difficulty.hard:

                    stageLv = data.hard.level;

                    normalLoot = 20;
                    rareLoot = 0.4f;

                    break;
                case Difficulty.hell:

                    stageLv = data.hell.level;

                    normalLoot = 30;
                    rareLoot = 2;

                    break;
                case Difficulty.abyss:

                    stageLv = 50;

                    normalLoot = 30;
                    rareLoot = 5;

                    break;

            }
        }
        //From common pouch
        rubyLoot = gm.premium ? 0.5f : 0.15f;
        //From unique pouch
        jewelLoot = gm.premium ? 0.9f : 0.35f;

        // Turns the separate chances into cumulative bounds. Normal difficulty without premium:
        // gold below 30, common 30 to 40, ruby 40 to 40.15, soul 40.15 to 40.35, jewel 40.35 to
        // 40.7, and nothing above that.
        normalLoot += chance;
        rubyLoot += normalLoot;
        rareLoot += rubyLoot;
        jewelLoot += rareLoot;

        stageIndex = SceneManager.GetActiveScene().name;
        // The march scene name has no leading digit, so the parse below fails and its loots table
        // stays all none.
        if (stageIndex.ToLower() == "march")
        {
            isDemonMarch = true;
        }

        // The scene name's first character picks the material set; a failed parse leaves soulId at
        // 0, which SpawnGear clamps to gear level 10.
        if (int.TryParse(stageIndex.Substring(0, 1), out soulId))
        {
            switch (soulId)
            {
                case 1: //Mine
                    loots[0] = CraftMaterials.ironbar;
                    loots[1] = CraftMaterials.cloth;

                    //Soul
                    loots[2] = CraftMaterials.voids;
                    break;
                case 2: //Croft
                    loots[0] = CraftMaterials.silverbar;
                    loots[1] = CraftMaterials.fabric;

                    //Soul
                    loots[2] = CraftMaterials.wind;
                    break;
                case 3: //Crystal
                    loots[0] = CraftMaterials.goldbar;
                    loots[1] = CraftMaterials.hide;

                    //Soul
                    loots[2] = CraftMaterials.water;
                    break;
                case 4: //Flame
                    loots[0] = CraftMaterials.titaniumbar;
                    loots[1] = CraftMaterials.leather;

                    //Soul
                    loots[2] = CraftMaterials.fire;
                    break;

                default:
                    loots[0] = CraftMaterials.none;
                    loots[1] = CraftMaterials.none;
                    loots[2] = CraftMaterials.none;
                    break;
            }
        }
        else
        {
            loots[0] = CraftMaterials.none;
            loots[1] = CraftMaterials.none;
            loots[2] = CraftMaterials.none;
        }

    }

    /// <summary>
    /// Rolls one float in [0, 100) against the cumulative thresholds from Start, and r picks which
    /// of the two common materials a common drop uses. Rolls above jewelLoot drop nothing.
    /// </summary>
    public void MonsterDrop(Transform source, float value)
    {
        if (RoomManager.instance.isEndlessFortress)
            return;

        // Once a final boss drop has started, positions stay pinned to that boss.
        if (!final)
        {
            sourceObj = source;
            objPos = sourceObj.position;
        }

        float rand = UnityEngine.Random.Range(0f, 100f);
        int r = UnityEngine.Random.Range(0, 2);
        // Uses the same bands as the normal branch but draws random materials, since this scene's
        // loots table is empty.
        if (isDemonMarch)
        {
            if(rand < chance)
            {
                SpawnGold(value);
            }else if(rand >= chance && rand < normalLoot)
            {
                SpawnMarchItem(0); //Common
            }else if (rand >= normalLoot && rand < rubyLoot)
            {
                SpawnRuby();
            }else if (rand >= rubyLoot && rand < rareLoot)
            {
                SpawnMarchItem(1); //Unique (soul)
            }else if (rand >= rareLoot && rand < jewelLoot)
            {
                SpawnJewel();
            }else
            {
                return;
            }
        }
        else if (room.isChaos)
        {
            //Exemption for not loot the riffle
            if(value == 0)
            {
                return;
            }
            else
            {
                // Chaos rooms only ever drop gold; every other band gives nothing.
                if (rand < chance)
                {
                    SpawnGold(value);
                }
                else
                {
                    return;
                }
            }
        }
        else
        {
            if (rand < chance)
            {
                SpawnGold(value);
            }
            else if (rand >= chance && rand < normalLoot) //Common
            {
                //Material 1
                if(loots[0] != CraftMaterials.none)
                {
                    // loots[0] and loots[1] are always filled together, so checking slot 0 also
                    // covers slot r.
                    SpawnItem(loots[r], 0);
                }
            }
            else if (rand >= normalLoot && rand < rubyLoot)
            {
                SpawnRuby();
            }
            else if (rand >= rubyLoot && rand < rareLoot)
            {
                //Material 2
                if(loots[2] != CraftMaterials.none)
                {
                    SpawnItem(loots[2], 1);
                }
            }
            else if (rand >= rareLoot && rand < jewelLoot)
            {
                SpawnJewel();
            }
            else
            {
                return;
            }
        }
        
    }

    /// <summary>
    /// Sets both position fields before the coroutine starts, because the orbs read sourceObj while
    /// the gear and gold read objPos.
    /// </summary>
    public void TreasureDrop(Transform source)
    {
        sourceObj = source;
        objPos = sourceObj.position;

        StartCoroutine(TreasureDropSpawnSeq());
    }

    /// <summary>
    /// Final bosses get gear, a jewel and larger counts, and mini bosses the smaller counts; both
    /// flags are written together so the coroutine reads a consistent pair.
    /// </summary>
    public void BossDrop(Transform source, bool finalBoss)
    {
        if (RoomManager.instance.isEndlessFortress)
            return;

        sourceObj = source;
        objPos = sourceObj.position;
        miniBoss = !finalBoss;
        final = finalBoss;

        StartCoroutine(BossDropSpawnSeq());
    }

    void BossGoldSpawn()
    {
        // The int overload gives 0 to 99, so each call has an 80% chance of a gold pile based on
        // gm.averageGold.
        float rand = UnityEngine.Random.Range(0, 100);

        if(rand < 80)
        {
            SpawnGold(gm.averageGold);
        }
    }

    void BossItemSpawn(int lootIdx)//0=common,1=soul
    {
        float rand = UnityEngine.Random.Range(0, 100);

        //Common
        if(lootIdx == 0)
        {
            //Boss loot rate is bad, so let's increase it
            float rate = normalLoot - chance;
            // rate is the difficulty's own common share (10, 20 or 30), so each call has a 20%,
            // 40% or 60% chance.
            if(rand < rate * 2)
            {
                int r = UnityEngine.Random.Range(0, 2);
                SpawnItem(loots[r],0);
            }
            else
            {
                return;
            }
        }
        else
        {
            // The soul slot has no roll: any stage with a soul drops one on every call.
            if(loots[2] == CraftMaterials.none)
                return;

            SpawnItem(loots[2], 1);
        }
    }

    /// <summary>
    /// Always spawns one orb, then has a 50% chance of the other orb kind and 10% of a random third
    /// orb, followed by one gear and five gold piles, pausing 0.15 seconds between them.
    /// </summary>
    IEnumerator TreasureDropSpawnSeq()
    {
        //First spawn
        bool spawnRed; //To prevent from spawn red first

        //If first spawn is health, gonna spawn mana next
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            SpawnHealthOrb();
            spawnRed = true;
        }
        else
        {
            SpawnManaOrb();
            spawnRed = false;
        }

        yield return new WaitForSeconds(0.15f);

        //Second spawn
        if (UnityEngine.Random.Range(0,100) < 50)
        {
            // spawnRed true means health came first, so this picks mana, and the two orbs always
            // differ.
            if (spawnRed)
            {
                SpawnManaOrb();
            }
            else
            {
                SpawnHealthOrb();
            }
        }

        //Third spawn
        if (UnityEngine.Random.Range(0, 100) < 10) //10% chance
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                SpawnHealthOrb();
            }
            else
            {
                SpawnManaOrb();
            }
        }

        //Spawn gear
        int r = UnityEngine.Random.Range(1, 5); //1 ~ 4

        // Gives 10, 20, 30 or 40 with equal odds.
        int gearLevel = r * 10; //10 ~ 40
        if (gearLevel < 10)
            gearLevel = 10;
        if (gearLevel > 40)
            gearLevel = 40;

        r = UnityEngine.Random.Range(0, 4); //0 ~ 3
        // Casts the roll onto EquipmentType and lowercases its name for the id; only the weapon
        // part gets a random prefix, and the others keep "a".
        string gearPart = ((EquipmentType)r).ToString().ToLower();

        string gearChr = "a";

        if (gearPart == "weapon")
        {
            r = UnityEngine.Random.Range(0, 4);
            if (r == 0)
            {
                gearChr = "a";
            }
            else if (r == 1)
            {
                gearChr = "e";
            }
            else if (r == 2)
            {
                gearChr = "l";
            }
            else if (r == 3)
            {
                gearChr = "s";
            }
        }

        // On the int roll of 0 to 99, 90% of results give "_r" and 10% give "_e".
        float rarityRand = UnityEngine.Random.Range(0, 100);
        string rarityCode = "_r";
        if (rarityRand < 90)
        {
            rarityCode = "_r";
        }
        else
        {
            rarityCode = "_e";
        }

        // Example: prefix "e", level 20, part "weapon" and a rarity roll of 95 give "e20weapon_e".
        string gearId = gearChr + gearLevel + gearPart + rarityCode;

        Transform g = EZ_PoolManager.Spawn(gear, objPos, Quaternion.identity);
        g.GetComponent<DropItem>().SpawnItem(0, gearId);

        yield return new WaitForSeconds(0.15f);

        //Gold spawn
        for (int i = 0; i < 5; i++)
        {
            // The int range gives 5000 to 19999 per pile before the premium 1.3 factor.
            float amt = UnityEngine.Random.Range(5000, 20000);
            if (gm.premium)
                amt *= 1.3f;

            g = EZ_PoolManager.Spawn(gold, objPos, Quaternion.identity);
            g.GetComponent<DropItem>().Spawn(amt, 100);

            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Runs gear, gold, common items, soul and jewel in that order, then the doubleLoot and
    /// dailyBoost bonus rounds, and finally a ruby roll. In the main loops a wait follows every
    /// attempt, but in the bonus loops it follows only successful rolls.
    /// </summary>
    IEnumerator BossDropSpawnSeq()
    {
        //Gear
        if (!miniBoss)
            SpawnGear(RoomManager.instance.CurrentStageAverageLevel());

        //Gold - 5 ~ 10
        int dropAmt = miniBoss ? 5 : 10;
        for (int i = 0; i < dropAmt; i++)
        {
            BossGoldSpawn();
            yield return new WaitForSeconds(0.15f);
        }

        //Drop Item - 5 ~ 10
        dropAmt = (miniBoss) ? 5 : 10;
        for (int i = 0; i < dropAmt; i++)
        {
            BossItemSpawn(0);
            yield return new WaitForSeconds(0.15f);
        }

        //Drop soul fragment
        BossItemSpawn(1);
        yield return new WaitForSeconds(0.15f);

        //Jewel
        if (!miniBoss)
        {
            SpawnJewel();
            yield return new WaitForSeconds(0.15f);
        }

        // Each bonus slot is a 50% roll, so a final boss with doubleLoot adds on average three
        // gold attempts and three item attempts.
        if (GameManager.instance.doubleLoot)
        {
            dropAmt = (miniBoss) ? 3 : 6;
            for (int i = 0; i < dropAmt; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    BossGoldSpawn();
                    yield return new WaitForSeconds(0.15f);
                }
            }

            dropAmt = (miniBoss) ? 3 : 6;
            for (int i = 0; i < dropAmt; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    BossItemSpawn(0);
                    yield return new WaitForSeconds(0.15f);
                }
            }

            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                BossItemSpawn(1);
                yield return new WaitForSeconds(0.15f);
            }
        }
        // dailyBoost is checked separately from doubleLoot, so both bonus rounds can run in one
        // sequence.
        if (GameManager.instance.dailyBoost)
        {
            dropAmt = (miniBoss) ? 2 : 5;
            for (int i = 0; i < dropAmt; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    BossGoldSpawn();
                    yield return new WaitForSeconds(0.15f);
                }
            }

            dropAmt = (miniBoss) ? 2 : 5;
            for (int i = 0; i < dropAmt; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    BossItemSpawn(0);
                    yield return new WaitForSeconds(0.15f);
                }
            }

            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                BossItemSpawn(1);
                yield return new WaitForSeconds(0.15f);
            }
        }

        //Ruby
        float rubyChance = gm.premium ? 2 : 1;

        if (!miniBoss)
        {
            // For a final boss this makes the chance 3% normally and 6% with premium, against an
            // int roll of 0 to 99.
            rubyChance = rubyChance * 3;
        }

        if(UnityEngine.Random.Range(0, 100) < rubyChance)
        {
            SpawnRuby();
        }
    }

    /// <summary>
    /// Reads sourceObj's current position. The null check returns early when the prefab field is
    /// empty.
    /// </summary>
    void SpawnHealthOrb()
    {
        if (healthOrb == null)
            return;

        Transform h = EZ_PoolManager.Spawn(healthOrb, sourceObj.position, Quaternion.identity);
        h.GetComponent<DropItem>().Spawn(50, 0);
    }
    void SpawnManaOrb()
    {
        if (manaOrb == null)
            return;

        Transform m = EZ_PoolManager.Spawn(manaOrb, sourceObj.position, Quaternion.identity);
        m.GetComponent<DropItem>().Spawn(50, 0);
    }

    void SpawnGold(float value)
    {
        // Repeats the endless-fortress check so no path through here spawns gold there.
        if (RoomManager.instance.isEndlessFortress)
            return;

        if(gm.premium)
            value *= 1.3f;

        float goldMultiplier = UnityEngine.Random.Range(0.5f, 1.4f);
        // rate maps the multiplier onto 0 to 1 and is sent as a percentage. Example: value 100
        // with premium becomes 130, and a multiplier of 0.95 gives 123.5 gold with a rate of 0.5,
        // sent as 50.
        float rate = (goldMultiplier - 0.5f) / 0.9f;
        Transform g = EZ_PoolManager.Spawn(gold, objPos, Quaternion.identity);
        g.GetComponent<DropItem>().Spawn((value * goldMultiplier), rate * 100);
    }
    void SpawnRuby()
    {
        Transform r = EZ_PoolManager.Spawn(ruby, objPos, Quaternion.identity);
        r.GetComponent<DropItem>().Spawn(1, 100);
    }
    /// <summary>
    /// idx 0 wraps the material in the common pouch; any other idx uses the soul prefab from
    /// GetSoulObject, so id must then be a soul material.
    /// </summary>
    void SpawnItem(CraftMaterials id, int idx)//0=common,1=soul
    {
        if (RoomManager.instance.isEndlessFortress)
            return;

        if (id == CraftMaterials.none)
        {
            return;
        }

        //Common
        if (idx == 0)
        {
            Transform c = EZ_PoolManager.Spawn(commonPouch, objPos, Quaternion.identity);
            // The material's enum name becomes the item id handed to the pouch.
            c.GetComponent<DropItem>().SpawnItem(1, id.ToString());
        }
        else
        {
            //Get soul - 1
            Transform c = EZ_PoolManager.Spawn(GetSoulObject(id), objPos, Quaternion.identity);
            c.GetComponent<DropItem>().SpawnItem(1, id.ToString());
        }
    }
    /// <summary>
    /// Builds an id such as "jewel_protection_r": three types with equal odds, then 60%, 35% and 5%
    /// for the "_c", "_r" and "_e" suffixes.
    /// </summary>
    void SpawnJewel()
    {
        string jewelName = "jewel_";

        //Get jewel type
        int type = UnityEngine.Random.Range(0, 3);
        if (type == 0)
        {
            //Courage
            jewelName += "courage";
        }
        else if (type == 1)
        {
            //Protection
            jewelName += "protection";
        }
        else
        {
            //Endurance
            jewelName += "endurance";
        }

        //Get rarity
        int rarity;
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand >= 0 && rand < 60)
        {
            rarity = 1;
        }
        else if (rand >= 60 && rand < 95)
        {
            rarity = 2;
        }
        else
        {
            rarity = 3;
        }

        if (rarity == 1)
        {
            jewelName += "_c";
        }
        else if (rarity == 2)
        {
            jewelName += "_r";
        }
        else
        {
            jewelName += "_e";
        }

        Transform j = EZ_PoolManager.Spawn(jewels, objPos, Quaternion.identity);
        j.GetComponent<DropItem>().SpawnItem(1, jewelName);
    }
    /// <summary>
    /// The gear level comes from soulId times ten, clamped to 10 to 40, so a scene name starting
    /// with "3" gives 30 and an unparsed name gives 10.
    /// </summary>
    void SpawnGear(int level)
    {
        if (RoomManager.instance.isEndlessFortress)
            return;

        // Skips the gear whenever InventoryManager reports that equipment is full.
        if (InventoryManager.instance.equipmentFull)
            return;

        int gearLevel = soulId * 10;
        if (gearLevel < 10)
            gearLevel = 10;
        if (gearLevel > 40)
            gearLevel = 40;

        int r = UnityEngine.Random.Range(0, 4); //0 ~ 3
        string gearPart = ((EquipmentType)r).ToString().ToLower();

        string gearChr = "a";

        if (gearPart == "weapon")
        {
            r = UnityEngine.Random.Range(0, 4);
            if (r == 0)
            {
                gearChr = "a";
            }
            else if (r == 1)
            {
                gearChr = "e";
            }
            else if (r == 2)
            {
                gearChr = "l";
            }
            else if (r == 3)
            {
                gearChr = "s";
            }
        }

        float rarityRand = UnityEngine.Random.Range(0f, 100f);
        string rarityCode = "_c";

        // Boss rush gives 90% "_c", 9.9% "_r" and 0.1% "_e" on a float roll; elsewhere it is 95%
        // "_c" and 5% "_r".
        if (RoomManager.instance.isBossRush)
        {
            if (rarityRand < 90)
            {
                rarityCode = "_c";
            }
            else if (rarityRand >= 90 && rarityRand < 99.9f)
            {
                rarityCode = "_r";
            }
            else
            {
                rarityCode = "_e";
            }
        }
        else
        {
            if (rarityRand < 95)
            {
                rarityCode = "_c";
            }
            else
            {
                rarityCode = "_r";
            }
        }   

        string gearId = gearChr + gearLevel + gearPart + rarityCode;

        Transform g = EZ_PoolManager.Spawn(gear, objPos, Quaternion.identity);
        g.GetComponent<DropItem>().SpawnItem(0, gearId);
    }
    /// <summary>
    /// This returns null when the material is not a soul. Callers must check for that before
    /// spawning.
    /// </summary>
    Transform GetSoulObject(CraftMaterials soul)
    {
        Transform s;

        // Maps each of the four soul materials that Start can place in loots[2] to its own prefab
        // field.
        switch (soul)
        {
            case CraftMaterials.voids:
                s = voidSoul;
                break;
            case CraftMaterials.wind:
                s = galeSoul;
                break;
            case CraftMaterials.water:
                s = glacialSoul;
                break;
            case CraftMaterials.fire:
                s = infernoSoul;
                break;
            default:
                s = null;
                break;
        }

        return s;
    }

    /// <summary>
    /// Spawns two units above the source, with neither objPos nor the endless-fortress check
    /// involved; value goes straight to the orb.
    /// </summary>
    public void LifeOrbDrop(Transform source, float value)
    {
        Transform s = EZ_PoolManager.Spawn(lifeOrb, source.position + Vector3.up * 2, Quaternion.identity);
        s.GetComponent<DropItem>().Spawn(value, 0);
    }

    /// <summary>
    /// Draws from the random material pools of all stages rather than this scene's loots table.
    /// </summary>
    void SpawnMarchItem(int type)
    {
        if (RoomManager.instance.isEndlessFortress)
            return;

        //Get random mats
        //0 = common, 1 = soul

        CraftMaterials mat = type == 0 ? GetRandomCommonDrop() : GetRandomSoulDrop();

        if(mat == CraftMaterials.none)
        {
            return;
        }

        try
        {
            // The soul pouch is the prefab of the random soul in mat. A null prefab is absorbed by
            // the empty catch.
            Transform c = EZ_PoolManager.Spawn(type == 0 ? commonPouch : GetSoulObject(mat), objPos, Quaternion.identity);
            c.GetComponent<DropItem>().SpawnItem(1, mat.ToString());
        }
        catch { }
    }

    CraftMaterials GetRandomCommonDrop()
    {
        CraftMaterials result = CraftMaterials.none;

        // All eight values 0 to 7 have a case, so this never returns none, and each material has a
        // 12.5% chance.
        int rand = UnityEngine.Random.Range(0, 8);

        switch (rand)
        {
            case 0:
                result = CraftMaterials.cloth;
                break;
            case 1:
                result = CraftMaterials.fabric;
                break;
            case 2:
                result = CraftMaterials.hide;
                break;
            case 3:
                result = CraftMaterials.leather;
                break;
            case 4:
                result = CraftMaterials.ironbar;
                break;
            case 5:
                result = CraftMaterials.silverbar;
                break;
            case 6:
                result = CraftMaterials.goldbar;
                break;

            case 7:
                result = CraftMaterials.titaniumbar;
                break;
        }

        return result;
    }

    CraftMaterials GetRandomSoulDrop()
    {
        CraftMaterials result = CraftMaterials.none;

        // Four souls with equal 25% odds, and every possible roll is covered.
        int rand = UnityEngine.Random.Range(0, 4);

        switch (rand)
        {
            case 0:
                result = CraftMaterials.voids;
                break;
            case 1:
                result = CraftMaterials.wind;
                break;
            case 2:
                result = CraftMaterials.water;
                break;
            case 3:
                result = CraftMaterials.fire;
                break;
        }

        return result;
    }

    /// <summary>
    /// Only objPos is set here; the sourceObj parameter hides the field, which keeps its earlier
    /// value.
    /// </summary>
    public void TreasureBossDrop(float _gold, int _ruby, Transform sourceObj)
    {
        objPos = sourceObj.position;

        // Premium scales the amount before the coroutine applies its ±10% spread.
        if (gm.premium)
            _gold *= 1.3f;

        StartCoroutine(TreasureDrop(_gold, _ruby));
    }

    /// <summary>
    /// Overload of the public TreasureDrop, run as the coroutine for TreasureBossDrop. It waits for
    /// the end of the frame, spawns one gold pile worth 90% to 110% of _gold, then gives each of
    /// the _ruby trials a 15% ruby chance, so 10 trials average 1.5 rubies.
    /// </summary>
    IEnumerator TreasureDrop(float _gold, int _ruby)
    {
        //First wait
        yield return new WaitForEndOfFrame();

        //First spawn -- gold
        float gld = UnityEngine.Random.Range(0.9f, 1.1f) * _gold;

        Transform g = EZ_PoolManager.Spawn(gold, objPos, Quaternion.identity);
        g.GetComponent<DropItem>().Spawn(gld, 100);

        yield return new WaitForSeconds(0.15f);

        for (int i = 0; i < _ruby; i++)
        {
            if(UnityEngine.Random.Range(0, 100) < 15)
            {
                Transform r = EZ_PoolManager.Spawn(ruby, objPos, Quaternion.identity);
                r.GetComponent<DropItem>().Spawn(1, 100);

                yield return new WaitForSeconds(0.15f);
            }
        }
    }

}
