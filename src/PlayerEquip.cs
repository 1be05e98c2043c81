/*
 * Shows the selected character's four equipped items (armor, glove, shoes, weapon) as slot sprites
 * with "+N" labels, and fills a detail viewer for whichever item is inspected. Init must run
 * first, because it resolves the child labels and viewer widgets that every later method writes
 * to. Equipment is read from a PlayerAttributes source into cached Equipment fields. Swaps,
 * rerolls and transcends change those objects in place, and Save writes all four back in one call.
 * Weapon changes, transmog removal and the aura toggle also reach the character model through
 * MainMenu.instance.charRef and its GearChanger.
 */
using System;
using UnityEngine;

public class PlayerEquip : MonoBehaviour
{
	private void Start()
	{
		this.Init(false);
	}

	/// <summary>
	/// After the first run, force=false skips every lookup and only refreshes. force=true repeats
	/// the Find calls and re-reads the selected character and aura preference. Refresh runs in both
	/// cases.
	/// </summary>
	public void Init(bool force)
	{
		if (force || !this.isInited)
		{
			this.u_armor = this.t_armor.transform.Find("Label").GetComponent<UILabel>();
			this.u_glove = this.t_glove.transform.Find("Label").GetComponent<UILabel>();
			this.u_shoes = this.t_shoes.transform.Find("Label").GetComponent<UILabel>();
			this.u_weapon = this.t_weapon.transform.Find("Label").GetComponent<UILabel>();
			// The stored name is lowercased before matching, so any casing of edna, louisa or soul
			// matches. Any other value falls to Alaster.
			switch (PlayerPrefs.GetString("selected").ToLower())
			{
			case "edna":
				this.chr = Character.Edna;
				break;
			case "louisa":
				this.chr = Character.Louisa;
				break;
			case "soul":
				this.chr = Character.Soul;
				break;
			default:
				this.chr = Character.Alaster;
				break;
			}
			// This is set before Refresh, so the source is given the chosen character before
			// Refresh asks it for data.
			this.source.character = this.chr;
			this.icon = this.viewer.Find("icon").GetComponent<UISprite>();
			this.nameL = this.viewer.Find("name").GetComponent<UILabel>();
			this.level = this.viewer.Find("level/val").GetComponent<UILabel>();
			this.desc = this.viewer.Find("desc").GetComponent<UILabel>();
			this.mainA = this.viewer.Find("mainA").GetComponent<UILabel>();
			this.mainB = this.viewer.Find("mainB").GetComponent<UILabel>();
			this.subA = this.viewer.Find("subA").GetComponent<UILabel>();
			this.subB = this.viewer.Find("subB").GetComponent<UILabel>();
			this.subC = this.viewer.Find("subC").GetComponent<UILabel>();
			this.socketA = this.viewer.Find("socketA/Label").GetComponent<UILabel>();
			this.socketB = this.viewer.Find("socketB/Label").GetComponent<UILabel>();
			this.socketIconA = this.viewer.Find("socketA/isi").GetComponent<UISprite>();
			this.socketIconB = this.viewer.Find("socketB/isi").GetComponent<UISprite>();
			// Writes 0 when the key is absent, so the preference exists and reads as aura shown.
			if (!PlayerPrefs.HasKey("hideAura"))
			{
				PlayerPrefs.SetInt("hideAura", 0);
			}
			this.hideAura = (PlayerPrefs.GetInt("hideAura") == 1);
			// Only the toggle's starting state comes from the stored preference. Later flips go
			// through ToggleAura.
			this.toggleAura.startsActive = this.hideAura;
			this.isInited = true;
		}
		this.Refresh();
	}

