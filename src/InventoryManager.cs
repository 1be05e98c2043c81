using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton holding the inventory as lists of JSON strings, one list per item category,
/// saved two seconds after the last change.
/// </summary>
public class InventoryManager : MonoBehaviour {

	public static InventoryManager instance; //singleton

	[Header("SpreadSheets")]
	public EquipmentSheet equipmentSheet;

	[Header("Database")]
	public EquipmentDatabase equipDatabase;
	public ItemDatabase materialDatabase;
	public ItemDatabase consumeDatabase;

	public List<string> equipmentData = new List<string>();
	[HideInInspector] public List<string> materialData = new List<string>();
	[HideInInspector] public List<string> consumeData = new List<string>();
	
	/// <summary>
	/// Flag if equipment storage full
	/// </summary>
	public bool equipmentFull;

	/// <summary>
	/// Flag if combat started
	/// </summary>
	public bool isInCombat;

	/// <summary>
	/// Create dictionary for each item type for faster lookup
	/// </summary>
	Dictionary<string, int> matDic = new Dictionary<string, int>();
	Dictionary<string, int> conDic = new Dictionary<string, int>();

	/// <summary>
	/// Flag if inventory data changed
	/// </summary>
	bool changed;
	/// <summary>
	/// Delay for auto saving
	/// </summary>
	float changedCounter;
	
	void Awake()
	{
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(this);
		}else{
			// A duplicate is destroyed and stops here, so it neither re-inits the shared databases
			// nor loads the saved amounts over the live ones.
			Destroy(gameObject);
			return;
		}

		// Database Init runs before loading because LoadInventoryData looks items up by id and
		// writes saved amounts into them.
		if(equipDatabase) equipDatabase.Init(equipmentSheet);
		if(materialDatabase) materialDatabase.Init();
		if(consumeDatabase) consumeDatabase.Init();

