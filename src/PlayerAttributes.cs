using UnityEngine;

/// <summary>
/// One hero's level, progress, skills and worn gear, saved as JSON in PlayerPrefs under
/// "&lt;hero&gt;_attributes"; the public fields are the save format.
/// </summary>
public class PlayerAttributes : MonoBehaviour {

	public Character character;
	public int level;
	public float exp;
	public int tutorialDone;

	// Stats gained from levels: every level past 1 gives one point of STR, AGI, INT and VIT,
	// each scaled by the modifiers as PlayerStatus does on a level-up.
	public float damage;
	public float defense;
	public float critical;
	public float attackSpeed;
	public float hp;
	public float hpRegen;
	public float mp;
	public float mpRegen;
	public float stunResist;
	public float flameResist;
	public float iceResist;
	public float poisonResist;
	public float cooldownRed;

	public int passiveA;
	public int passiveB;
	public int passiveC;
	public int passiveD;

	public int skillA_lv;
	public int skillA_exp;
	public int skillB_lv;
	public int skillB_exp;
	public int skillC_lv;
	public int skillC_exp;
	public int skillD_lv;
	public int skillD_exp;

	//worn gear, each piece as its own JSON
	public string armorData;
	public string gloveData;
	public string shoesData;
	public string weaponData;

	Equipment armor;
	Equipment glove;
	Equipment shoes;
	Equipment weapon;

	bool loaded;

	string Key ()
	{
		return character.ToString().ToLower() + "_attributes";
	}

	/// <summary>
	/// Loads the record of the current character; a hero never saved starts at level 1 with
	/// skill A unlocked and empty gear.
	/// </summary>
	public void GetData ()
	{
		Character c = character;
		level = 1;
		exp = 0;
		tutorialDone = 0;
		passiveA = passiveB = passiveC = passiveD = 0;
		skillA_lv = 1;
		skillB_lv = skillC_lv = skillD_lv = 0;
		skillA_exp = skillB_exp = skillC_exp = skillD_exp = 0;
		armorData = gloveData = shoesData = weaponData = string.Empty;

		if (PlayerPrefs.HasKey(Key()))
		{
			JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(Key()), this);
		}
		character = c;

		armor = LoadPiece(armorData, EquipmentType.armor);
		glove = LoadPiece(gloveData, EquipmentType.glove);
		shoes = LoadPiece(shoesData, EquipmentType.shoes);
		weapon = LoadPiece(weaponData, EquipmentType.weapon);

		SetLevelStats();
		loaded = true;
	}

	// An empty slot holds the placeholder piece ("a" + type, level requirement 1) with no values.
	Equipment LoadPiece (string json, EquipmentType type)
	{
		Equipment e = ScriptableObject.CreateInstance<Equipment>();
		if (string.IsNullOrEmpty(json))
		{
			e.id = "a" + type.ToString();
			e.type = type;
			e.levelReq = 1;
		}
		else
		{
			JsonUtility.FromJsonOverwrite(json, e);
		}
		return e;
	}

	void SetLevelStats ()
	{
		int points = level - 1;
		damage = (character == Character.Edna ? Matk() : Patk()) * points;
		defense = Def() * points;
		stunResist = Stun() * points;
		critical = Crit() * points;
		cooldownRed = CdRed() * points;
		attackSpeed = Aspd() * points;
		mp = Mp() * points;
		mpRegen = MpRegen() * points;
		flameResist = iceResist = poisonResist = EleRes() * points;
		hp = Hp() * points;
		hpRegen = HpRegen() * points;
	}

	/// <summary>
	/// Writes the loaded record back; nothing is written before GetData, so an unloaded record
	/// never overwrites a saved hero.
	/// </summary>
	public void SaveAll ()
	{
		if (!loaded) return;

		SetLevelStats();
		armorData = armor.GetJsonData();
		gloveData = glove.GetJsonData();
		shoesData = shoes.GetJsonData();
		weaponData = weapon.GetJsonData();
		PlayerPrefs.SetString(Key(), JsonUtility.ToJson(this));
	}

	public void SaveChanges (Equipment armor, Equipment glove, Equipment shoes, Equipment weapon)
	{
		this.armor = armor;
		this.glove = glove;
		this.shoes = shoes;
		this.weapon = weapon;
		SaveAll();
	}

	public void SetTutorialDone ()
	{
		tutorialDone = 1;
		SaveAll();
	}

	public Equipment GetArmor () { return armor; }
	public Equipment GetGlove () { return glove; }
	public Equipment GetShoes () { return shoes; }
	public Equipment GetWeapon () { return weapon; }

	//attribute points from levels
	public int GetSTR () { return level - 1; }
	public int GetAGI () { return level - 1; }
	public int GetINT () { return level - 1; }
	public int GetVIT () { return level - 1; }

	//gain per attribute point
	AttributeModifiers Mod () { return GameDataManager.instance.GetModifier(); }
	public float Patk () { return Mod().Patk; }
	public float Def () { return Mod().Def; }
	public float Stun () { return Mod().Stun; }
	public float Crit () { return Mod().Crit; }
	public float CdRed () { return Mod().Cd; }
	public float Aspd () { return Mod().Aspd; }
	public float Matk () { return Mod().Matk; }
	public float Mp () { return Mod().Mp; }
	public float MpRegen () { return Mod().MpRegen; }
	public float EleRes () { return Mod().Ele; }
	public float Hp () { return Mod().Hp; }
	public float HpRegen () { return Mod().HpRegen; }
}