	/// <summary>
	/// Reloads the source, then for each slot caches the item, sets the sprite to its id, and
	/// writes "+enhanceLevel". Items with levelReq 1 get a blank label; Inspect also refuses to
	/// open them. Example: an item with levelReq 20 and enhanceLevel 3 shows "+3".
	/// </summary>
	private void Refresh()
	{
		this.source.GetData();
		this.armor = this.source.GetArmor();
		this.t_armor.spriteName = this.armor.id;
		if (this.armor.levelReq == 1)
		{
			this.u_armor.text = string.Empty;
		}
		else
		{
			this.u_armor.text = "+" + this.armor.enhanceLevel;
		}
		this.glove = this.source.GetGlove();
		this.t_glove.spriteName = this.glove.id;
		if (this.glove.levelReq == 1)
		{
			this.u_glove.text = string.Empty;
		}
		else
		{
			this.u_glove.text = "+" + this.glove.enhanceLevel;
		}
		this.shoes = this.source.GetShoes();
		this.t_shoes.spriteName = this.shoes.id;
		if (this.shoes.levelReq == 1)
		{
			this.u_shoes.text = string.Empty;
		}
		else
		{
			this.u_shoes.text = "+" + this.shoes.enhanceLevel;
		}
		this.weapon = this.source.GetWeapon();
		this.t_weapon.spriteName = this.weapon.id;
		if (this.weapon.levelReq == 1)
		{
			this.u_weapon.text = string.Empty;
		}
		else
		{
			this.u_weapon.text = "+" + this.weapon.enhanceLevel;
		}
	}

	/// <summary>
	/// These return the references cached by Refresh, ChangeEquip or Unequip. They are null until
	/// Init has run.
	/// </summary>
	public Equipment GetArmor()
	{
		return this.armor;
	}

	public Equipment GetGlove()
	{
		return this.glove;
	}

	public Equipment GetShoes()
	{
		return this.shoes;
	}

	public Equipment GetWeapon()
	{
		return this.weapon;
	}

	/// <summary>
	/// Returns the item that held the slot, or null for a type outside the four cases. Unlike
	/// Refresh, it always writes the "+N" label whatever levelReq is. It does not call Save, so
	/// persisting is the caller's job. newEquip must be non-null, since its id is read at once.
	/// </summary>
	public Equipment ChangeEquip(EquipmentType type, Equipment newEquip)
	{
		Equipment result = null;
		switch (type)
		{
		case EquipmentType.armor:
			result = this.armor;
			this.armor = newEquip;
			this.t_armor.spriteName = this.armor.id;
			this.u_armor.text = "+" + this.armor.enhanceLevel;
			break;
		case EquipmentType.glove:
			result = this.glove;
			this.glove = newEquip;
			this.t_glove.spriteName = this.glove.id;
			this.u_glove.text = "+" + this.glove.enhanceLevel;
			break;
		case EquipmentType.shoes:
			result = this.shoes;
			this.shoes = newEquip;
			this.t_shoes.spriteName = this.shoes.id;
			this.u_shoes.text = "+" + this.shoes.enhanceLevel;
			break;
		case EquipmentType.weapon:
			result = this.weapon;
			this.weapon = newEquip;
			this.t_weapon.spriteName = this.weapon.id;
			this.u_weapon.text = "+" + this.weapon.enhanceLevel;
			// Only the weapon slot has a visible effect on the character model, so only this case
			// updates GearChanger.
			MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeWeapon(this.weapon.id, this.weapon.enhanceLevel);
			break;
		}
		return result;
	}

	/// <summary>
	/// Works on the item last opened by Inspect. When the inventory is full it only shows the
	/// notice and changes nothing. Otherwise the item goes back to inventory, and its slot gets the
	/// EmptyGear item with option values zeroed.
	/// </summary>
	public void Unequip()
	{
		InventoryManager im = InventoryManager.instance;
		if (im.equipmentFull)
		{
			MainMenu.instance.InventoryFull();
			return;
		}
		im.ReturnEquipToInventory(this.inspect);
		switch (this.inspect.type)
		{
		case EquipmentType.armor:
			// The item fetched by the EmptyGear id has its option values cleared by InitEquipment
			// before it is saved.
			this.armor = im.equipDatabase.GetItem(this.EmptyGear(EquipmentType.armor));
			this.InitEquipment(this.armor);
			break;
		case EquipmentType.glove:
			this.glove = im.equipDatabase.GetItem(this.EmptyGear(EquipmentType.glove));
			this.InitEquipment(this.glove);
			break;
		case EquipmentType.shoes:
			this.shoes = im.equipDatabase.GetItem(this.EmptyGear(EquipmentType.shoes));
			this.InitEquipment(this.shoes);
			break;
		case EquipmentType.weapon:
			this.weapon = im.equipDatabase.GetItem(this.EmptyGear(EquipmentType.weapon));
			this.InitEquipment(this.weapon);
			MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeWeapon(this.weapon.id, this.weapon.enhanceLevel);
			break;
		}
		// Save must come before Refresh, because Refresh re-reads every slot from the source and
		// would otherwise replace the item just assigned.
		this.Save();
		this.Refresh();
		// Assumes the parent object carries a PlayerStatusWindow, so the stats shown there are
		// rebuilt after the change.
		this.transform.parent.GetComponent<PlayerStatusWindow>().Init();
		this.CloseViewer();
	}

