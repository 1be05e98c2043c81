/*
 * Builds a minimal stage and checks how a hero's experience turns into levels. LoadStage registers
 * a scene builder with the combat HUD bars, the battle log and the hero, loads it and returns the
 * hero; the title data must already be loaded through GameDataManagerTests. Gained experience and
 * level land in GameDataManager.mainData, and the level also shows on the HUD label.
 */
using UnityEngine;
using Xunit;

public class PlayerStatusTests
{
    // The stage's part that a hero's experience needs: the combat HUD, the battle log and the hero.
    internal static PlayerStatus LoadStage()
    {
        PlayerStatus hero = null;
        // The builder runs at load and sets hero through the closure, so hero is only non-null
        // after LoadScene.
        Host.Scenes["stage"] = () =>
        {
            GameObject gmObject = new GameObject("GameManager");
            // The GameManager is assigned to the singleton by hand, and its HUD fields are set
            // while its object is inactive.
            gmObject.SetActive(false);
            GameManager gm = GameManager.instance = gmObject.AddComponent<GameManager>();
            gm.playerLevel = new GameObject("level").AddComponent<UILabel>();
            gm.playerHpBar = Bar("hp");
            gm.playerMpBar = Bar("mp");
            gm.playerExpBar = Bar("exp");
            gm.furyBar = Bar("fury");
            new GameObject("BattleLog").AddComponent<BattleLog>().logs = new TweenAlpha[0];

            GameObject go = new GameObject("Alaster");
            go.AddComponent<Animator>();
            go.AddComponent<PlayerHealth>();
            hero = go.AddComponent<PlayerStatus>();
            hero.skill = go.AddComponent<SkillDatabase>();
        };
        Host.LoadScene("stage");
        Host.Frame();
        return hero;
    }

    static Transform Bar(string name)
    {
        GameObject bar = new GameObject(name);
        bar.AddComponent<UISlider>();
        bar.AddComponent<PlayerCombatStatusBar>();
        // Each bar's value label is a child object named "value".
        new GameObject("value").AddComponent<UILabel>().transform.parent = bar.transform;
        return bar.transform;
    }

    [Fact]
    public void AfterALevelUpTheNextRequirementIsTheNewLevelsRow()
    {
        Host.Reset();
        GameDataManager gdm = GameDataManagerTests.LoadTitle();
        PlayerStatus hero = LoadStage();

        // 100 exp lifts level 1 to 2 with nothing left; 199 falls one short of level 2's 200, and
        // one more reaches level 3 with exp 0 and the HUD label reading "3".
        hero.GainExp(100f);
        hero.GainExp(199f);
        Assert.Equal(2, gdm.mainData.level);

        hero.GainExp(1f);
        Assert.Equal(3, gdm.mainData.level);
        Assert.Equal(0f, gdm.mainData.exp);
        Assert.Equal("3", GameManager.instance.playerLevel.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLastLevelStoresNoExperience()
    {
        Host.Reset();
        PlayerPrefs.SetString("alaster_attributes", "{\"level\":3}");
        GameDataManager gdm = GameDataManagerTests.LoadTitle();
        PlayerStatus hero = LoadStage();

        // Starting at level 3, the 500 gained reach level 4, the last, where exp stays at 0.
        hero.GainExp(450f);
        hero.GainExp(50f);

        Assert.Equal(4, gdm.mainData.level);
        Assert.Equal(0f, gdm.mainData.exp);
    }
}
