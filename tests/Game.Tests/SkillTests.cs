/*
 * Runs one hero through skill use and level-ups in a staged scene and checks how skill ranks,
 * unlocks and passive bonuses follow from them. Saved attributes go into PlayerPrefs before
 * staging, so the hero is read in already at level 4. The setup callback then tunes the skill
 * database and attaches shield-blow and stomp prefabs before the scene runs.
 */
using UnityEngine;
using Xunit;

public class SkillTests
{
    [Fact]
    public void SkillsLevelWithUseSkillBUnlocksAtLevelFiveAndPassivesCount()
    {
        Host.Reset();
        // Written before Stage so the hero loads at level 4 with 90 exp, both passives at rank 1
        // and skill A at rank 1.
        PlayerPrefs.SetString("alaster_attributes", "{\"level\":4,\"exp\":90,\"passiveA\":1,\"passiveB\":1,\"skillA_lv\":1}");
        HeroControl alaster = HeroControlTests.Stage(Character.Alaster, (ps, p) =>
        {
            // A zero cooldown lets skill A fire again 0.1 s after the previous press.
            ps.skill.tier1.baseCooldown = 0;
            ps.skill.tier2.deltaDamagModifier = 1;
            ps.skill.p1.baseAttributeB = 5;
            ps.skill.p2.baseAttributeA = 50;
            AlasterControl c = p.GetComponent<AlasterControl>();
            c.shieldBlow = Host.MakePrefab("blow").AddComponent<AlasterShieldBlow>();
            c.powerStomp = Host.MakePrefab("stomp").AddComponent<AlasterPowerStomp>();
            c.powerStomp.layerMask = HeroControlTests.EnemyMask;
        }, out EnemyHealth enemy);
        PlayerStatus status = alaster.status;
        // Rank-1 passives: the first adds block, the second move speed in percent.
        Assert.Equal(15f, status.block);
        Assert.Equal(9f, status.moveSpeed);

        for (int i = 0; i < 2; i++)
        {
            // Broadcasting EnableMove after each press ends the action before the next press. Two
            // uses are expected to lift skill A from rank 1 to 2, both in status and in the saved
            // main data.
            HeroControlTests.Button(alaster, "BtnSkillA").Press();
            Host.Run(0.1f);
            Host.Broadcast("EnableMove");
        }
        Assert.Equal(2, status.skillA.level);
        Assert.Equal(2, GameDataManager.instance.mainData.skillA_lv);

        VCButtonBase skillB = HeroControlTests.Button(alaster, "BtnSkillB");
        skillB.Press();
        Host.Run(0.2f);
        // At level 4 skill B is still locked, so this press must leave the enemy at full health.
        Assert.Equal(1f, enemy.hpPercent());

        ActivePlayer.instance.GetExp(10);
        Assert.Equal(5, status.level);
        // Unlocked at level 1, B deals its base damage modifier.
        Assert.Equal(2f, status.skillB.damage);
        skillB.Press();
        Host.Run(0.2f);
        Assert.True(enemy.hpPercent() < 1f);

        // C opens at level 10 and D at 20, each with its button.
        GameObject skillC = HeroControlTests.Button(alaster, "BtnSkillC").gameObject, skillD = HeroControlTests.Button(alaster, "BtnSkillD").gameObject;
        // The loop counter runs one ahead of the hero's level, so level > 10 means the hero is at
        // 10 or above. For example, counter 11 checks a level-10 hero and expects C shown. Fifteen
        // gains of 100 take the hero from 5 to 20.
        for (int level = 6; level <= 20; level++)
        {
            Assert.Equal(level > 10, skillC.activeSelf);
            Assert.Equal(level > 20, skillD.activeSelf);
            ActivePlayer.instance.GetExp(100);
        }
        Assert.Equal(20, status.level);
        Assert.True(skillD.activeSelf);
        Assert.Equal(1, GameDataManager.instance.mainData.skillD_lv);
        Assert.Empty(Host.Errors);
    }
}
