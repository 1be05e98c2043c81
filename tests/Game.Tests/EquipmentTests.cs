/*
 * Checks that an Equipment asset survives a trip through its own JSON text. A filled-in instance
 * is serialized with GetJsonData and written over a fresh instance with
 * JsonUtility.FromJsonOverwrite, and each field set on the original is then compared on the copy.
 */
using UnityEngine;
using Xunit;

public class EquipmentTests
{
    [Fact]
    public void JsonRoundTripKeepsEveryOptionOfAPiece()
    {
        Host.Reset();
        Equipment sword = ScriptableObject.CreateInstance<Equipment>();
        sword.id = "weapon_rare_3";
        sword.type = EquipmentType.weapon;
        sword.rarity = Rarity.rare;
        sword.enhanceLevel = 4;
        sword.mainOption1.option = Options.ATK;
        sword.mainOption1.value = 12.5f;
        sword.subOption2.option = Options.CRIT;
        sword.socket1.option = Options.LifeSteal;
        sword.socket1.value = 3f;

        Equipment copy = ScriptableObject.CreateInstance<Equipment>();
        // The copy starts as a blank instance, so any field the JSON leaves out keeps its default
        // and fails the matching assertion below.
        JsonUtility.FromJsonOverwrite(sword.GetJsonData(), copy);

        Assert.Equal("weapon_rare_3", copy.id);
        Assert.Equal(EquipmentType.weapon, copy.type);
        Assert.Equal(Rarity.rare, copy.rarity);
        Assert.Equal(4, copy.enhanceLevel);
        Assert.Equal(Options.ATK, copy.mainOption1.option);
        Assert.Equal(12.5f, copy.mainOption1.value);
        Assert.Equal(Options.CRIT, copy.subOption2.option);
        Assert.Equal(Options.LifeSteal, copy.socket1.option);
        Assert.Equal(3f, copy.socket1.value);
    }
}