	/// <summary>
	/// slotLocked needs at least three entries, with indexes 0 to 2 matching sub options 1 to 3.
	/// Rarity caps how many sub options survive an unlocked reroll: common keeps one, rare two,
	/// others three.
	/// </summary>
	public void RerollSubOption(EquipmentType type, bool[] slotLocked)
	{
		Equipment equipment = null;
		switch (type)
		{
		case EquipmentType.armor:
			equipment = this.armor;
			break;
		case EquipmentType.glove:
			equipment = this.glove;
			break;
		case EquipmentType.shoes:
			equipment = this.shoes;
			break;
		case EquipmentType.weapon:
			equipment = this.weapon;
			break;
		}
		if (!slotLocked[0])
		{
			// The option is picked first, and its value is then rolled for that option, so these
			// two lines must stay in this order.
			equipment.subOption1.option = InventoryManager.instance.RandomizeSubOpt(equipment);
			equipment.subOption1.value = InventoryManager.instance.RandomizeSubOptValue(equipment, equipment.subOption1.option);
		}
		if (!slotLocked[1])
		{
			if (equipment.rarity == Rarity.common)
			{
				equipment.subOption2.option = Options.None;
				equipment.subOption2.value = 0f;
			}
			else
			{
				equipment.subOption2.option = InventoryManager.instance.RandomizeSubOpt(equipment);
				equipment.subOption2.value = InventoryManager.instance.RandomizeSubOptValue(equipment, equipment.subOption2.option);
			}
		}
		if (!slotLocked[2])
		{
			if (equipment.rarity == Rarity.common || equipment.rarity == Rarity.rare)
			{
				equipment.subOption3.option = Options.None;
				equipment.subOption3.value = 0f;
			}
			else
			{
				equipment.subOption3.option = InventoryManager.instance.RandomizeSubOpt(equipment);
				equipment.subOption3.value = InventoryManager.instance.RandomizeSubOptValue(equipment, equipment.subOption3.option);
			}
		}
		this.Save();
	}

	/// <summary>
	/// slotA chooses socket1 over socket2. jewelType steers which option is picked, and r feeds
	/// only the value roll.
	/// </summary>
	public void RerollSocketOption(EquipmentType type, int jewelType, Rarity r, bool slotA)
	{
		Equipment equipment = null;
		switch (type)
		{
		case EquipmentType.armor:
			equipment = this.armor;
			break;
		case EquipmentType.glove:
			equipment = this.glove;
			break;
		case EquipmentType.shoes:
			equipment = this.shoes;
			break;
		case EquipmentType.weapon:
			equipment = this.weapon;
			break;
		}
		if (slotA)
		{
			equipment.socket1.option = InventoryManager.instance.RandomizeSocketOpt(equipment, jewelType);
			equipment.socket1.value = InventoryManager.instance.RandomizeSocketOptValue(equipment, equipment.socket1.option, r);
		}
		else
		{
			equipment.socket2.option = InventoryManager.instance.RandomizeSocketOpt(equipment, jewelType);
			equipment.socket2.value = InventoryManager.instance.RandomizeSocketOptValue(equipment, equipment.socket2.option, r);
		}
		this.Save();
	}

