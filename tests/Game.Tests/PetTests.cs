/*
 * Builds a bare main-menu scene and a one-room stage to check companion pets. It covers unlocking
 * with rubies, choosing a pet, feeding it candy for hunger and experience, cycling combat types,
 * the fox fighting beside the hero with its ultimate, and hunger lost on a stage clear. Data
 * creates the data singletons, and Menu builds the menu, the companion window and one PetStatus
 * per pet on top of them. Battle reuses StageTests' stage builder instead. Every test starts from
 * Host.Reset, reached through Data, Battle or directly, and ends by asserting Host.Errors is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PetTests
{
    /// <summary>
    /// Creates the five skill value labels under Stats/PetInfo/Skills/sv/&lt;pet&gt; and the
    /// PetStatus under Pets/&lt;pet&gt;, then stores the pet name on the status. The labels hang
    /// below cw.stats, so the window's stats object must already exist when this runs.
    /// </summary>
    static PetStatus Pet(CompanionWindow cw, string pet)
    {
        foreach (string v in new[] { "Passive/ValA", "Auto/ValA", "Auto/ValB", "Ult/ValA", "Ult/ValB" })
        {
            InventoryTests.Child<UILabel>(cw.stats.transform, "PetInfo/Skills/sv/" + pet + "/" + v + "/Val");
        }
        PetStatus p = InventoryTests.Child<PetStatus>(cw, "Pets/" + pet);
        p.pet = pet;
        return p;
    }

    // The data singletons with an inventory of candy only.
    static GameDataManager Data()
    {
        Host.Reset();
        GameObject data = MainMenuTests.Panel("data");
        // mainData and consume are wired to components on the same data object.
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        data.AddComponent<AttributeModifiers>();
        gdm.mainData = data.AddComponent<PlayerAttributes>();
        gdm.consume = data.AddComponent<PlayerConsumable>();
        InventoryManager im = data.AddComponent<InventoryManager>();
        // The material database holds a single item, "candy", stacking to 99, so Menu's
        // AddItem("candy", ...) has an entry to match.
        im.materialDatabase = data.AddComponent<ItemDatabase>();
        Item c = ScriptableObject.CreateInstance<Item>();
        c.id = c.m_name = "candy";
        c.stack = 99;
        im.materialDatabase.database = new List<Item> { c };
        data.AddComponent<DailyQuest>();
        // Activated last, after every field above is assigned.
        data.SetActive(true);
        return gdm;
    }

    // The menu scene: rubies, candy in the inventory (its window closed) and the companion window
    // with the three pets.
    static CompanionWindow Menu(int ruby, int candy)
    {
        // Data() returns the new manager, so the rubies go onto it; the candy then goes into the
        // inventory singleton Data just created.
        Data().ruby = ruby;
        InventoryManager.instance.AddItem("candy", ItemCategory.material, candy);

        // The main menu gets a shown default button set, the hunger slider and an inventory GUI
        // panel.
        MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
        menu.defaultBtnSet = MainMenuTests.Panel("Buttons", true);
        menu.petHunger = InventoryTests.Child<UISlider>(menu, "hunger");
        menu.inventory = MainMenuTests.Panel("Inventory").AddComponent<InventoryGUI>();

        // NoCandy, PetFull and the Selector's Unlock and Lock children are created here but not
        // assigned to fields; the tests read them back by path.
        menu.companion = MainMenuTests.Panel("Companion", true);
        CompanionWindow cw = menu.companion.AddComponent<CompanionWindow>();
        cw.inventoryReference = menu.inventory;
        cw.transition = InventoryTests.Child<ParticleSystem>(cw, "fx");
        InventoryTests.Child<Animator>(cw, "NoCandy");
        InventoryTests.Child<Animator>(cw, "PetFull");
        cw.help = InventoryTests.Child<Transform>(cw, "Help").gameObject;
        cw.selector = InventoryTests.Child<UILabel>(cw, "Selector/Name").transform.parent.gameObject;
        InventoryTests.Child<Transform>(cw, "Selector/Unlock");
        InventoryTests.Child<Transform>(cw, "Selector/Lock");
        cw.stats = InventoryTests.Child<Transform>(cw, "Stats").gameObject;
        InventoryTests.Child<UISprite>(cw.stats.transform, "PetInfo/Icon");
        InventoryTests.Child<UISlider>(cw.stats.transform, "PetInfo/hunger");
        foreach (string l in new[] { "Name", "exp/Level", "Combat/Label" })
        {
            InventoryTests.Child<UILabel>(cw.stats.transform, "PetInfo/" + l);
        }
        // The exp object already exists as the parent of the exp/Level label, so the slider is
        // added to it rather than created through Child.
        cw.stats.transform.Find("PetInfo/exp").gameObject.AddComponent<UISlider>();
        // Pets are added in the order fox, golem, fairy; the window opens on the fox and Next
        // moves to the golem, as the tests below show.
        cw.fox = Pet(cw, "fox");
        cw.golem = Pet(cw, "golem");
        cw.fairy = Pet(cw, "fairy");
        // Selector and stats start hidden, so anything the tests later find shown was shown by the
        // window itself.
        cw.selector.SetActive(false);
        cw.stats.SetActive(false);
        return cw;
    }

    /// <summary>
    /// Reads the UILabel text at a path below the panel.
    /// </summary>
    static string Text(GameObject panel, string path)
    {
        return panel.transform.Find(path).GetComponent<UILabel>().text;
    }

    static bool Shown(GameObject panel, string path)
    {
        // activeSelf reads the object's own flag and ignores its parents.
        return panel.transform.Find(path).gameObject.activeSelf;
    }

    [Fact]
    public void AFoxIsUnlockedChosenFedToItsNextLevelAndGivenEachCombatType()
    {
        // 200 rubies and 10 candies.
        CompanionWindow cw = Menu(200, 10);
        GameDataManager gdm = GameDataManager.instance;
        Host.Frame();
        // Opening the window hides the main menu's default buttons and shows the selector on the
        // Flame Fox, still locked.
        cw.OpenCompanionMenu();
        Assert.False(MainMenu.instance.defaultBtnSet.activeSelf);
        Assert.Equal("Flame Fox", Text(cw.selector, "Name"));
        Assert.True(Shown(cw.selector, "Lock"));

        // Unlocking takes 150 rubies, 200 − 150 leaving 50, and the save JSON under "gamedata"
        // then holds fox_level 1 and fox_unlock true.
        cw.Unlock();
        Assert.Equal(50, gdm.ruby);
        Assert.True(Shown(cw.selector, "Unlock"));
        Assert.Contains("\"fox_level\":1,", PlayerPrefs.GetString("gamedata"));
        Assert.Contains("\"fox_unlock\":true,", PlayerPrefs.GetString("gamedata"));
        // Select stores "fox" in "selectedPet", closes the selector, restores the default buttons
        // and fills the stats with Lv 1 and Type-A.
        cw.Select();
        Host.Frame();
        Assert.Equal("fox", PlayerPrefs.GetString("selectedPet"));
        Assert.False(cw.selector.activeSelf);
        Assert.True(MainMenu.instance.defaultBtnSet.activeSelf);
        Assert.Equal("Lv 1", Text(cw.stats, "PetInfo/exp/Level"));
        Assert.Equal("Type-A", Text(cw.stats, "PetInfo/Combat/Label"));

        // One candy adds 10 hunger and 10 exp; 10 of level 1's 100 puts both the exp slider and
        // the menu's hunger slider at 0.1.
        cw.Feed();
        Host.Frame();
        Assert.Equal(0.1f, cw.stats.transform.Find("PetInfo/exp").GetComponent<UISlider>().value);
        Assert.Equal(0.1f, MainMenu.instance.petHunger.value);
        // Ten candies give 100 hunger and the 100 exp of level 1; the eleventh finds it full.
        for (int i = 0; i < 10; i++)
        {
            // The first feed above plus the first nine calls here spend all ten candies.
            cw.Feed();
            Host.Frame();
        }
        // Reaching 100 exp raised the fox to level 2 with no exp carried over, while hunger stays
        // at 100 and the full hunger slider reads 1.
        Assert.Equal(2, gdm.fox_level);
        Assert.Equal(0, gdm.fox_exp);
        Assert.Equal(100, gdm.fox_hunger);
        Assert.Equal("Lv 2", Text(cw.stats, "PetInfo/exp/Level"));
        Assert.Equal(1f, cw.stats.transform.Find("PetInfo/hunger").GetComponent<UISlider>().value);
        Assert.True(cw.transform.Find("PetFull").GetComponent<Animator>().GetBool("go"));
        Assert.Empty(InventoryManager.instance.materialData);

        // Each ChangeCombatType steps A to B to C and wraps back to A; back at Type-A the
        // "petCombat" pref reads 0.
        string[] types = { "Type-B", "Type-C", "Type-A" };
        foreach (string type in types)
        {
            cw.ChangeCombatType();
            Assert.Equal(type, Text(cw.stats, "PetInfo/Combat/Label"));
        }
        Assert.Equal(0, PlayerPrefs.GetInt("petCombat"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APetStaysLockedWhenTheRubiesFallShort()
    {
        // 149 rubies is one short of the 150 cost, so Unlock leaves rubies, golem_unlock and the
        // Lock marker as they were.
        CompanionWindow cw = Menu(149, 0);
        Host.Frame();
        cw.OpenCompanionMenu();
        cw.Next();
        Assert.Equal("Wood Golem", Text(cw.selector, "Name"));
        cw.Unlock();
        Assert.Equal(149, GameDataManager.instance.ruby);
        Assert.False(GameDataManager.instance.golem_unlock);
        Assert.True(Shown(cw.selector, "Lock"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AtTheLevelCapACandyOnlyFillsHungerAndWithoutCandyNothingIsFed()
    {
        // No rubies and a single candy; the fairy is unlocked at level 10 and chosen through
        // "selectedPet" before the first frame.
        CompanionWindow cw = Menu(0, 1);
        GameDataManager gdm = GameDataManager.instance;
        gdm.fairy_unlock = true;
        gdm.fairy_level = 10;
        PlayerPrefs.SetString("selectedPet", "fairy");
        PlayerPrefs.SetInt("tutorial_companion", 1);
        Host.Frame();
        cw.OpenCompanionMenu();
        Host.Frame();
        // At level 10 the candy still adds 10 hunger but no exp, so level stays 10, exp stays 0
        // and the exp slider reads 0.
        cw.Feed();
        Host.Frame();
        Assert.Equal(10, gdm.fairy_level);
        Assert.Equal(0, gdm.fairy_exp);
        Assert.Equal(10, gdm.fairy_hunger);
        Assert.Equal(0f, cw.stats.transform.Find("PetInfo/exp").GetComponent<UISlider>().value);

        // With the only candy spent, Feed leaves hunger at 10 and sets the NoCandy animator's go
        // flag.
        cw.Feed();
        Assert.Equal(10, gdm.fairy_hunger);
        Assert.True(cw.transform.Find("NoCandy").GetComponent<Animator>().GetBool("go"));
        Assert.Empty(Host.Errors);
    }

    // StageTests' one-room stage with the fox chosen, at the given saved level and 50 hunger.
    static GameManager Battle(int level)
    {
        // The saved level and 50 hunger are written after the stage is built but before any frame
        // runs.
        Host.Reset();
        new StageTests().Build(new[] { new[] { 1 } }, pet: "fox");
        GameManager gm = GameManager.instance;
        gm.pet_Fox.AddComponent<Animator>();
        gm.pet_ult_btn.gameObject.AddComponent<BoxCollider>();
        GameDataManager.instance.fox_level = level;
        GameDataManager.instance.fox_hunger = 50;
        return gm;
    }

    [Fact]
    public void TheFoxFightsBesideTheHeroFiresItsUltAndIsHungrierAfterTheClear()
    {
        GameManager gm = Battle(10);
        // After two seconds the pet stands at the hero's position minus (2, 0, 2), carries the
        // saved level 10, and the ult button shows the Pet_Fox sprite and is ready.
        Host.Run(2f);
        SkillButton ult = gm.pet_ult_btn.GetComponent<SkillButton>();
        Assert.Equal(ActivePlayer.instance.transform.position - new Vector3(2, 0, 2), ActivePet.instance.transform.position);
        Assert.Equal(10, gm.activePet.level);
        Assert.Equal("Pet_Fox", gm.pet_ult_btn.transform.Find("Attack(up)").GetComponent<UISprite>().spriteName);
        Assert.True(ult.IsReady());

        // Pressing sets the pet animator's "ult" flag and restarts the wait at 20 seconds.
        gm.pet_ult_btn.Press();
        Assert.True(gm.activePet.GetComponent<Animator>().GetBool("ult"));
        Assert.False(ult.IsReady());
        Assert.Equal(20f, ult.remainingTime);

        bool dead;
        // The first Enemy-tagged object takes 9999 damage; seven seconds later win is set and the
        // fox's hunger has fallen from 50 into 36–45.
        GameObject.FindGameObjectsWithTag("Enemy")[0].GetComponent<EnemyHealth>().TakeDamage(ActivePlayer.instance.transform, 9999, false, 0, false, out dead);
        Host.Run(7f);
        Assert.True(gm.win);
        Assert.InRange(GameDataManager.instance.fox_hunger, 36, 45);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheFirstUltWaitShortensByATenthPerPetLevel()
    {
        // The first wait fits 20 seconds cut by a tenth per level: 20 × (1 − 5 × 0.1) = 10 at
        // level 5, leaving 9.9–10 after two frames, while level 10 leaves none, as the test above
        // finds it ready.
        GameManager gm = Battle(5);
        Host.Frame();
        Host.Frame();
        SkillButton ult = gm.pet_ult_btn.GetComponent<SkillButton>();
        Assert.InRange(ult.remainingTime, 9.9f, 10f);
        // Pressing while the wait runs sets no ult flag.
        gm.pet_ult_btn.Press();
        Assert.False(gm.activePet.GetComponent<Animator>().GetBool("ult"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnUnknownSavedPetNameStartsTheStageWithoutAPet()
    {
        Host.Reset();
        // "wolf" matches no pet, so the stage still reaches PLAYING with activePet null and the
        // ult button hidden.
        new StageTests().Build(new[] { new[] { 1 } }, pet: "wolf");
        Host.Run(1f);
        Assert.Equal(GAME_STATE.PLAYING, GameManager.instance.state);
        Assert.Null(GameManager.instance.activePet);
        Assert.False(GameManager.instance.pet_ult_btn.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AStageClearTakesHungerFromTheChosenPetDownToZeroAndTheDailyResetEmptiesAll()
    {
        // The data singletons alone, without the menu, are enough for StageClear and
        // ResetAllHunger.
        GameDataManager gdm = Data();
        gdm.fox_hunger = gdm.golem_hunger = 50;
        gdm.fairy_hunger = 3;
        PlayerPrefs.SetString("selectedPet", "golem");
        // StageClear takes hunger only from the pet named in "selectedPet": the golem falls from
        // 50 into 36–45 and the fox stays at 50.
        gdm.StageClear();
        Assert.InRange(gdm.golem_hunger, 36, 45);
        Assert.Equal(50, gdm.fox_hunger);
        PlayerPrefs.SetString("selectedPet", "fairy");
        // The fairy's 3 hunger stops at 0 rather than going below.
        gdm.StageClear();
        Assert.Equal(0, gdm.fairy_hunger);

        // ResetAllHunger zeroes every pet, the unselected fox included.
        gdm.ResetAllHunger();
        Assert.Equal(0, gdm.fox_hunger + gdm.golem_hunger);
        Assert.Empty(Host.Errors);
    }
}
