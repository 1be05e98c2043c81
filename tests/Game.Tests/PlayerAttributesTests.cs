/*
 * Checks that each hero's attributes are saved under their own prefs key. Edna's level and weapon
 * saved through SaveChanges come back on reload while Alaster stays at level 1 with no key
 * written. A save made before any hero is loaded leaves Alaster's stored JSON untouched.
 */
using UnityEngine;
using Xunit;

public class PlayerAttributesTests
{
    [Fact]
    public void EachHeroIsSavedAndLoadedUnderItsOwnKey()
    {
        Host.Reset();
        GameDataManager gdm = GameDataManagerTests.LoadTitle();
        PlayerAttributes edna = gdm.LoadEdnaData();
        edna.level = 5;
        Equipment staff = ScriptableObject.CreateInstance<Equipment>();
        staff.id = "staff_1";
        staff.type = EquipmentType.weapon;
        // SaveChanges takes armor, glove, shoes and weapon in that order; only the weapon is
        // swapped here.
        edna.SaveChanges(edna.GetArmor(), edna.GetGlove(), edna.GetShoes(), staff);

        Assert.Equal(1, gdm.LoadAlasterData().level);
        PlayerAttributes back = gdm.LoadEdnaData();

        Assert.Equal(5, back.level);
        Assert.Equal(12f, back.damage);
        Assert.Equal("staff_1", back.GetWeapon().id);
        Assert.Equal("aarmor", back.GetArmor().id);
        Assert.False(PlayerPrefs.HasKey("alaster_attributes"));
    }

    [Fact]
    public void ASaveBeforeAnyHeroIsLoadedLeavesTheSavedHeroAlone()
    {
        Host.Reset();
        // Alaster's level 7 is stored before the title data loads.
        PlayerPrefs.SetString("alaster_attributes", "{\"level\":7}");
        GameDataManager gdm = GameDataManagerTests.LoadTitle();

        gdm.SetTutorialProgress(1);

        Assert.Equal("{\"level\":7}", PlayerPrefs.GetString("alaster_attributes"));
        Assert.Equal(7, gdm.LoadAlasterData().level);
    }
}