	/// <summary>
	/// Success adds one step to each of the three sub option values, and failure subtracts one.
	/// Example: an ATK sub option on an item whose mainOption1.value is 50 moves by 0.04 × 50 = 2.
	/// The step is computed from the raw main value, not the enhanced one.
	/// </summary>
	public void TranscendSubOption(EquipmentType type, bool success)
	{
		Equipment equipment = null;
		float step;
		int sign = success ? 1 : -1;
		switch (type)
		{
		case EquipmentType.armor:
			equipment = this.armor;
			break;
		case EquipmentType.glove:
			equipment = this.glove;
			break;
		case EquipmentType.shoes:
			equipment = this.shoes;
			break;
		case EquipmentType.weapon:
			equipment = this.weapon;
			break;
		}
		step = this.GetSubOptStep(equipment.subOption1.option, equipment.subOption1.value, equipment.levelReq, equipment.mainOption1.value, equipment.enhanceLevel);
		equipment.subOption1.value += step * sign;
		step = this.GetSubOptStep(equipment.subOption2.option, equipment.subOption2.value, equipment.levelReq, equipment.mainOption1.value, equipment.enhanceLevel);
		equipment.subOption2.value += step * sign;
		step = this.GetSubOptStep(equipment.subOption3.option, equipment.subOption3.value, equipment.levelReq, equipment.mainOption1.value, equipment.enhanceLevel);
		equipment.subOption3.value += step * sign;
		this.Save();
	}

	/// <summary>
	/// Steps come in three kinds. ATK and DEF scale with the item's main value (4% and 10%). HP,
	/// MP, both regens and the four attributes scale with levelReq. The rest are fixed at 0.5 or
	/// 1.5. Example at levelReq 40: HP 3 × 40 = 120, STR 0.1 × 40 = 4. Options not listed, such as
	/// None or the socket options, give 0, so transcending leaves them unchanged.
	/// </summary>
	private float GetSubOptStep(Options opt, float value, int levelReq, float baseVal, int enhanceLv)
	{
		float result = 0f;
		switch (opt)
		{
		case Options.ATK:
			result = 0.04f * baseVal;
			break;
		case Options.CRIT:
			result = 0.5f;
			break;
		case Options.DEF:
			result = 0.1f * baseVal;
			break;
		case Options.ASPD:
			result = 0.5f;
			break;
		case Options.HP:
			result = 3 * levelReq;
			break;
		case Options.HP_regen:
			result = 0.05f * levelReq;
			break;
		case Options.MP:
			result = 3 * levelReq;
			break;
		case Options.MP_regen:
			result = 0.05f * levelReq;
			break;
		case Options.CooldownReduce:
			result = 0.5f;
			break;
		case Options.StunResist:
			result = 1.5f;
			break;
		case Options.FlameResist:
			result = 1.5f;
			break;
		case Options.IceResist:
			result = 1.5f;
			break;
		case Options.PoisonResist:
			result = 1.5f;
			break;
		case Options.STR:
			result = 0.1f * levelReq;
			break;
		case Options.AGI:
			result = 0.1f * levelReq;
			break;
		case Options.INT:
			result = 0.1f * levelReq;
			break;
		case Options.VIT:
			result = 0.1f * levelReq;
			break;
		}
		return result;
	}

