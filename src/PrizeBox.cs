/*
 * Runs a timed prize box screen: it shows the countdown from the shared TimedRewards timer, lets
 * the player shorten it by watching ads or spending rubies, and rolls a randomized reward bundle.
 * Timer events arrive through static callbacks that are subscribed in OnEnable and set canClaim,
 * while the AdCheck coroutine ticks once a second to decide what the single claim button does.
 * ClaimReward uses that one button for two jobs, ad advance or real claim, depending on canClaim.
 * BuildRewards fills GetItemNotification with items from the Get* helpers, which share Rand,
 * GetProgressIndex and the scratch fields below, and then shows them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NiobiumStudios;

public class PrizeBox : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the most recently awoken box without holding a
    /// reference.
    /// </summary>
    public static PrizeBox instance;
    public GameObject prizeBoxWindow;

    public UIButton buttonClaim;
    public UILabel textInfo;
    public GameObject readyNotif;
    public GameObject adsReadyNotif;
    /// <summary>
    /// Number of one-second AdCheck ticks, counted only while an ad is ready and the box is
    /// connected, before the ad advance becomes available again.
    /// </summary>
    public int adsInterval;
    /// <summary>
    /// Countdown of remaining ticks toward canAdvance; it is reset to adsInterval after each ad
    /// advance.
    /// </summary>
    private int interval;
    private UILabel claimTxt;
    /// <summary>
    /// Set by the timer's onCanClaim event and cleared on claim; while true the button claims
    /// instead of advancing.
    /// </summary>
    private bool canClaim;
    /// <summary>
    /// Becomes true when interval runs out, and is persisted as the "adBoxReady" pref so a restart
    /// begins with only one tick left.
    /// </summary>
    private bool canAdvance;

    public bool adsReady;
    /// <summary>
    /// Written through SetConnectionStatus from the timer's initialize callback; Update and AdCheck
    /// show nothing useful until it is true.
    /// </summary>
    public bool connected;

    private GetItemNotification notif;
    private InventoryManager im;

    [Header("Insta unlock")]
    public GameObject instantBtn;
    public UILabel instantRubyCost;
    /// <summary>
    /// Recomputed every Update frame from the remaining minutes; InstantUnlock checks whatever
    /// value was set last.
    /// </summary>
    private int rubyCost;

    public GameObject rewardInfo;

    /// <summary>
    /// tier, amount, itemId and itemName are scratch values overwritten by each reward helper call,
    /// so they only hold the most recent roll.
    /// </summary>
    private int tier;
    private int amount;
    private string itemId;
    private string itemName;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The button's label is taken to be its first child; claimTxt is used by AdCheck,
        // OnCanClaim and ClaimReward, so Start must run before them.
        claimTxt = buttonClaim.transform.GetChild(0).GetComponent<UILabel>();
        // A saved ready flag means the wait had finished last session, so one tick is enough to
        // set canAdvance again.
        interval = PlayerPrefs.GetInt("adBoxReady") == 1 ? 1 : adsInterval;

        notif = GetItemNotification.instance;
        im = InventoryManager.instance;

        // Keeps a stored value within adsInterval; for example, with adsInterval 0 the restored 1
        // becomes 0.
        if(interval > adsInterval) {
            interval = adsInterval;
        }
        StartCoroutine(AdCheck());
    }

    /// <summary>
    /// Polls once a second for as long as the component runs. When a claim is pending it only keeps
    /// the button enabled; otherwise it either offers the ad advance or counts interval down.
    /// </summary>
    private IEnumerator AdCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            adsReady = AdManager.instance.IsReady();

            if (!canClaim)
            {
                if (adsReady && connected)
                {
                    if (canAdvance)
                    {
                        if (!adsReadyNotif.activeSelf)
                            adsReadyNotif.SetActive(true);

                        claimTxt.text = "Advance 1 Hour (Ads)";
                        buttonClaim.isEnabled = true;
                    }
                    else
                    {
                        claimTxt.text = "Ads not ready";
                        // Counts down only on ticks where an ad is ready and the box is connected,
                        // so time offline does not shorten the wait. Example: adsInterval 30 needs
                        // thirty such ticks before canAdvance is set.
                        interval--;

                        if(interval <= 0)
                        {
                            canAdvance = true;
                            // Saved so the ready state survives a restart; Start reads it back.
                            PlayerPrefs.SetInt("adBoxReady", 1);
                        }

                        if (adsReadyNotif.activeSelf)
                            adsReadyNotif.SetActive(false);

                        buttonClaim.isEnabled = false;
                    }
                }
                else
                {
                    if (adsReadyNotif.activeSelf)
                        adsReadyNotif.SetActive(false);

                    claimTxt.text = "Ads unavailable. Check connection or come again tomorrow.";
                    buttonClaim.isEnabled = false;
                }
            }
            else
            {
                buttonClaim.isEnabled = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (connected)
        {
            // While a claim is pending the countdown text and the instant-unlock button are
            // hidden.
            if (canClaim)
            {
                textInfo.text = "Ready to Claim!";
                if (instantBtn.activeSelf)
                    instantBtn.SetActive(false);
                return;
            }
                

            var time = DailyRewardsCore<TimedRewards>.instance.timer;

            if(time.TotalSeconds > 0)
            {
                // Uses the Hours, Minutes and Seconds components of the TimeSpan; whole days are
                // not shown.
                textInfo.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
                // Example: 25.5 minutes left gives floor(2.55) + 1 = 3 rubies.
                rubyCost = RubyInstantCost((float)time.TotalMinutes);
                instantRubyCost.text = rubyCost.ToString();
            }
        }
        else
        {
            textInfo.text = "can't connect to server";
        }
    }

    /// <summary>
    /// Subscriptions are to static events, so they are paired with OnDisable; otherwise a disabled
    /// or destroyed box would still receive callbacks.
    /// </summary>
    void OnEnable()
    {
        TimedRewards.onClaimPrize += OnClaimPrizeTimedRewards;
        TimedRewards.onCanClaim += OnCanClaim;
        DailyRewardsCore<TimedRewards>.onInitialize += OnInitialize;
    }

    void OnDisable()
    {
        TimedRewards.onClaimPrize -= OnClaimPrizeTimedRewards;
        TimedRewards.onCanClaim -= OnCanClaim;
        DailyRewardsCore<TimedRewards>.onInitialize -= OnInitialize;
    }

    // The box's clock reports here whether it reached its server.
    void OnInitialize(bool error, string errorMessage)
    {
        SetConnectionStatus(!error);
    }

    /// <summary>
    /// Fired by the timer when the prize becomes claimable; it switches the button from ad mode to
    /// claim mode.
    /// </summary>
    void OnCanClaim()
    {
        canClaim = true;
        claimTxt.text = "Claim";
        buttonClaim.isEnabled = true;
        readyNotif.SetActive(true);
    }

    public void OnClaimPrizeTimedRewards(int index)
    {

    }
    
    /// <summary>
    /// Passes 1 to the shared timer's ReduceTimer; InstantUnlock uses the same call with 6.
    /// </summary>
    public void AdvanceOneHour()
    {
        NiobiumStudios.DailyRewardsCore<NiobiumStudios.TimedRewards>.instance.ReduceTimer(1f);
    }

    /// <summary>
    /// Before the timer finishes, the button means "advance by ad": the countdown is reset and the
    /// persisted flag is cleared before the ad is requested, so a fresh wait starts whatever the ad
    /// call does. After the timer finishes, it claims the prize.
    /// </summary>
    public void ClaimReward()
    {
        if (!canClaim)
        {
            buttonClaim.isEnabled = false;
            adsReadyNotif.SetActive(false);

            canAdvance = false;
            interval = adsInterval;
            PlayerPrefs.SetInt("adBoxReady", 0);

            AdManager.instance.AdvanceOneHour();
        }
        else
        {
            // Claims reward index 0, then returns the button to its ad-advance text and shows the
            // instant-unlock button again for the next cycle.
            NiobiumStudios.DailyRewardsCore<NiobiumStudios.TimedRewards>.instance.ClaimReward(0);
            canClaim = false;

            readyNotif.SetActive(false);
            instantBtn.SetActive(true);
            claimTxt.text = "Advance 1 Hour (Ads)";

            // Turns the camera to the box and closes the window.
            MouseOrbit.instance.GoToPrizeBox();
            prizeBoxWindow.SetActive(false);
        }
    }

    /// <summary>
    /// The singletons are fetched again if missing, so this works even when it is called before
    /// Start has run.
    /// </summary>
    public void BuildRewards()
    {
        if (!notif)
            notif = GetItemNotification.instance;

        if (!im)
            im = InventoryManager.instance;

        int extraItems = 0;
        // Guaranteed part of every bundle: Random.Range with ints excludes the maximum, so 4 to 10
        // rubies and 4000 to 7999 gold times the character level.
        notif.AddItem("ruby", "Ruby", Random.Range(4, 11), ItemCategory.consume);
        notif.AddItem("gold", "Gold", Random.Range(4000, 8000) * MainMenu.instance.charRef.level, ItemCategory.consume);
        // Rand yields a whole number from 0 to 99, so "< 3f" is a 3% chance; the bonus costume and
        // shard count as extras.
        if (Rand() < 3f)
        {
            GetCostume();
            extraItems++;
        }
        if (Rand() < 5f)
        {
            GetRelicShard();
            extraItems++;
        }

        // Five slots plus four independent bonus chances give 5 to 9 slots in total.
        int total = 5;

        if (Rand() < 40f)
        {
            total++;
        }
        if (Rand() < 30f)
        {
            total++;
        }
        if (Rand() < 20f)
        {
            total++;
        }
        if (Rand() < 20f)
        {
            total++;
        }

        // The guaranteed extras use up slots. Example: two bonus rolls succeed (total 7) and a
        // shard was won, so the loop rolls 6 more items.
        total = total - extraItems;

        for (int i = 0; i < total; i++)
        {
            // Bands on 0 to 99: 0 costume, 1 to 3 shard, 4 to 7 soul material, 8 to 10 top-tier
            // gem, 12 to 14 epic jewel, 15 to 17 ruby. Roll 11 matches no band and, like 18 to 99,
            // goes to common rewards.
            float roll = Rand();
            if (roll >= 0f && roll < 1f)
            {
                GetCostume();
            }
            else if (roll >= 1f && roll < 4f)
            {
                GetRelicShard();
            }
            else if(roll >= 4f && roll < 8f) 
            {
                GetSoulSpecial();
            }
            else if(roll >= 8f && roll < 11f)
            {
                GetSapphire(2);
            }
            else if (roll >= 12f && roll < 15f)
            {
                GetEpicJewel();
            }
            else if (roll >= 15f && roll < 18f)
            {
                GetRuby();
            }
            else
            {
                GetCommonRewards();
            }
        }

        notif.Show(true);
    }

    /// <summary>
    /// Common table on 0 to 99: 0 to 4 rare gear, 5 to 14 common gear, 35 to 54 materials, 55 to 59
    /// mid gem, 65 to 79 potions, 80 to 89 low gem. Rolls 15 to 34, 60 to 64 and 90 to 99 fall
    /// through to gold, 35% in all.
    /// </summary>
    void GetCommonRewards()
    {
        float roll = Rand();

        if (roll >= 0f && roll < 5f)
        {
            GetGear(Rarity.rare);
        }
        else if (roll >= 5f && roll < 15f)
        {
            GetGear(Rarity.common);
        }
        else if (roll >= 35f && roll < 55f)
        {
            GetMaterials();
        }
        else if (roll >= 55f && roll < 60f)
        {
            GetSapphire(1);
        }
        else if (roll >= 65f && roll < 80f)
        {
            GetConsumables();
        }
        else if (roll >= 80f && roll < 90f)
        {
            GetSapphire(0);
        }
        else
        {
            GetGold();
        }
    }

    /// <summary>
    /// Maps stage progress into regions of eleven stages: for example progress 25 gives 3. Any
    /// value below 11, negatives included, gives 1 and anything from 33 up gives 4.
    /// </summary>
    int GetProgressIndex()
    {
        var gdm = GameDataManager.instance;
        int progress = gdm.GetStageProgress();

        int index = 1;

        if (progress < 11)
        {
            index = 1; //voids
        }
        else if (progress >= 11 && progress < 22)
        {
            index = 2; //wind
        }
        else if (progress >= 22 && progress < 33)
        {
            index = 3; //water
        }
        else
        {
            index = 4; //fire
        }

        return index;
    }

    /// <summary>
    /// Builds a label such as "Casual (Edna)". An id outside 1 to 7 leaves the first part empty and
    /// an unlisted character leaves the suffix empty.
    /// </summary>
    string GetCostumeName(string character, int id)
    {
        string part1 = string.Empty;
        string part2 = string.Empty;

        switch (id)
        {
            case 1:
                part1 = "Christmas";
                break;
            case 2:
                part1 = "Brave Knight";
                break;
            case 3:
                part1 = "LNY";
                break;
            case 4:
                part1 = "Casual";
                break;
            case 5:
                part1 = "Elysian";
                break;
            case 6:
                part1 = "Flame Wyvern";
                break;
            case 7:
                part1 = "Void Wyvern";
                break;
        }

        switch (character)
        {
            case "alaster":
                part2 += " (Alaster)";
                break;
            case "edna":
                part2 += " (Edna)";
                break;
            case "louisa":
                part2 += " (Louisa)";
                break;
            case "soul":
                part2 += " (Zerav)";
                break;
        }

        return part1 + part2;
    }

    /// <summary>
    /// Picks a costume the player does not yet own, with a pref value other than 1. It prefers the
    /// current character and otherwise takes any character's unowned costume; when every one is
    /// owned, rubies are given instead.
    /// </summary>
    void GetCostume()
    {
        List<string> allCos = new List<string>();

        // Prefs will save as costume_alaster_1
        for (int i = 1; i <= 7; i++)
        {
            string id = "costume_alaster_" + i;
            if (PlayerPrefs.GetInt(id) != 1)
                allCos.Add(id);
        }

        for (int i = 1; i <= 7; i++)
        {
            string id = "costume_edna_" + i;
            if (PlayerPrefs.GetInt(id) != 1)
                allCos.Add(id);
        }

        for (int i = 1; i <= 7; i++)
        {
            string id = "costume_louisa_" + i;
            if (PlayerPrefs.GetInt(id) != 1)
                allCos.Add(id);
        }

        for (int i = 1; i <= 7; i++)
        {
            string id = "costume_soul_" + i;
            if (PlayerPrefs.GetInt(id) != 1)
                allCos.Add(id);
        }

        // get prizebox as curent player
        string charName = MainMenu.instance.charRef.character.ToString().ToLower();
        // Ids 1 to 7 still unowned for the current character; the character name comes from the
        // enum's lowercased ToString so it matches the key format.
        List<int> cosIds = new List<int>();
        // find a costume id in random

        for (int i = 1; i <= 7; i++)
        {
            string id = "costume_" + charName + "_" + i;
            if (PlayerPrefs.GetInt(id) != 1)
                cosIds.Add(i);
        }

        if(cosIds.Count >= 1)
        {
            int rand = cosIds[Random.Range(0, cosIds.Count)];
            string id = "costume_" + charName + "_" + rand;

            // Ownership is written to prefs at roll time, before the notification is shown.
            PlayerPrefs.SetInt(id, 1);
            
            notif.AddItem("costume", GetCostumeName(charName, rand), 1, ItemCategory.material);
        }
        else if(allCos.Count >= 1)
        {
            string id = allCos[Random.Range(0, allCos.Count)];
            // A key such as "costume_edna_3" splits into ["costume", "edna", "3"], giving the
            // character and the numeric id.
            string[] ids = id.Split('_');

            charName = ids[1];
            int rand = int.Parse(ids[2]);

            PlayerPrefs.SetInt(id, 1);
            notif.AddItem("costume", GetCostumeName(charName, rand), 1, ItemCategory.material);
        }
        else
        {
            GetRuby();
        }
    }

    /// <summary>
    /// Count starts at 1 with five independent bonus chances, so 1 to 6 shards. The whole count
    /// goes to one kind, A or W, at 50/50, so only one of the two AddItem calls fires.
    /// </summary>
    void GetRelicShard()
    {
        int totalShard = 1;

        if (Rand() < 50f)
        {
            totalShard += 1;
        }
        if (Rand() < 40f)
        {
            totalShard += 1;
        }
        if (Rand() < 30f)
        {
            totalShard += 1;
        }
        if (Rand() < 20f)
        {
            totalShard += 1;
        }
        if (Rand() < 10f)
        {
            totalShard += 1;
        }

        int totalA = 0;
        int totalW = 0;
        int r = Random.Range(0, 2);
        if (r == 0)
        {
            totalA += totalShard;
        }
        else
        {
            totalW += totalShard;
        }

        if (totalA > 0)
        {
            notif.AddItem("relic_frag_a", "M.Shard (A)", totalA, ItemCategory.material);
        }

        if (totalW > 0)
        {
            notif.AddItem("relic_frag_w", "M.Shard (W)", totalW, ItemCategory.material);
        }     
    }

    void GetGear(Rarity rar)
    {
        int prog = GetProgressIndex();

        // GetProgressIndex returns 1 to 4, so the level lies between the clamp bounds of 10 and
        // 40.
        int lvl = prog * 10;
        if (lvl < 10)
            lvl = 10;
        if (lvl > 40)
            lvl = 40;

        int r;

        r = Random.Range(0, 4);
        // Converts one of the first four EquipmentType values to a lowercased name that forms part
        // of the item key.
        string part = ((EquipmentType)r).ToString().ToLower();

        // Only weapons get a random prefix from four letters; every other part uses "a".
        string e = "a";
        if(part == "weapon")
        {
            r = Random.Range(0, 4);
            if(r == 0)
            {
                e = "a";
            }
            else if(r == 1)
            {
                e = "e";
            }
            else if (r == 2)
            {
                e = "l";
            }
            else if (r == 3)
            {
                e = "s";
            }
        }

        string rarity = "_c";
        switch (rar)
        {
            case Rarity.common:
                rarity = "_c";
                break;
            case Rarity.rare:
                rarity = "_r";
                break;
            case Rarity.epic:
                rarity = "_e";
                break;
        }

        // Example: prefix "l", level 20, part "weapon" and rare rarity give the key "l20weapon_r",
        // which must exist in equipDatabase.
        string key = e + lvl + part + rarity;
        itemName = im.equipDatabase.GetItem(key).m_name;
        notif.AddItem(key, itemName, 1, ItemCategory.equip);
    }

    /// <summary>
    /// Count is 1 to 4; tier 0 doubles it to 2 to 8. GetUpgrader gets tier + 1, so tiers 0, 1 and 2
    /// map to dull, shining and radiant gems.
    /// </summary>
    void GetSapphire(int tier)
    {
        int count = 1;

        if (Rand() < 40f)
        {
            count += 1;
        }
        if (Rand() < 30f)
        {
            count += 1;
        }
        if (Rand() < 15f)
        {
            count += 1;
        }

        if(tier == 0)
        {
            count *= 2;
        }

        itemId = GetUpgrader(tier + 1);
        itemName = im.materialDatabase.GetItem(itemId).m_name;
        notif.AddItem(itemId, itemName, count, ItemCategory.material);
    }

    /// <summary>
    /// Gives 2 to 5 epic jewels of one of three kinds, as a key such as "jewel_courage_e".
    /// </summary>
    void GetEpicJewel()
    {
        int epicJewels = 2;
        if (Rand() < 40f)
        {
            epicJewels += 1;
        }
        if (Rand() < 20f)
        {
            epicJewels += 1;
        }
        if (Rand() < 15f)
        {
            epicJewels += 1;
        }

        string key = "jewel_";
        int k = Random.Range(0, 3);
        if (k == 0)
        {
            key += "courage";
        }
        else if (k == 1)
        {
            key += "protection";
        }
        else
        {
            key += "endurance";
        }
        key += "_e";

        notif.AddItem(key, im.materialDatabase.GetItem(key).m_name, epicJewels, ItemCategory.material);
    }

    /// <summary>
    /// Base 5 to 10 plus nine optional rolls of 5 to 10 each, with falling odds, so totals range
    /// from 5 to 100.
    /// </summary>
    void GetRuby()
    {
        int rand = Random.Range(5, 11);

        if (Rand() < 60f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 50f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 40f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 30f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 20f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 10f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 10f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 5f)
        {
            rand += Random.Range(5, 11);
        }

        if (Rand() < 2.5f)
        {
            rand += Random.Range(5, 11);
        }

        notif.AddItem("ruby", "Ruby", rand, ItemCategory.consume);
    }

    /// <summary>
    /// 10000 plus up to nine further 10000s, so 10000 to 100000. Unlike the guaranteed gold in
    /// BuildRewards, it does not scale with level.
    /// </summary>
    void GetGold()
    {
        int r = 10000;

        if (Rand() < 60f)
        {
            r += 10000;
        }

        if (Rand() < 50f)
        {
            r += 10000;
        }

        if (Rand() < 40f)
        {
            r += 10000;
        }

        if (Rand() < 30f)
        {
            r += 10000;
        }

        if (Rand() < 20f)
        {
            r += 10000;
        }

        if (Rand() < 15f)
        {
            r += 10000;
        }

        if (Rand() < 10f)
        {
            r += 10000;
        }

        if (Rand() < 5f)
        {
            r += 10000;
        }

        if (Rand() < 2.5f)
        {
            r += 10000;
        }

        notif.AddItem("gold", "Gold", r, ItemCategory.consume);
    }

    void GetMaterials()
    {
        int progress = GetProgressIndex();
        // Each region offers a bar and a cloth-type material; an index outside 1 to 4 gives none
        // for both.
        CraftMaterials[] items = new CraftMaterials[2];
        switch (progress)
        {
            // voids
            case 1:
                items[0] = CraftMaterials.ironbar;
                items[1] = CraftMaterials.cloth;
                break;
            // wind
            case 2:
                items[0] = CraftMaterials.silverbar;
                items[1] = CraftMaterials.fabric;
                break;
            // water
            case 3:
                items[0] = CraftMaterials.goldbar;
                items[1] = CraftMaterials.hide;
                break;
            // fire
            case 4:
                items[0] = CraftMaterials.titaniumbar;
                items[1] = CraftMaterials.leather;
                break;
            default:
                items[0] = CraftMaterials.none;
                items[1] = CraftMaterials.none;
                break;
        }

        // 3 to 5 base plus three optional +3 bonuses, so 3 to 14 of one of the two materials,
        // looked up by its enum name.
        int count = Random.Range(3, 6);

        if (Rand() < 50f)
        {
            count += 3;
        }

        if (Rand() < 30f)
        {
            count += 3;
        }

        if (Rand() < 10f)
        {
            count += 3;
        }

        int rand = Random.Range(0, 2);
        itemId = items[rand].ToString();
        itemName = im.materialDatabase.GetItem(itemId).m_name;
        notif.AddItem(itemId, itemName, count, ItemCategory.material);
    }

    /// <summary>
    /// Gives the region's soul material in amounts of 15, 20 or 25, stored in the amount field.
    /// </summary>
    void GetSoulSpecial()
    {
        int progress = GetProgressIndex();
        CraftMaterials spec;

        switch (progress)
        {
            case 1:
                spec = CraftMaterials.voids;
                break;
            case 2:
                spec = CraftMaterials.wind;
                break;
            case 3:
                spec = CraftMaterials.water;
                break;
            case 4:
                spec = CraftMaterials.fire;
                break;
            default:
                spec = CraftMaterials.none;
                break;
        }

        amount = 15;
        if(Rand() < 50f)
        {
            amount += 5;
        }

        if(Rand() < 25f)
        {
            amount += 5;
        }

        int r = Random.Range(0, 2);
        itemId = spec.ToString();
        itemName = im.materialDatabase.GetItem(itemId).m_name;
        notif.AddItem(itemId, itemName, amount, ItemCategory.material);
    }

    void GetConsumables()
    {
        // GetRandomTier only returns 2 or 3, so consumables are always mid or max potions.
        tier = GetRandomTier();

        itemId = GetPotion(tier);
        itemName = im.consumeDatabase.GetItem(itemId).m_name;

        // A local that hides the amount field; 1 to 5 potions.
        int amount = 1;

        if (Rand() < 40f)
        {
            amount += 1;
        }

        if (Rand() < 30f)
        {
            amount += 1;
        }

        if (Rand() < 20f)
        {
            amount += 1;
        }

        if (Rand() < 10f)
        {
            amount += 1;
        }

        notif.AddItem(itemId, itemName, amount, ItemCategory.consume);
    }

    void OldBox()
    {
    }

    /// <summary>
    /// Each tier has a pair, chosen 50/50; a tier outside 1 to 3 returns an empty id.
    /// </summary>
    string GetPotion(int tier)
    {
        string s = string.Empty;
        var rInt = Random.Range(0, 2);
        var hp = rInt == 0;

        switch (tier)
        {
            case 1:
                s = hp ? "meat" : "apple";
                break;
            case 2:
                s = hp ? "medred" : "medblue";
                break;
            case 3:
                s = hp ? "maxred" : "maxblue";
                break;
            default:
                break;
        }

        return s;
    }

    /// <summary>
    /// Tier 1 to 3 maps to an upgrader gem id; any other value returns an empty id.
    /// </summary>
    string GetUpgrader(int tier)
    {
        string s = string.Empty;

        switch (tier)
        {
            case 1:
                s = "dull_gem";
                break;
            case 2:
                s = "shining_gem";
                break;
            case 3:
                s = "radiant_gem";
                break;
            default:
                break;
        }

        return s;
    }

    /// <summary>
    /// Values 0 to 39 of 0 to 99 give tier 3 (40%) and the rest tier 2.
    /// </summary>
    int GetRandomTier()
    {
        int u = Random.Range(0, 100);
        return u < 40 ? 3 : 2;
    }

    /// <summary>
    /// Tiers 1 to 3 give 3 to 5; other tiers give 0.
    /// </summary>
    int GetAmount(int tier)
    {
        int a = 0;

        switch (tier)
        {
            case 1:
                a = Random.Range(3, 6);
                break;
            case 2:
                a = Random.Range(3, 6);
                break;
            case 3:
                a = Random.Range(3, 6);
                break;
            default:
                break;
        }

        return a;
    }

    /// <summary>
    /// The int overload of Random.Range is used, so the result is a whole number from 0 to 99. A
    /// threshold like 2.5f therefore accepts 0, 1 and 2, which is 3%.
    /// </summary>
    float Rand()
    {
        return Random.Range(0, 100);        
    }

    /// <summary>
    /// Set connection status
    /// </summary>
    public void SetConnectionStatus(bool con)
    {
        connected = con;
    }

    /// <summary>
    /// Uses the cost from the latest Update. Only when CanSpendRuby accepts it are the prize list
    /// closed and 6 passed to ReduceTimer.
    /// </summary>
    public void InstantUnlock()
    {
        if (MainMenu.instance.CanSpendRuby(rubyCost))
        {
            MainMenu.instance.ClosePrizeList();
            NiobiumStudios.DailyRewardsCore<NiobiumStudios.TimedRewards>.instance.ReduceTimer(6f);
            MainMenu.instance.PlaySpendMoneyClip();
        }
    }

    /// <summary>
    /// One ruby per started ten minutes of remaining time, with at least 1.
    /// </summary>
    int RubyInstantCost(float minute)
    {
        return Mathf.FloorToInt(minute / 10) + 1;
    }
}
