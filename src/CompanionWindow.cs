/*
 * Runs the companion menu. A selector browses positions 0 to 3 (none, fox, golem, fairy), can
 * unlock a pet for 150 rubies, and stores the choice under "selectedPet"; a stats panel shows the
 * chosen pet's level, experience, hunger and skill values. The string selected is the shared
 * state: empty means no companion, and every stats, feeding and saving method switches on it.
 * GetCommonGuiRef finds the widget references on first use and must run before any label or
 * selector widget is touched. Feeding spends one candy, raises the pet's hunger and experience,
 * then copies the pet's values into GameDataManager and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompanionWindow : MonoBehaviour
{
    [Header("Companion 3Ds")]
    public PetStatus fox;
    public PetStatus fairy;
    public PetStatus golem;

    [Header("References")]
    public GameObject stats;
    public GameObject help;
    public GameObject selector;
    public AudioClip clip_feed;
    public AudioClip clip_levelup;
    public AudioClip clip_noCandy;
    public InventoryGUI inventoryReference;
    public ParticleSystem transition;

    InventoryManager im;
    AudioSource m_audio;

    /// <summary>
    /// Lowercase pet key, or empty for no companion; Start loads it and Select writes it back.
    /// </summary>
    string selected;

    //------------------ common ---------------

    UISprite petFace;
    UILabel petName;
    UILabel petLevel;
    UILabel combatType;
    UISlider petExp;
    UISlider petHunger;

    //-----------------unique--------------

    GameObject petSkill;

    UILabel s_passive_valA;
    UILabel s_auto_valA;
    UILabel s_auto_valB;
    UILabel s_ult_valA;
    UILabel s_ult_valB;

    Animator noCandyNotif;
    Animator petFullNotif;
    MainMenu mainMenu;
    GameDataManager gdm;

    // - - -  - - -  - - -  - - -  - - - 

    UILabel selector_petName;
    GameObject selector_unlockBtn;
    GameObject selector_lockBtn;

    /// <summary>
    /// Selector position: 0 is no companion, 1 fox, 2 golem, 3 fairy. max is the number of
    /// positions and is used for wrapping.
    /// </summary>
    int id;
    int max = 4;

    /// <summary>
    /// Hunger of the displayed pet, passed to the main menu after each stats refresh.
    /// </summary>
    int newHunger;

    /// <summary>
    /// Adds its own AudioSource for the one-shot clips. A missing "selectedPet" key reads as an
    /// empty string, which means no companion.
    /// </summary>
    void Start()
    {
        im = InventoryManager.instance;
        m_audio = gameObject.AddComponent<AudioSource>();
        selected = PlayerPrefs.GetString("selectedPet");
        mainMenu = MainMenu.instance;
        gdm = GameDataManager.instance;
    }

    //---------------------- button ------------------

    public void OpenCompanionMenu()
    {
        // On the first open, while "tutorial_companion" is 0, the choice is cleared and the
        // selector is forced before the flag is set. Later opens go to the selector only when no
        // pet is chosen and otherwise go straight to stats.
        if(PlayerPrefs.GetInt("tutorial_companion") == 0)
        {
            selected = string.Empty;
            OpenSelector();
            PlayerPrefs.SetInt("tutorial_companion", 1);
        }else if (string.IsNullOrEmpty(selected))
        {
            OpenSelector();
        }else
        {
            RefreshPetStat();
        }
    }

    public void CloseCompanionMenu()
    {
        stats.SetActive(false);
        help.SetActive(false);
        mainMenu.CloseCompanion2();
    }

    // -------------------- stats ------------------

    void RefreshPetStat()
    {
        // Order matters: the common widgets must be cached and the pet's skill panel found before
        // the Assign coroutine writes into them. The pet is re-initialised first, and its labels
        // are filled at the end of the frame.
        stats.SetActive(true);
        GetCommonGuiRef();
        GetUniqueGuiRef();

        switch (selected.ToLower())
        {
            case "fox":
                fox.InitMenu();
                StartCoroutine(AssignFox());
                break;
            case "golem":
                golem.InitMenu();
                StartCoroutine(AssignGolem());
                break;
            case "fairy":
                fairy.InitMenu();
                StartCoroutine(AssignFairy());
                break;
            default:
                break;
        }

        // A missing "petCombat" key reads as 0.
        SetCombatType(PlayerPrefs.GetInt("petCombat"));
    }

    void GetCommonGuiRef()
    {
        // One null check guards the whole cache because every reference is assigned together; the
        // cache also holds the selector widgets that BrowseCompanion writes to.
        if (petFace != null)
            return;
        
        Transform petInfo = stats.transform.Find("PetInfo");
        petFace = petInfo.Find("Icon").GetComponent<UISprite>();
        petName = petInfo.Find("Name").GetComponent<UILabel>();
        petExp = petInfo.Find("exp").GetComponent<UISlider>();
        petHunger = petInfo.Find("hunger").GetComponent<UISlider>();
        petLevel = petExp.transform.Find("Level").GetComponent<UILabel>();
        combatType = petInfo.Find("Combat/Label").GetComponent<UILabel>();
        noCandyNotif = transform.Find("NoCandy").GetComponent<Animator>();
        petFullNotif = transform.Find("PetFull").GetComponent<Animator>();
        
        selector_petName = selector.transform.Find("Name").GetComponent<UILabel>();
        selector_unlockBtn = selector.transform.Find("Unlock").gameObject;
        selector_lockBtn = selector.transform.Find("Lock").gameObject;
    }

    void GetUniqueGuiRef()
    {
        // Hides the previous pet's skill panel and finds the panel named by the lowercased key, so
        // "fox" finds "Skills/sv/fox" under PetInfo. The five value labels are pointed at that
        // panel again on every call.
        if (string.IsNullOrEmpty(selected))
            return;
        
        if (petSkill)
            petSkill.SetActive(false);
        
        Transform petInfo = stats.transform.Find("PetInfo");
        Transform pet = petInfo.Find("Skills/sv/" + selected.ToLower());
        s_passive_valA = pet.Find("Passive/ValA/Val").GetComponent<UILabel>();
        s_auto_valA = pet.Find("Auto/ValA/Val").GetComponent<UILabel>();
        s_auto_valB = pet.Find("Auto/ValB/Val").GetComponent<UILabel>();
        s_ult_valA = pet.Find("Ult/ValA/Val").GetComponent<UILabel>();
        s_ult_valB = pet.Find("Ult/ValB/Val").GetComponent<UILabel>();
        petSkill = pet.gameObject;
        petSkill.SetActive(true);
    }

    IEnumerator AssignFox()
    {
        // Waits until the end of the frame before filling the labels; the InitMenu call comes just
        // before this coroutine starts.
        yield return new WaitForEndOfFrame();
        petFace.spriteName = "Pet_Fox";
        petName.text = "Flame Fox";
        petLevel.text = "Lv " + fox.level;
        // The bar fill is exp divided by the level's cap: level 3 with 75 exp gives 75 / 150 =
        // 0.5. At level 10 the cap is the 999 fallback, so the bar is forced empty.
        petExp.value = (float)fox.exp / GetMaxXp(fox.level);
        if (fox.level == 10)
            petExp.value = 0;
        // A hunger of 100 fills the bar. The passive shows the level times 10, so level 4 shows
        // 40%.
        petHunger.value = fox.hunger / 100f;

        s_passive_valA.text = (fox.level * 10) + "%";

        s_auto_valA.text = fox.skill_valA + "%";
        s_ult_valA.text = fox.ult_valA + "%  x 10~15";

        newHunger = fox.hunger;

        mainMenu.FeedPet(newHunger);
    }

    IEnumerator AssignGolem()
    {
        yield return new WaitForEndOfFrame();
        petFace.spriteName = "Pet_Golem";
        petName.text = "Wood Golem";
        petLevel.text = "Lv " + golem.level;
        petExp.value = (float)golem.exp / GetMaxXp(golem.level);
        if (golem.level == 10)
            petExp.value = 0;
        petHunger.value = golem.hunger / 100f;

        s_passive_valA.text = (golem.level * 10) + "%";

        // The golem's auto labels take skill_valB and then skill_valA, and its first ult label
        // takes ult_valB. The other pets use the fields in the opposite order.
        s_auto_valA.text = golem.skill_valB + "%";
        s_auto_valB.text = golem.skill_valA + "%";
        s_ult_valA.text = golem.ult_valB + "%  x duration";
        s_ult_valB.text = golem.ult_valA + "s"; 

        newHunger = golem.hunger;
        mainMenu.FeedPet(newHunger);
    }

    IEnumerator AssignFairy()
    {
        yield return new WaitForEndOfFrame();
        petFace.spriteName = "Pet_Fairy";
        petName.text = "Snow Fairy";
        petLevel.text = "Lv " + fairy.level;
        petExp.value = (float)fairy.exp / GetMaxXp(fairy.level);
        if (fairy.level == 10)
            petExp.value = 0;
        petHunger.value = fairy.hunger / 100f;

        s_passive_valA.text = (fairy.level * 10) + "%";

        // The fairy fills all four skill labels, while the fox fills only the first auto label and
        // the first ult label.
        s_auto_valA.text = fairy.skill_valA + "%  x 5~8";
        s_auto_valB.text = fairy.skill_valB+"s";
        s_ult_valA.text = fairy.ult_valA + "%  x 15~20";
        s_ult_valB.text = fairy.ult_valB+"s";

        newHunger = fairy.hunger;
        mainMenu.FeedPet(newHunger);
    }

    public void CloseStats()
    {
        stats.SetActive(false);
    }

    public void ToggleHelp()
    {
        help.SetActive(!help.activeSelf);
    }

    public void CloseHelp()
    {
        help.SetActive(false);
    }

    //----------------------------- selector ---------------

    public void OpenSelector()
    {
        // Widgets are cached first because BrowseCompanion writes to the selector labels. With no
        // pet chosen, GetPetId returns 0 and browsing starts at the fox.
        GetCommonGuiRef();
        CloseHelp();
        CloseStats();
        mainMenu.defaultBtnSet.SetActive(false);
        selector.SetActive(true);
        id = GetPetId();
        if (id == 0)
            id = 1;
        BrowseCompanion();
    }

    int GetPetId()
    {
        // Maps the key to a selector position; an empty or unrecognised key gives 0.
        int id = 0;
        switch (selected)
        {
            case "fox":
                id = 1;
                break;
            case "golem":
                id = 2;
                break;
            case "fairy":
                id = 3;
                break;
            default:
                break;
        }
        return id;
    }

    public void CloseSelector()
    {
        selector.SetActive(false);
        mainMenu.defaultBtnSet.SetActive(true);
        // With no companion chosen, the whole menu closes; otherwise the stats panel comes back.
        if(selected == string.Empty)
        {
            CloseCompanionMenu();
        }else
        {
            RefreshPetStat();
        }
    }

    public void Previous()
    {
        id--;
        // Wraps below zero to max - 1, so going back from 0 lands on 3.
        if (id < 0) id = max - 1;

        BrowseCompanion();
    }

    public void Next()
    {
        id++;
        // Wraps at max, so going forward from 3 lands on 0.
        if (id == max) id = 0;
        BrowseCompanion();
    }

    void BrowseCompanion()
    {
        // Only the browsed pet's model is shown. Position 0 always counts as unlocked, so it can
        // always be picked; the pets read their flags from GameDataManager. The "Unlock" object
        // shows when a pet is unlocked and "Lock" shows otherwise.
        bool unlocked = false;
        fox.gameObject.SetActive(false);
        golem.gameObject.SetActive(false);
        fairy.gameObject.SetActive(false);
        switch (id)
        {
            case 0:
                selector_petName.text = "No Companion";
                unlocked = true;
                break;
            case 1:
                selector_petName.text = "Flame Fox";
                unlocked = gdm.fox_unlock;
                fox.gameObject.SetActive(true);
                break;
            case 2:
                selector_petName.text = "Wood Golem";
                unlocked = gdm.golem_unlock;
                golem.gameObject.SetActive(true);
                break;
            case 3:
                selector_petName.text = "Snow Fairy";
                unlocked = gdm.fairy_unlock;
                fairy.gameObject.SetActive(true);
                break;
            default:
                break;
        }

        selector_unlockBtn.SetActive(unlocked);
        selector_lockBtn.SetActive(!unlocked);
    }

    public void Select()
    {
        // A position outside 0 to 3 keeps the previous choice. The key is stored and the selector
        // closes, which leads to stats or closes the menu.
        switch (id)
        {
            case 0:
                selected = string.Empty;
                break;
            case 1:
                selected = "fox";
                break;
            case 2:
                selected = "golem";
                break;
            case 3:
                selected = "fairy";
                break;
        }

        PlayerPrefs.SetString("selectedPet", selected);
        CloseSelector();
    }

    public void Unlock()
    {
        
        // Acts only when CanSpendRuby(150) returns true. The browsed pet then gets its unlock
        // flag, starts at level 1 and re-initialises its model. At position 0 no pet changes, but
        // the buttons still switch and the data is still saved.
        if (mainMenu.CanSpendRuby(150))
        {
            switch (id)
            {
                case 1:
                    gdm.fox_unlock = true;
                    gdm.fox_level = 1;
                    fox.InitMenu();
                    break;
                case 2:
                    gdm.golem_unlock = true;
                    gdm.golem_level = 1;
                    golem.InitMenu();
                    break;
                case 3:
                    gdm.fairy_unlock = true;
                    gdm.fairy_level = 1;
                    fairy.InitMenu();
                    break;
            }

            selector_unlockBtn.SetActive(true);
            selector_lockBtn.SetActive(false);
            gdm.Save();
        }
    }

    //----------- change combat type

    public void ChangeCombatType()
    {
        int mode = PlayerPrefs.GetInt("petCombat");
        mode++;
        // Cycles the stored mode through 0, 1 and 2, then back to 0.
        if (mode > 2) mode = 0;
        PlayerPrefs.SetInt("petCombat", mode);
        SetCombatType(mode);
    }

    void SetCombatType(int mode)
    {
        // The int is cast straight to the enum; a value that matches no case leaves the label
        // empty.
        PetCombatType type = (PetCombatType)mode;
        string txt = string.Empty;

        switch (type)
        {
            case PetCombatType.toNearest:
                txt = "Type-A";
                break;
            case PetCombatType.toMaster:
                txt = "Type-B";
                break;
            case PetCombatType.free:
                txt = "Type-C";
                break;
            default:
                break;
        }

        combatType.text = txt;
    }

    public void Feed()
    {
        // Feeding is refused with the full notice when hunger is above 90. Each feed adds 10, so
        // hunger tops out at 100: 90 becomes 100, and 95 is refused. A candy is spent only after
        // this check passes.
        int currHunger = GetHunger();
        if (currHunger > 90)
        {
            if (clip_noCandy)
                m_audio.PlayOneShot(clip_noCandy);

            if (petFullNotif)
            {
                if (!petFullNotif.gameObject.activeSelf)
                    petFullNotif.gameObject.SetActive(true);

                petFullNotif.SetTrigger("go");
            }

            return;
        }

        if (CanSpendCandy(1))
        {
            transition.Play();
            if (clip_feed)
                m_audio.PlayOneShot(clip_feed);
            GainExp(10);
            RefreshPetStat();
        }
    }

    int GetExp()
    {
        // Returns 0 when no pet is chosen.
        int amt = 0;
        switch (selected.ToLower())
        {
            case "fox":
                amt = fox.exp;
                break;
            case "golem":
                amt = golem.exp;
                break;
            case "fairy":
                amt = fairy.exp;
                break;
            default:
                break;
        }
        return amt;
    }

    void GainExp(int amount)
    {
        // Every feed raises hunger by 10, even at level 10, but exp grows only below level 10.
        // Reaching the cap raises the level by one and resets exp to 0, dropping any excess: level
        // 1 with 95 exp plus 10 gives 105 >= 100, so the pet becomes level 2 with 0 exp.
        switch (selected.ToLower())
        {
            case "fox":
                fox.hunger += 10;
                MainMenu.instance.FeedPet(fox.hunger);

                if (fox.level < 10)
                {
                    fox.exp += amount;
                    if (fox.exp >= GetMaxXp(fox.level))
                    {
                        //level up
                        if (clip_levelup)
                            m_audio.PlayOneShot(clip_levelup);
                        fox.level++;
                        fox.exp = 0;
                    }
                }
                break;
            case "golem":
                golem.hunger += 10;
                MainMenu.instance.FeedPet(golem.hunger);

                if (golem.level < 10)
                {
                    golem.exp += amount;
                    if (golem.exp >= GetMaxXp(golem.level))
                    {
                        //level up
                        if (clip_levelup)
                            m_audio.PlayOneShot(clip_levelup);
                        golem.level++;
                        golem.exp = 0;
                    }
                }
                break;
            case "fairy":
                fairy.hunger += 10;
                MainMenu.instance.FeedPet(fairy.hunger);

                if (fairy.level < 10)
                {
                    fairy.exp += amount;
                    if (fairy.exp >= GetMaxXp(fairy.level))
                    {
                        //level up
                        if (clip_levelup)
                            m_audio.PlayOneShot(clip_levelup);
                        fairy.level++;
                        fairy.exp = 0;
                    }
                }
                break;
            default:
                break;
        }
        SavePetData();
    }

    int GetHunger()
    {
        // Returns 0 when no pet is chosen.
        int amt = 0;
        switch (selected.ToLower())
        {
            case "fox":
                amt = fox.hunger;
                break;
            case "golem":
                amt = golem.hunger;
                break;
            case "fairy":
                amt = fairy.hunger;
                break;
            default:
                break;
        }
        return amt;
    }

    public bool CanSpendCandy(int amount)
    {
        // On a shortfall it plays the no-candy sound, shows the notice and returns false without
        // spending. On success it calls UseCandy, which always removes exactly one candy; the only
        // caller in this class passes 1.
        if (GetCandyAmount() - amount < 0)
        {
            if (clip_noCandy)
                m_audio.PlayOneShot(clip_noCandy);

            if (noCandyNotif)
            {
                if (!noCandyNotif.gameObject.activeSelf)
                    noCandyNotif.gameObject.SetActive(true);

                noCandyNotif.SetTrigger("go");
            }

            return false;
        }
        UseCandy();
        return true;
    }

    int GetCandyAmount()
    {
        // Fetches the inventory singleton here if Start has not run yet.
        if (im == null) im = InventoryManager.instance;
        return im.materialDatabase.GetItem("candy").amount;
    }

    void UseCandy()
    {
        if (!string.IsNullOrEmpty("candy"))
        {
            im.ReduceMaterial("candy", 1);
            // When the last candy is used, its entry is removed from the inventory display.
            if (GetCandyAmount() == 0)
            {
                inventoryReference.DeleteMaterialByKey("candy");
            }
        }
    }

    int GetMaxXp(int level)
    {
        // Exp needed to leave each of levels 1 to 9. Any other level, including the cap level 10,
        // falls back to 999.
        int xp = 999;
        switch (level)
        {
            case 1:
                xp = 100;
                break;
            case 2:
                xp = 100;
                break;
            case 3:
                xp = 150;
                break;
            case 4:
                xp = 150;
                break;
            case 5:
                xp = 200;
                break;
            case 6:
                xp = 200;
                break;
            case 7:
                xp = 250;
                break;
            case 8:
                xp = 350;
                break;
            case 9:
                xp = 500;
                break;
            default:
                break;
        }

        return xp;
    }
    
    void SavePetData()
    {
        // Writes only the chosen pet's level, exp and hunger, but saves even when no pet is
        // chosen.
        switch (selected.ToLower())
        {
            case "fox":
                gdm.fox_level = fox.level;
                gdm.fox_exp = fox.exp;
                gdm.fox_hunger = fox.hunger;
                break;
            case "golem":
                gdm.golem_level = golem.level;
                gdm.golem_exp = golem.exp;
                gdm.golem_hunger = golem.hunger;
                break;
            case "fairy":
                gdm.fairy_level = fairy.level;
                gdm.fairy_exp = fairy.exp;
                gdm.fairy_hunger = fairy.hunger;
                break;
            default:
                break;
        }
        gdm.Save();
    }

    public void SelectorReturn()
    {
        // Discards whatever was browsed by resetting to the chosen pet's position (0 if none),
        // then closes the selector; with no pet chosen, that closes the whole menu.
        id = GetPetId();
        BrowseCompanion();
        CloseSelector();
    }
}