	/// <summary>
	/// Reads from the equipped item of that type, not from the inspect field. Inspect relies on the
	/// inspected item being the equipped one.
	/// </summary>
	private float EquipMainOpt(EquipmentType type, bool option1)
	{
		float result = 0f;
		if (option1)
		{
			switch (type)
			{
			case EquipmentType.armor:
				result = this.armor.mainOption1.value;
				break;
			case EquipmentType.glove:
				result = this.glove.mainOption1.value;
				break;
			case EquipmentType.shoes:
				result = this.shoes.mainOption1.value;
				break;
			case EquipmentType.weapon:
				result = this.weapon.mainOption1.value;
				break;
			}
		}
		else
		{
			switch (type)
			{
			case EquipmentType.armor:
				result = this.armor.mainOption2.value;
				break;
			case EquipmentType.glove:
				result = this.glove.mainOption2.value;
				break;
			case EquipmentType.shoes:
				result = this.shoes.mainOption2.value;
				break;
			case EquipmentType.weapon:
				result = this.weapon.mainOption2.value;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Flat stats are floored, so ATK 12.7 shows "Damage + 12". Percent-like stats keep two
	/// decimals. Socket options carry an NGUI color tag per jewel group, in the same three groups
	/// as GetSocketJewelName. None or any unlisted option gives an empty string.
	/// </summary>
	public string OptionLabel(Options opt, float val)
	{
		string result = string.Empty;
		switch (opt)
		{
		case Options.ATK:
			result = "Damage + " + Mathf.FloorToInt(val);
			break;
		case Options.CRIT:
			result = "Critical + " + val.ToString("F2") + "%";
			break;
		case Options.DEF:
			result = "Defense + " + Mathf.FloorToInt(val);
			break;
		case Options.ASPD:
			result = "Attack Speed + " + val.ToString("F2") + "%";
			break;
		case Options.HP:
			result = "Max HP + " + Mathf.FloorToInt(val);
			break;
		case Options.HP_regen:
			result = "HP Regen + " + val.ToString("F2");
			break;
		case Options.MP:
			result = "Max MP + " + Mathf.FloorToInt(val);
			break;
		case Options.MP_regen:
			result = "MP Regen + " + val.ToString("F2");
			break;
		case Options.CooldownReduce:
			result = "Skill Cooldown - " + val.ToString("F2") + "%";
			break;
		case Options.StunResist:
			result = "Stun Resist + " + val.ToString("F2") + "%";
			break;
		case Options.FlameResist:
			result = "Burn Resist + " + val.ToString("F2") + "%";
			break;
		case Options.IceResist:
			result = "Freeze Resist + " + val.ToString("F2") + "%";
			break;
		case Options.PoisonResist:
			result = "Poison Resist + " + val.ToString("F2") + "%";
			break;
		case Options.STR:
			result = "Strength + " + Mathf.FloorToInt(val);
			break;
		case Options.AGI:
			result = "Agility + " + Mathf.FloorToInt(val);
			break;
		case Options.INT:
			result = "Intelligence + " + Mathf.FloorToInt(val);
			break;
		case Options.VIT:
			result = "Vitality + " + Mathf.FloorToInt(val);
			break;
		case Options.Burst:
			result = "[FF5555]Limit Break + " + val.ToString("F2") + "%";
			break;
		case Options.Conserve:
			result = "[FF5555]Conserve + " + val.ToString("F2") + "%";
			break;
		case Options.Recharge:
			result = "[FF5555]Recharge + " + val.ToString("F2") + "%";
			break;
		case Options.Frenzy:
			result = "[FFAE00]Frenzy + " + val.ToString("F2") + "%";
			break;
		case Options.Focus:
			result = "[FFAE00]Focus + " + val.ToString("F2") + "%";
			break;
		case Options.Temper:
			result = "[FFAE00]Temper + " + val.ToString("F2") + "%";
			break;
		case Options.LifeSteal:
			result = "[FF62FB]Life Steal + " + val.ToString("F2") + "%";
			break;
		case Options.ManaSteal:
			result = "[FF62FB]Mana Steal + " + val.ToString("F2") + "%";
			break;
		case Options.Resistance:
			result = "[FF62FB]Resistance + " + val.ToString("F2") + "%";
			break;
		}
		return result;
	}

	/// <summary>
	/// Items with levelReq 1 are ignored. Inspecting the item with the same id again while the
	/// viewer is open closes it, but the fields below are still refilled either way.
	/// </summary>
	private void Inspect(Equipment e)
	{
		if (e.levelReq == 1)
		{
			return;
		}
		if (!this.viewer.gameObject.activeInHierarchy)
		{
			this.viewer.gameObject.SetActive(true);
		}
		else if (e.id == this.inspect.id)
		{
			this.CloseViewer();
		}
		MainMenu.instance.statusWindow.HideDetails();
		MainMenu.instance.statusWindow.HideAbilities();
		this.inspect = e;
		this.icon.spriteName = this.inspect.id;
		// Name color is cyan for rare, orange for epic, and white for every other rarity.
		if (this.inspect.rarity == Rarity.rare)
		{
			this.nameL.color = new Color(0f, 1f, 1f);
		}
		else if (this.inspect.rarity == Rarity.epic)
		{
			this.nameL.color = new Color(1f, 0.5f, 0f);
		}
		else
		{
			this.nameL.color = Color.white;
		}
		// Only the main options are shown with enhancement applied via GetEnhancedValue. Sub
		// option and socket values are shown as stored.
		float mainValueA = InventoryManager.GetEnhancedValue(this.EquipMainOpt(this.inspect.type, true), this.inspect.enhanceLevel);
		float mainValueB = InventoryManager.GetEnhancedValue(this.EquipMainOpt(this.inspect.type, false), this.inspect.enhanceLevel);
		this.nameL.text = this.inspect.m_name;
		this.nameL.text += " +" + this.inspect.enhanceLevel;
		this.level.text = this.inspect.levelReq.ToString();
		this.desc.text = this.inspect.description;
		this.mainA.text = this.OptionLabel(this.inspect.mainOption1.option, mainValueA);
		this.mainB.text = this.OptionLabel(this.inspect.mainOption2.option, mainValueB);
		// subOption1 has no None check. For None, OptionLabel returns an empty string anyway.
		this.subA.text = this.OptionLabel(this.inspect.subOption1.option, this.inspect.subOption1.value);
		if (this.inspect.subOption2.option != Options.None)
		{
			this.subB.text = this.OptionLabel(this.inspect.subOption2.option, this.inspect.subOption2.value);
		}
		else
		{
			this.subB.text = string.Empty;
		}
		if (this.inspect.subOption3.option != Options.None)
		{
			this.subC.text = this.OptionLabel(this.inspect.subOption3.option, this.inspect.subOption3.value);
		}
		else
		{
			this.subC.text = string.Empty;
		}
		// An unused socket shows the "empty socket" text and clears its jewel icon.
		if (this.inspect.socket1.option != Options.None)
		{
			this.socketA.text = this.OptionLabel(this.inspect.socket1.option, this.inspect.socket1.value);
			this.socketIconA.spriteName = this.GetSocketJewelName(this.inspect.socket1.option);
		}
		else
		{
			this.socketA.text = "empty socket";
			this.socketIconA.spriteName = string.Empty;
		}
		if (this.inspect.socket2.option != Options.None)
		{
			this.socketB.text = this.OptionLabel(this.inspect.socket2.option, this.inspect.socket2.value);
			this.socketIconB.spriteName = this.GetSocketJewelName(this.inspect.socket2.option);
		}
		else
		{
			this.socketB.text = "empty socket";
			this.socketIconB.spriteName = string.Empty;
		}
	}

	/// <summary>
	/// Maps each group of three socket options to one jewel sprite. Anything else, including None,
	/// gets an empty name.
	/// </summary>
	public string GetSocketJewelName(Options opt)
	{
		string result = string.Empty;
		switch (opt)
		{
		case Options.Burst:
		case Options.Conserve:
		case Options.Recharge:
			result = "jewel_courage_r";
			break;
		case Options.Frenzy:
		case Options.Focus:
		case Options.Temper:
			result = "jewel_protection_r";
			break;
		case Options.LifeSteal:
		case Options.ManaSteal:
		case Options.Resistance:
			result = "jewel_endurance_r";
			break;
		}
		return result;
	}

	/// <summary>
	/// Only the weapon view shows transmog info and the aura toggle. The other Inspect methods hide
	/// both through NotWeapon.
	/// </summary>
	public void InspectWeapon()
	{
		this.Inspect(this.weapon);
		this.GetTransmogInfo();
		this.toggleAura.gameObject.SetActive(true);
	}

	public void InspectArmor()
	{
		this.Inspect(this.armor);
		this.NotWeapon();
	}

	public void InspectGloves()
	{
		this.Inspect(this.glove);
		this.NotWeapon();
	}

	public void InspectShoes()
	{
		this.Inspect(this.shoes);
		this.NotWeapon();
	}

	/// <summary>
	/// Writes all four slots back even when only one has changed.
	/// </summary>
	public void Save()
	{
		this.source.SaveChanges(this.armor, this.glove, this.shoes, this.weapon);
	}

	public void CloseViewer()
	{
		this.viewer.gameObject.SetActive(false);
	}

	/// <summary>
	/// The key is built from charRef.character in lowercase. A non-empty value is treated as an
	/// equipment id and looked up for its display name.
	/// </summary>
	private void GetTransmogInfo()
	{
		string transmog = PlayerPrefs.GetString("transmog_" + MainMenu.instance.charRef.character.ToString().ToLower());
		if (string.IsNullOrEmpty(transmog))
		{
			this.transmogInfo.gameObject.SetActive(false);
		}
		else
		{
			this.transmogInfo.gameObject.SetActive(true);
			this.transmogInfo.text = "Skin : " + InventoryManager.instance.equipDatabase.GetItem(transmog).m_name;
		}
	}

	/// <summary>
	/// Uses the same per-character key that GetTransmogInfo reads, then asks GearChanger to set the
	/// weapon on the model again.
	/// </summary>
	public void RemoveTransmog()
	{
		PlayerPrefs.DeleteKey("transmog_" + MainMenu.instance.charRef.character.ToString().ToLower());
		this.transmogInfo.gameObject.SetActive(false);
		MainMenu.instance.charRef.GetComponent<GearChanger>().SetWeapon();
	}

	/// <summary>
	/// Flips the flag, stores it as 1 or 0 under the key Init reads, and applies it to the
	/// character model at once.
	/// </summary>
	public void ToggleAura()
	{
		this.hideAura = !this.hideAura;
		PlayerPrefs.SetInt("hideAura", this.hideAura ? 1 : 0);
		PlayerStatus charRef = MainMenu.instance.charRef;
		if (this.hideAura)
		{
			charRef.GetComponent<GearChanger>().DisableAura();
		}
		else
		{
			charRef.GetComponent<GearChanger>().EnableAura();
		}
	}

	private void NotWeapon()
	{
		this.transmogInfo.gameObject.SetActive(false);
		this.toggleAura.gameObject.SetActive(false);
	}

	/// <summary>
	/// Gives the database id that Unequip puts in a slot once its item is removed. An unlisted type
	/// gives an empty string.
	/// </summary>
	public string EmptyGear(EquipmentType type)
	{
		string result = string.Empty;
		switch (type)
		{
		case EquipmentType.armor:
			result = "aarmor";
			break;
		case EquipmentType.glove:
			result = "aglove";
			break;
		case EquipmentType.shoes:
			result = "ashoes";
			break;
		case EquipmentType.weapon:
			result = "aweapon";
			break;
		}
		return result;
	}

	/// <summary>
	/// Clears only the main and sub option values. Option kinds, sockets, levelReq and enhanceLevel
	/// are left as they were.
	/// </summary>
	private void InitEquipment(Equipment e)
	{
		e.mainOption1.value = 0f;
		e.mainOption2.value = 0f;
		e.subOption1.value = 0f;
		e.subOption2.value = 0f;
		e.subOption3.value = 0f;
	}

	/// <summary>
	/// Shared store for all four slots: Refresh reads from it and Save writes to it.
	/// </summary>
	public PlayerAttributes source;

	/// <summary>
	/// Each slot sprite must have a child named "Label", which Init resolves into the matching u_
	/// field.
	/// </summary>
	public UISprite t_armor;

	public UISprite t_glove;

	public UISprite t_shoes;

	public UISprite t_weapon;

	private UILabel u_armor;

	private UILabel u_glove;

	private UILabel u_shoes;

	private UILabel u_weapon;

	/// <summary>
	/// Init looks up the detail widgets by fixed child paths under this transform, such as
	/// "level/val" and "socketA/isi".
	/// </summary>
	public Transform viewer;

	private UISprite icon;

	private UISprite socketIconA;

	private UISprite socketIconB;

	private UILabel nameL;

	private UILabel level;

	private UILabel desc;

	private UILabel mainA;

	private UILabel mainB;

	private UILabel subA;

	private UILabel subB;

	private UILabel subC;

	private UILabel socketA;

	private UILabel socketB;

	public UILabel transmogInfo;

	public UIToggle toggleAura;

	/// <summary>
	/// Mirrors the "hideAura" PlayerPrefs value. ToggleAura keeps the two in step.
	/// </summary>
	private bool hideAura;

	private Equipment armor;

	private Equipment glove;

	private Equipment shoes;

	private Equipment weapon;

	/// <summary>
	/// The item last passed to Inspect. Unequip acts on it, so it is null until something has been
	/// inspected.
	/// </summary>
	private Equipment inspect;

	private Character chr;

	/// <summary>
	/// Set by the first Init so that later non-forced calls skip the widget lookups.
	/// </summary>
	private bool isInited;
}