		//load saved inventory data
		LoadInventoryData();
	}

	void Update()
	{
		//game saving delay while data changed
		if (changed)
		{
			changedCounter += Time.deltaTime;
			// Each DataUpdated call resets the counter, so a burst of changes saves only once, two
			// seconds after the last one.
			if (changedCounter >= 2.0f)
			{
				SaveInventoryData();
				changed = false;
			}
		}
	}

	/// <summary>
	/// Set combat state.
	/// </summary>
	/// <param name="state">If set to <c>true</c> combat started.</param>
	public void SetCombat(bool state){
		isInCombat = state;
		GameDataManager.instance.SetCombat(state);
	}

	/// <summary>
	/// Add Item to inventory stock
	/// </summary>
	/// <param name="key">Item ID</param>
	/// <param name="category">Item Category, for different methods</param>
	/// <param name="amount">Item Amount</param>
	public void AddItem(string key, ItemCategory category, int amount){
		
		// Equipment does not stack; each call adds a separate entry with its own rolled sub
		// options.
		if(category == ItemCategory.equip)
		{
			//if equipment storage is full, don't process any other code below
			if(equipmentFull) return;
			
			// GetItem returns the shared database asset, so changes made here are written into
			// that asset; the main values are put back after serializing.
			newEquip = equipDatabase.GetItem(key);

			//save original main option value base on enhancement level 0
			original1 = newEquip.mainOption1.value;
			original2 = newEquip.mainOption2.value;

			//special code for testing only
			if(amount == 99) newEquip.enhanceLevel = 10;
			else if (amount == 199) newEquip.enhanceLevel = 20;
			//if amount == -1, enhancement level = 0, if not random enhancement level
			else if(amount != -1) newEquip.enhanceLevel = Mathf.FloorToInt(RandomizeEnhancement());
			else newEquip.enhanceLevel = 0;

			//random sub option and their values
			newEquip.subOption1.option = RandomizeSubOpt(newEquip);
			newEquip.subOption1.value = RandomizeSubOptValue(newEquip, newEquip.subOption1.option);

			// Common gear gets one sub option, rare gets two, and any other rarity gets three.
			if(newEquip.rarity == Rarity.common){
				newEquip.subOption2.option = Options.None;
				newEquip.subOption2.value = 0;
			}else{
				newEquip.subOption2.option = RandomizeSubOpt(newEquip);
				newEquip.subOption2.value = RandomizeSubOptValue(newEquip, newEquip.subOption2.option);
			}

			if(newEquip.rarity == Rarity.common || newEquip.rarity == Rarity.rare){
				newEquip.subOption3.option = Options.None;
				newEquip.subOption3.value = 0;
			}else{
				newEquip.subOption3.option = RandomizeSubOpt(newEquip);
				newEquip.subOption3.value = RandomizeSubOptValue(newEquip, newEquip.subOption3.option);
			}
			
			//add this equipment data into stock
			equipmentData.Add(newEquip.GetJsonData());
			// Storage holds 60 equipment entries; once the count reaches 60 further equipment is
			// ignored until RemoveAt clears the flag.
			if(equipmentData.Count >= 60) equipmentFull = true;

			//restore main option value to original (enhancement applied if any)
			newEquip.mainOption1.value = original1;
			newEquip.mainOption2.value = original2;
		}

		//if item category is material
		else if (category == ItemCategory.material)
		{
			//this item traits, amount, stack limit etc
			newItem = materialDatabase.GetItem(key);
			
			//exceeding stack limitation, return and don't add this item
			if(newItem.amount + amount > newItem.stack) return;
			
			//if dictionary already contain this item id
			if(matDic.ContainsKey(newItem.id))
			{
				//add the number of item amount
				newItem.amount += amount;
				//change old data at saved number with this new data
				ChangeDataAt(matDic[newItem.id], newItem.GetJsonData(), ItemCategory.material);
			}
			else //or if dictionary doesn't have anyway
			{
				//add new data to this item
				newItem.amount = amount;
				materialData.Add(newItem.GetJsonData());
				//and add this item to dictionary (index reference to list)
				matDic.Add(newItem.id, matDic.Count);
			}
		}
		else //everything else is consumable item
		{
			//this item traits, amount, stack limit etc
			newItem = consumeDatabase.GetItem(key);

			//exceeding stack limitation, return and don't add this item
			if(newItem.amount + amount > newItem.stack) return;

			//if dictionary already contain this item id
			if(conDic.ContainsKey(newItem.id))
			{
				//add the number of item amount
				newItem.amount += amount;
				//change old data at saved number with this new data
				ChangeDataAt(conDic[newItem.id], newItem.GetJsonData(), ItemCategory.consume);
			}
			else //or if dictionary doesn't have anyway
			{
				//add new data to this item
				newItem.amount = amount;
				consumeData.Add(newItem.GetJsonData());
				//and add this item to dictionary (index reference to list)
				conDic.Add(newItem.id, conDic.Count);
			}
		}

		//this code refreshing inventory GUI window if we in game menu
		//however, we don't want to distracting with exception since it's very optional and doesn't do anything to game development
		try{
			// MainMenu may not exist outside the menu scene, so any exception here is ignored.
			MainMenu.instance.inventory.SetSortFalse(category);
		}catch{}

		//signal that data has been changed
		DataUpdated();
	}

	/// <summary>
	/// Transfer equipment from venue to inventory (item inspector)
	/// </summary>
	/// <param name="e">Equipment to return</param>
	public void ReturnEquipToInventory(Equipment e){

		//add this equipment to stock
		equipmentData.Add(e.GetJsonData());
		// Returned equipment is added even when the full flag is already set.
		if(equipmentData.Count >= 60) equipmentFull = true; //flag when equipment full (60 as max in storage)

		//try refresh inventory window if in menu
		try{
			MainMenu.instance.inventory.SetSortFalse(ItemCategory.equip);
		}catch{}

		//signal that data has been changed
		DataUpdated();
	}

	#region Value Randomizer

	/// <summary>
	/// Calculate enchaned value with base value and enhancement level
	/// </summary>
	/// <returns>Enhanced amount</returns>
	/// <param name="baseVal">Base Value</param>
	/// <param name="enhanceLevel">Enhancement Level</param>
	public static float GetEnhancedValue(float baseVal, int enhanceLevel)
	{
		// Each enhancement level adds 10 percent: base 50 at level 3 gives 50 + 0.3 × 50 = 65.
		float percent = enhanceLevel / 10.0f;
		return baseVal + (percent * baseVal);
	}

	#region RANDOMIZE EQUIPMENT
	/// <summary>
	/// Gets the random sub opt.
	/// </summary>
	/// <returns>The random sub opt.</returns>
	/// <param name="e">Equipment being generated</param>
	public Options RandomizeSubOpt(Equipment e){

		Options opt;
		int maxOptionsValue = 18;
		// Random.Range with ints excludes the upper bound, so this gives 1 to 17; 0 (None) and the
		// enum values from 18 up are never rolled.
		int rndNumber = Random.Range(1, maxOptionsValue);
		opt = (Options)rndNumber;

		switch (opt)
		{
			case Options.ATK:
				// Weapons only roll ATK and other gear only rolls DEF, so either roll maps to the
				// one allowed for the type.
				if(e.type != EquipmentType.weapon) opt = Options.DEF;
				break;
			case Options.DEF:
				if(e.type == EquipmentType.weapon) opt = Options.ATK;
				break;
			default:
				break;
		}

		return opt;
	}

	int currentEnhance;

	/// <summary>
	/// Gets the random sub option value.
	/// </summary>
	/// <returns>The random sub option value.</returns>
	/// <param name="e">Equipment being generated</param>
	/// <param name="opt">Options type of the value being calculated</param>
	public float RandomizeSubOptValue(Equipment e, Options opt)
	{
		float value = 0;
		// RandomizeValue reads this field rather than a parameter, so it must be set before any
		// value helper runs.
		currentEnhance = e.enhanceLevel;

		switch (opt)
		{
			case Options.ATK:
				value = Atk(e);
				break;
			case Options.CRIT:
				value = Crit();
				break;
			case Options.DEF:
				value = Def(e);
				break;
			case Options.ASPD:
				value = Aspd();
				break;
			case Options.HP:
				value = HP(e);
				break;
			case Options.HP_regen:
				value = HpRegen(e);
				break;
			case Options.MP:
				value = MP(e);
				break;
			case Options.MP_regen:
				value = MpRegen(e);
				break;
			case Options.CooldownReduce:
				value = CooldownReduce();
				break;
			case Options.StunResist:
				value = StunResist();
				break;
			case Options.FlameResist:
				value = FlameResist();
				break;
			case Options.IceResist:
				value = IceResist();
				break;
			case Options.PoisonResist:
				value = PoisonResist();
				break;
			case Options.STR:
				value = STR(e);
				break;
			case Options.AGI:
				value = AGI(e);
				break;
			case Options.INT:
				value = INT(e);
				break;
			case Options.VIT:
				value = VIT(e);
				break;
			default:
				break;
		}
		return value;
	}

	/// <summary>
	/// Re option one of random stat into offer item
	/// </summary>
	/// <param name="index">Index of equipment</param>
	/// <param name="slotLocked">If a sub option slot is locked then they will not be affected by the reroll</param>
	public void RerollSubOption(int index, bool[] slotLocked)
	{
		//equipment from fixed data
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		// The stored JSON is read into a new instance so the shared database asset stays
		// untouched.
		JsonUtility.FromJsonOverwrite(equipmentData[index], newEquip);

		//saving original main option value (non enhanced)
		original1 = newEquip.mainOption1.value;
		original2 = newEquip.mainOption2.value;

		//if slot isan't locked
		if(!slotLocked[0])
		{
			newEquip.subOption1.option = RandomizeSubOpt(newEquip);
			newEquip.subOption1.value = RandomizeSubOptValue(newEquip, newEquip.subOption1.option);
		}

		// The rarity rule matches AddItem, so an unlocked slot on lower-rarity gear goes back to
		// None.
		if(!slotLocked[1])
		{
			if(newEquip.rarity == Rarity.common){
				newEquip.subOption2.option = Options.None;
				newEquip.subOption2.value = 0;
			}else{
				newEquip.subOption2.option = RandomizeSubOpt(newEquip);
				newEquip.subOption2.value = RandomizeSubOptValue(newEquip, newEquip.subOption2.option);
			}
		}

		if(!slotLocked[2])
		{
			if(newEquip.rarity == Rarity.common || newEquip.rarity == Rarity.rare){
				newEquip.subOption3.option = Options.None;
				newEquip.subOption3.value = 0;
			}else{
				newEquip.subOption3.option = RandomizeSubOpt(newEquip);
				newEquip.subOption3.value = RandomizeSubOptValue(newEquip, newEquip.subOption3.option);
			}
		}

		//save new option into equipment stock
		equipmentData[index] = newEquip.GetJsonData();

		DataUpdated();
	}

	/// <summary>
	/// Upgrades the enhancement level of equipment
	/// </summary>
	/// <param name="index">Index of equipment to be enhanced</param>
	public void UpgradeEquipment(int index)
	{
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite(equipmentData[index], newEquip);
		
		// Only the level changes; sub option values stay as they were.
		newEquip.enhanceLevel ++;

		equipmentData[index] = newEquip.GetJsonData();
		DataUpdated();
	}

	/// <summary>
	/// Raises or lowers the enhancement level by one and adjusts the sub option values
	/// </summary>
	/// <param name="index">Index of equipment</param>
	/// <param name="succeed">If set to <c>true</c> succeed.</param>
	public void TranscendEquipment(int index, bool succeed)
	{
		float value = 0.0f;
		// A failed attempt lowers the level by one and subtracts the same per-option step that
		// success would add.
		int signState = succeed ? 1 : -1;

		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite(equipmentData[index], newEquip);

		newEquip.enhanceLevel += signState;

		// The step for ATK and DEF comes from mainOption1 even for slots 2 and 3; for example ATK
		// adds 0.04 × 200 = 8 when the main value is 200.
		value = GetSubOptStep(newEquip.subOption1.option, newEquip.subOption1.value, newEquip.levelReq, newEquip.mainOption1.value, newEquip.enhanceLevel);
		newEquip.subOption1.value += (value * signState);

		value = GetSubOptStep(newEquip.subOption2.option, newEquip.subOption2.value, newEquip.levelReq, newEquip.mainOption1.value, newEquip.enhanceLevel);
		newEquip.subOption2.value += (value * signState);

		value = GetSubOptStep(newEquip.subOption3.option, newEquip.subOption3.value, newEquip.levelReq, newEquip.mainOption1.value, newEquip.enhanceLevel);
		newEquip.subOption3.value += (value * signState);

		equipmentData[index] = newEquip.GetJsonData();
		DataUpdated();
	}

	/// <summary>
	/// Gets the option sheet value
	/// </summary>
	/// <returns>The sub option step.</returns>
	/// <param name="opt">Option type</param>
	/// <param name="value">Value</param>
	/// <param name="levelReq">Level req for more dynamic calculation</param>
	float GetSubOptStep(Options opt, float value, int levelReq, float baseVal, int enhanceLv)
	{
		// Options not listed, including None, give a step of 0, so empty slots stay unchanged.
		float newValue = 0f;

		switch (opt)
		{
			case Options.ATK:
				newValue = 0.04f * baseVal;
			break;
			case Options.CRIT:
				newValue = 0.5f;
			break;
			case Options.DEF:
				newValue = 0.1f * baseVal;
			break;
			case Options.ASPD:
				newValue = 0.5f;
			break;
			case Options.HP:
				newValue = 3 * levelReq;
			break;
			case Options.HP_regen:
				newValue = (0.05f * levelReq);
			break;
			case Options.MP:
				newValue = 3 * levelReq;
			break;
			case Options.MP_regen:
				newValue = (0.05f * levelReq);
			break;
			case Options.CooldownReduce:
				newValue = 0.5f;
			break;
			case Options.StunResist:
				newValue = 1.5f;
			break;
			case Options.FlameResist:
				newValue = 1.5f;
			break;
			case Options.IceResist:
				newValue = 1.5f;
			break;
			case Options.PoisonResist:
				newValue = 1.5f;
			break;
			case Options.STR:
				newValue = 0.1f * levelReq;
			break;
			case Options.AGI:
				newValue = 0.1f * levelReq;
			break;
			case Options.INT:
				newValue = 0.1f * levelReq;
			break;
			case Options.VIT:
				newValue = 0.1f * levelReq;
			break;
		}

		return newValue;
	}
	#endregion
	#region RANDOMIZE GEM/JEWEL

	/// <summary>
	/// Gets the random sub opt.
	/// </summary>
	/// <returns>Socket Option Type</returns>
	/// <param name="e">Equipment being generated</param>
	/// <param name="jewelType">Jewel type</param>
	public Options RandomizeSocketOpt(Equipment e, int jewelType)
	{
		Options opt = Options.None;
		// Gives 0, 1 or 2; 1 maps to the middle option of each jewel type.
		int rnd = Random.Range(0, 3);

		switch (jewelType)
		{
			case 0:
				if(rnd == 0) opt = Options.Burst;
				else if(rnd == 2) opt = Options.Conserve;
				else opt = Options.Recharge;
			break;
			case 1:
				if(rnd == 0) opt = Options.Frenzy;
				else if(rnd == 2) opt = Options.Focus;
				else opt = Options.Temper;
			break;
			case 2:
				if(rnd == 0) opt = Options.LifeSteal;
				else if(rnd == 2) opt = Options.ManaSteal;
				else opt = Options.Resistance;
			break;
			// Jewel types other than 0 to 2 yield None, which RandomizeSocketOptValue turns into
			// 0.
			default:
			break;
		}

		return opt;
	}

	/// <summary>
	/// Randomizes the socket option value.
	/// </summary>
	/// <returns>The socket option value.</returns>
	/// <param name="e">Equipment being generated</param>
	/// <param name="opt">Options type of the value being calculated</param>
	public float RandomizeSocketOptValue(Equipment e, Options opt, Rarity r)
	{
		float value = 0;

		switch (opt)
		{
			case Options.Burst:
				value = Burst(r);
				break;
			case Options.Conserve:
				value = Conserve(r);
				break;
			case Options.Recharge:
				value = Recharge(r);
				break;
			case Options.Frenzy:
				value = Frenzy(r);
				break;
			case Options.Focus:
				value = Focus(r);
				break;
			case Options.Temper:
				value = Temper(r);
				break;
			case Options.LifeSteal:
				value = LifeSteal(r);
				break;
			case Options.ManaSteal:
				value = ManaSteal(r);
				break;
			case Options.Resistance:
				value = Resistance(r);
				break;
			default:
				break;
		}
		return value;
	}

	/// <summary>
	/// Reroll options into socket of an equipment
	/// </summary>
	/// <param name="index">Index of id</param>
	/// <param name="jewelType">Jewel Type</param>
	/// <param name="r">Rarity to reroll into</param>
	/// <param name="slotA">If set to <c>true</c> slot A.</param>
	public void RerollSocketOption(int index, int jewelType, Rarity r, bool slotA)
	{
		newEquip = ScriptableObject.CreateInstance<Equipment>();
		JsonUtility.FromJsonOverwrite(equipmentData[index], newEquip);
		
		// slotA true writes socket1, false writes socket2; the other socket is kept.
		if(slotA)
		{
			newEquip.socket1.option = RandomizeSocketOpt(newEquip, jewelType);
			newEquip.socket1.value = RandomizeSocketOptValue(newEquip, newEquip.socket1.option, r);
		}
		else
		{
			newEquip.socket2.option = RandomizeSocketOpt(newEquip, jewelType);
			newEquip.socket2.value = RandomizeSocketOptValue(newEquip, newEquip.socket2.option, r);
		}

		//saving this equipment changes into stock
		equipmentData[index] = newEquip.GetJsonData();

		DataUpdated();
	}
	#endregion
	#region Sub Option Calculations

	float RandomizeEnhancement(){
		float result;
		
		// Gives an integer from 0 to 99: 0 to 40 (41 percent) give level 0, 41 to 70 give 1, 71 to
		// 80 give 2, 81 to 90 give 3, 91 to 95 give 4, and 96 to 99 give 5.
		float no = Random.Range(0, 100);
		if (no >= 0 && no <= 40)
			result = 0;
		else if (no > 40 && no <= 70)
			result = 1;
		else if (no > 70 && no <= 80)
			result = 2;
		else if (no > 80 && no <= 90)
			result = 3;
		else if (no > 90 && no <= 95)
			result = 4;
		else
			result = 5;
		return result;
	}

	/// <summary>
	/// The min argument is ignored; the result is a tenth-step of max chosen by the enhancement
	/// tier, so max 40 with a roll of 4 gives 4 / 10 × 40 = 16.
	/// </summary>
	float RandomizeValue(float min, float max)
	{
		float rndValue = 0;

		if(currentEnhance >= 0 && currentEnhance < 5)
		{
			float rnd = Random.Range(0, 100);
			// Integer Range excludes the upper bound, so this tier rolls 1 to 2, 3 to 4, or a
			// float from 5 to 7 that is then rounded up.
			if (rnd >= 0 && rnd <= 20)
				rndValue = Random.Range(1, 3);
			else if (rnd > 20 && rnd <= 70)
				rndValue = Random.Range(3, 5);
			else
				rndValue = Random.Range(5f, 7f);
		}
		else if(currentEnhance >= 5 && currentEnhance < 10)
		{
			float rnd = Random.Range(0, 100);
			// The roll is an integer from 0 to 99, and 0 falls into the else branch here and in
			// the tiers below.
			if (rnd > 0 && rnd <= 60)
				rndValue = Random.Range(3, 5);
			else
				rndValue = Random.Range(5, 7);
		}
		else if(currentEnhance >= 10 && currentEnhance < 15)
		{
			float rnd = Random.Range(0, 100);
			if (rnd > 0 && rnd <= 80)
				rndValue = Random.Range(5, 7);
			else
				rndValue = Random.Range(7, 10);
		}
		else if(currentEnhance >= 15  && currentEnhance <= 20 )
		{
			float rnd = Random.Range(0, 100);
			if (rnd > 0 && rnd <= 30)
				rndValue = Random.Range(7, 11);
			else
				rndValue = Random.Range(11, 14);
		}
		else //if +20 above
		{
			// Above level 20 the range grows by one per level: at level 25 min2 is 11 and max2 is
			// 18.
			float min2 = (currentEnhance - 20) + 6;
			float max2 = (currentEnhance - 20) + 13;
			float rnd = Random.Range(0, 100);
			if(rnd >  0 && rnd <= 30)
				rndValue = Random.Range(min2, 0.7f * max2);
			else
				rndValue = Random.Range(0.7f * max2, max2);
		}

		// The roll is rounded up before scaling, so the result is always a whole tenth of max.
		rndValue = Mathf.CeilToInt(rndValue);
		rndValue = (rndValue / 10) * max;

		// The result is never 0, but it can exceed max when the roll goes above 10.
		if(rndValue == 0) rndValue = 1;

		return rndValue;
	}

	float RoundValue(float value){
		return Mathf.CeilToInt(value);
	}

	float Atk(Equipment e){
		// ATK is a percentage of the main option value: a result of 16 on a main value of 200
		// gives 0.16 × 200 = 32.
		float val = RandomizeValue(1, 40) / 100f;
		return RoundValue(val * e.mainOption1.value);
	}

	float Crit(){
		return RandomizeValue(0.5f, 5);
	}

	float Def(Equipment e){
		float val = RandomizeValue(50, 100) / 100f;
		return RoundValue(val * e.mainOption1.value);
	}

	float Aspd(){
		return RandomizeValue(0.5f, 5);
	}

	float HP(Equipment e){
		float value = RandomizeValue(5, 30);
		// HP and MP scale with the level requirement, so the same roll gives more on higher-level
		// gear.
		return RoundValue(value * e.levelReq);
	}

	float MP(Equipment e){
		float value = RandomizeValue(5, 30);
		return RoundValue(value * e.levelReq);
	}

	float HpRegen(Equipment e){
		float value = RandomizeValue(10, 50) / 100f;
		return RoundValue(value * e.levelReq);
	}

	float MpRegen(Equipment e){
		float value = RandomizeValue(10, 50) / 100f;
		return RoundValue(value * e.levelReq);
	}

	float CooldownReduce(){
		return RandomizeValue(0.5f, 5);
	}

	float StunResist(){
		return RandomizeValue(5, 15);
	}

	float FlameResist(){
		return RandomizeValue(5, 15);
	}

	float IceResist(){
		return RandomizeValue(5, 15);
	}

	float PoisonResist(){
		return RandomizeValue(5, 15);
	}

	float STR(Equipment e){
		// The level requirement is the max, so stats are a tenth-step of the level requirement,
		// rounded up.
		return RoundValue(RandomizeValue(1, e.levelReq));
	}

	float AGI(Equipment e){
		return RoundValue(RandomizeValue(1, e.levelReq));
	}

	float INT(Equipment e){
		return RoundValue(RandomizeValue(1, e.levelReq));
	}

	float VIT(Equipment e){
		return RoundValue(RandomizeValue(1, e.levelReq));
	}

	#endregion
	#region Sub Option Calcualtions (Jewel)
	float RandomizeJewelValue(float min, float max, Rarity r)
	{
		float rndValue = 0;

		switch (r)
		{
			case Rarity.common:
				// Float ranges are rounded to the nearest whole number, so common gives 1 to 4,
				// rare 3 to 8 and epic 7 to 10; any other rarity leaves 0.
				rndValue = Random.Range(1f, 4f);
			break;
			case Rarity.rare:
				rndValue = Random.Range(3f, 8f);
			break;
			case Rarity.epic:
				rndValue = Random.Range(7f, 10f);
			break;
		}

		rndValue = Mathf.RoundToInt(rndValue);
		rndValue *= 10;
		
		// The rounded roll becomes a percent of the span: rare rolling 5 on a 1 to 15 span gives 1
		// + 0.5 × 14 = 8.
		rndValue = min + (rndValue / 100f * (max - min));

		if(rndValue == 0) rndValue = 1;

		return rndValue;
	}

	float Burst(Rarity r){
		return RandomizeJewelValue(1, 15, r);
	}

	float Conserve(Rarity r){
		return RandomizeJewelValue(1, 15, r);
	}

	float Recharge(Rarity r){
		return RandomizeJewelValue(1, 7.5f, r);
	}

	float Frenzy(Rarity r){
		return RandomizeJewelValue(1, 20, r);
	}

	float Focus(Rarity r){
		return RandomizeJewelValue(1, 15, r);
	}

	float Temper(Rarity r){
		return RandomizeJewelValue(1, 20, r);
	}

	float LifeSteal(Rarity r){
		return RandomizeJewelValue(1, 7.5f, r);
	}

	float ManaSteal(Rarity r){
		return RandomizeJewelValue(1, 7.5f, r);
	}

	float Resistance(Rarity r){
		return RandomizeJewelValue(1, 15, r);
	}
	#endregion
	#endregion
	#region Consumables
	/// <summary>
	/// Rebuilds the id to index map after the list is reordered; later duplicate ids are ignored
	/// and keep the first index.
	/// </summary>
	public void RefactorConsumable(List<Item> list)
	{
		conDic.Clear();
		if(list == null || list.Count == 0) return;

		for (int i = 0; i < list.Count; i++)
		{
			try{
				conDic.Add(list[i].id, i);
			}catch{}
		}
	}
	#endregion
	#region Materials
	public void RefactorMaterial(List<Item> list)
	{
		matDic.Clear();
		if(list == null || list.Count == 0) return;
		
		for (int i = 0; i < list.Count; i++)
		{
			try{
				matDic.Add(list[i].id, i);
			}catch{}
		}
	}

	public void DeleteConsumable(string key){
		// Deleting only zeroes the amount and drops the map entry; the caller must also remove the
		// entry from consumeData.
		consumeDatabase.SetSavedValue(key, 0);
		conDic.Remove(key);
	}

	public void DeleteMaterial(string key){
		materialDatabase.SetSavedValue(key, 0);
		matDic.Remove(key);
	}

	/// <summary>
	/// Reduce the amount of item and change data onto list
	/// </summary>
	/// <param name="key">Material ID</param>
	/// <param name="amount">Amount</param>
	public void ReduceMaterial(string key, int amount){
		newItem = materialDatabase.GetItem(key);
		// The amount is not clamped, so reducing by more than is held stores a negative amount.
		int newAmt = newItem.amount - amount;
		if(matDic.ContainsKey(newItem.id)){
			newItem.amount = newAmt; 
			ChangeDataAt(matDic[newItem.id], newItem.GetJsonData(), ItemCategory.material);
			materialDatabase.SetSavedValue(newItem.id, newItem.amount);
		}
	}
	/// <summary>
	/// Change the amount of item and change data onto list
	/// </summary>
	/// <param name="key">Material ID</param>
	/// <param name="amount">Amount</param>
	public void ChangeMaterialAmount(string key, int amount){
		newItem = materialDatabase.GetItem(key);
		if(matDic.ContainsKey(newItem.id)){
			newItem.amount = amount; 
			ChangeDataAt(matDic[newItem.id], newItem.GetJsonData(), ItemCategory.material);
			materialDatabase.SetSavedValue(newItem.id, newItem.amount);
		}
	}

	/// <summary>
	/// Unlike the material version, this doesn't check whether the amount was already saved.
	/// </summary>
	public void ReduceConsume(string key, int amount){
		newItem = consumeDatabase.GetItem(key);
		int newAmt = newItem.amount - amount;
		if(conDic.ContainsKey(newItem.id)){
			newItem.amount = newAmt; 
			ChangeDataAt(conDic[newItem.id], newItem.GetJsonData(), ItemCategory.consume);
			consumeDatabase.SetSavedValue(newItem.id, newItem.amount);
		}
	}
	#endregion
	#region Save Data
	/// <summary>
	/// Saves the inventory data. Converting it first to nearest string joint
	/// </summary>
	public void SaveInventoryData(){
		// Entries are joined with '|' and categories with '^', so neither character may appear in
		// any item's JSON or loading splits it wrongly.
		string eqt = string.Join("|", equipmentData.ToArray());
		string mat = string.Join("|", materialData.ToArray());
		string con = string.Join("|", consumeData.ToArray());

		string[] data = new string[]{eqt, mat, con};
		string saveData = string.Join("^", data);

		PlayerPrefs.SetString("inventory", saveData);
	}

	/// <summary>
	/// Loads the inventory data. Converting it one by one on a string array and writing it to new data
	/// </summary>
	public void LoadInventoryData(){
		
		// With no save, amounts are reset because the database assets may still hold amounts from
		// an earlier session.
		if(!PlayerPrefs.HasKey("inventory")){
			if(materialDatabase) materialDatabase.ResetAmountData();
			if(consumeDatabase) consumeDatabase.ResetAmountData();
			return;
		}

		string savedData = PlayerPrefs.GetString("inventory");
		// An older save with fewer than three '^' parts makes the split[1] or split[2] lookups
		// throw.
		string[] split = savedData.Split('^');
		if(!string.IsNullOrEmpty(split[0]))
		{
			string[] spl1 = split[0].Split('|');
			for (int i = 0; i < spl1.Length; i++)
			{
				equipmentData.Add(spl1[i]);
			}
			if(equipmentData.Count >= 60) equipmentFull = true;
		}
		if(!string.IsNullOrEmpty(split[1]))
		{
			string[] spl2 = split[1].Split('|');
			for (int i = 0; i < spl2.Length; i++)
			{
				materialData.Add(spl2[i]);

				// Only id and amount are read from each saved entry, to restore the database
				// amounts and the id to index map.
				Item newItem = ScriptableObject.CreateInstance<Item>();
				JsonUtility.FromJsonOverwrite(spl2[i], newItem);

				materialDatabase.SetSavedValue(newItem.id, newItem.amount);
				try{
					matDic.Add(newItem.id, i);
				}catch{}
			}
		}
		if(!string.IsNullOrEmpty(split[2]))
		{
			string[] spl3 = split[2].Split('|');
			for (int i = 0; i < spl3.Length; i++)
			{
				consumeData.Add(spl3[i]);
				
				Item newItem = ScriptableObject.CreateInstance<Item>();
				JsonUtility.FromJsonOverwrite(spl3[i], newItem);
				
				consumeDatabase.SetSavedValue(newItem.id, newItem.amount);
				try{
					conDic.Add(newItem.id, i);
				}catch{}
			}
		}
	}

	#region Editing Content of Inventory (for Item window, etc)

	public void CopyList(List<string> source, ItemCategory cat){
		switch (cat)
		{
			case ItemCategory.equip:
				equipmentData.Clear();
				// The source list is cleared first and then the caller's list is used directly, so
				// later changes by the caller also change the inventory.
				equipmentData = source;
				break;
			case ItemCategory.material:
				materialData.Clear();
				materialData = source;
				break;
			case ItemCategory.consume:
				consumeData.Clear();
				consumeData = source;
				break;
			default:
				break;
		}

		DataUpdated();
	}

	public void RemoveAt(int index, ItemCategory cat){
		switch (cat)
		{
			case ItemCategory.equip:
				equipmentData.RemoveAt(index);
				// Returned equipment can push the count past 60, so the flag follows the count.
				equipmentFull = equipmentData.Count >= 60;
				break;
			case ItemCategory.material:
				// Removing from the middle shifts later indices, so matDic or conDic must be
				// rebuilt with the Refactor methods afterwards.
				materialData.RemoveAt(index);
				break;
			case ItemCategory.consume:
				consumeData.RemoveAt(index);
				break;
			default:
				break;
		}
		try{
			MainMenu.instance.inventory.SetSortFalse(cat);
		}catch{}
		DataUpdated();
	}

	public void ChangeDataAt(int index, string newData, ItemCategory cat){
		switch (cat)
		{
			case ItemCategory.equip:
				equipmentData[index] = newData;
				break;
			case ItemCategory.material:
				materialData[index] = newData;
				break;
			case ItemCategory.consume:
				consumeData[index] = newData;
				break;
			default:
				break;
		}
		try{
			MainMenu.instance.inventory.SetSortFalse(cat);
		}catch{}
		DataUpdated();
	}

	#endregion

	public void DataUpdated(){
		// Changes made during combat don't start the save timer, so they are saved only with the
		// next change outside combat.
		if(isInCombat)return;
		changed = true;
		changedCounter = 0;
	}

	#endregion
	
	#region Craft Materials
	/// <summary>
	/// Only the exact level requirements 1, 10, 20, 30 and 40 map to a material; any other level
	/// gives none.
	/// </summary>
	public static CraftMaterials GetIngotMaterial(int levelReq){
		switch (levelReq)
		{
			case 1: return CraftMaterials.ironbar;
			case 10: return CraftMaterials.ironbar;
			case 20: return CraftMaterials.silverbar;
			case 30: return CraftMaterials.goldbar;
			case 40: return CraftMaterials.titaniumbar;
			default: return CraftMaterials.none;
		}
	}

	public static CraftMaterials GetClothMaterial(int levelReq){
		switch (levelReq)
		{
			case 1: return CraftMaterials.cloth;
			case 10: return CraftMaterials.cloth;
			case 20: return CraftMaterials.fabric;
			case 30: return CraftMaterials.hide;
			case 40: return CraftMaterials.leather;
			default: return CraftMaterials.none;
		}
	}

	public static CraftMaterials GetSoulMaterial(int areaIndex){
		switch (areaIndex)
		{
			case 1: return CraftMaterials.voids;
			case 2: return CraftMaterials.wind;
			case 3: return CraftMaterials.water;
			case 4: return CraftMaterials.fire;
			// Area 99 picks a random area from 1 to 4, since the upper bound 5 is excluded.
			case 99: int rnd = Random.Range(1, 5); return GetSoulMaterial(rnd); 
			default: return CraftMaterials.none;
		}
	}
	#endregion

	//just some variables to be used in above code
	Equipment newEquip;
	float original1, original2;
	Item newItem;
}
