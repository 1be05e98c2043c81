/*
 * Copies about fifty PlayerPrefs entries into one '$'-separated string and restores them from such
 * a string. Save reads each key into a fixed slot of a 50-entry array, joins the slots into
 * allData, then encodes allData into byteData. Load splits a string on '$' and writes each slot
 * back to the key with the same index. ConvertFromByte decodes bytes back into a string that Load
 * accepts. Save and Load share no state; they depend only on the key at each index being the same
 * in both methods.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class SaveData : MonoBehaviour
{
	/// <summary>
	/// These are the PlayerPrefs keys that Save reads and Load writes. Each key owns one fixed slot
	/// in the '$'-joined record, so moving a key to another slot breaks records that were written
	/// with the old order.
	/// </summary>
	const string alasterData = "alaster_attributes";
	const string ednaData = "edna_attributes";
	const string gameData = "gamedata";
	const string inventoryData = "inventory";
	const string consumeData = "consumable";
	const string lastReward = "LastReward";
	const string lastRewardTime = "LastRewardTime";
	const string louisaData = "louisa_attributes";
	const string selected = "selected";
	const string getOffer = "getOffer";

	const string xmas_a = "costume_alaster_1";
	const string xmas_e = "costume_edna_1";
	const string xmas_l = "costume_louisa_1";
	const string brave_a = "costume_alaster_2";
	const string brave_e = "costume_edna_2";
	const string brave_l = "costume_louisa_2";
	const string lny_a = "costume_alaster_3";
	const string lny_e = "costume_edna_3";
	const string lny_l = "costume_louisa_3";

	const string soulData = "soul_attributes";
	const string casual_a = "costume_alaster_4";
	const string casual_e = "costume_edna_4";
	const string casual_l = "costume_louisa_4";
	const string casual_s = "costume_soul_1";
	const string xmas_s = "costume_soul_2";
	const string brave_s = "costume_soul_3";
	const string lny_s = "costume_soul_4";
	const string achievements = "achievements";

	const string elysian_a = "costume_alaster_5";
	const string elysian_e = "costume_edna_5";
	const string elysian_l = "costume_louisa_5";
	const string elysian_s = "costume_soul_5";

	const string dq0claim = "task0_claimed";
	const string dq1claim = "task1_claimed";
	const string dq2claim = "task2_claimed";
	const string dqclaim = "task_all_claimed";

	const string dbooster = "dailyBoosterQuota";

	const string ch_treasure = "entry_treasure";
	const string ch_march = "entry_march";
	const string ch_chaos = "entry_chaos";

	const string wf_a = "costume_alaster_6";
	const string wf_e = "costume_edna_6";
	const string wf_l = "costume_louisa_6";
	const string wf_s = "costume_soul_6";

	const string wv_a = "costume_alaster_7";
	const string wv_e = "costume_edna_7";
	const string wv_l = "costume_louisa_7";
	const string wv_s = "costume_soul_7";

	const string lb_id = "lbId";
	const string lb_name = "lbName";

	/// <summary>
	/// Holds the record that Save last built: 50 fields joined by '$', in the index order that Load
	/// expects. Only Save assigns it.
	/// </summary>
	public string allData;
	/// <summary>
	/// Holds the ASCII bytes of allData, which Save refreshes through ConvertToByte.
	/// ConvertFromByte turns bytes like these back into a string.
	/// </summary>
	public byte[] byteData;

	/// <summary>
	/// Takes a snapshot of the current PlayerPrefs values, so allData and byteData are only up to
	/// date after this has run.
	/// </summary>
	public void Save()
	{
		// The length 50 fixes the field count, and Join puts 49 '$' separators between the fields.
		// A new field needs a larger array, the next free index here, and a matching check at the
		// same index in Load.
		string[] mdataArray = new string[50];
		mdataArray[0] = PlayerPrefs.GetString(alasterData);
		mdataArray[1] = PlayerPrefs.GetString(ednaData);
		mdataArray[2] = PlayerPrefs.GetString(gameData);
		mdataArray[3] = PlayerPrefs.GetString(inventoryData);
		mdataArray[4] = PlayerPrefs.GetString(consumeData);
		// GetInt returns 0 for a missing key. An unset int key is therefore saved as "0", and Load
		// later writes 0 to it, which creates the key.
		mdataArray[5] = PlayerPrefs.GetInt(lastReward).ToString();
		mdataArray[6] = PlayerPrefs.GetString(lastRewardTime);
		mdataArray[7] = PlayerPrefs.GetString(louisaData);
		mdataArray[8] = PlayerPrefs.GetString(selected);
		// Read with HasKey, so an unset key is saved empty and Load leaves it unset.
		mdataArray[9] = PlayerPrefs.HasKey(getOffer) ? PlayerPrefs.GetInt(getOffer).ToString() : "";

		mdataArray[10] = PlayerPrefs.GetInt(xmas_a).ToString();
		mdataArray[11] = PlayerPrefs.GetInt(xmas_e).ToString();
		mdataArray[12] = PlayerPrefs.GetInt(xmas_l).ToString();
		mdataArray[13] = PlayerPrefs.GetInt(brave_a).ToString();
		mdataArray[14] = PlayerPrefs.GetInt(brave_e).ToString();
		mdataArray[15] = PlayerPrefs.GetInt(brave_l).ToString();
		mdataArray[16] = PlayerPrefs.GetInt(lny_a).ToString();
		mdataArray[17] = PlayerPrefs.GetInt(lny_e).ToString();
		mdataArray[18] = PlayerPrefs.GetInt(lny_l).ToString();

		// GetString returns an empty string for a missing key. An unset string key is saved as ""
		// and Load skips it.
		mdataArray[19] = PlayerPrefs.GetString(soulData);
		mdataArray[20] = PlayerPrefs.GetInt(casual_a).ToString();
		mdataArray[21] = PlayerPrefs.GetInt(casual_e).ToString();
		mdataArray[22] = PlayerPrefs.GetInt(casual_l).ToString();
		mdataArray[23] = PlayerPrefs.GetInt(casual_s).ToString();
		mdataArray[24] = PlayerPrefs.GetInt(xmas_s).ToString();
		mdataArray[25] = PlayerPrefs.GetInt(brave_s).ToString();
		mdataArray[26] = PlayerPrefs.GetInt(lny_s).ToString();
		mdataArray[27] = PlayerPrefs.GetString(achievements);

		mdataArray[28] = PlayerPrefs.GetInt(elysian_a).ToString();
		mdataArray[29] = PlayerPrefs.GetInt(elysian_e).ToString();
		mdataArray[30] = PlayerPrefs.GetInt(elysian_l).ToString();
		mdataArray[31] = PlayerPrefs.GetInt(elysian_s).ToString();

		mdataArray[32] = PlayerPrefs.GetInt(dq0claim).ToString();
		mdataArray[33] = PlayerPrefs.GetInt(dq1claim).ToString();
		mdataArray[34] = PlayerPrefs.GetInt(dq2claim).ToString();
		mdataArray[35] = PlayerPrefs.GetInt(dqclaim).ToString();

		// Index 9 and this field are the only int fields read with HasKey. They are the only int
		// keys whose absence survives a save and load round trip.
		mdataArray[36] = PlayerPrefs.HasKey(dbooster) ? PlayerPrefs.GetInt(dbooster).ToString() : "";

		mdataArray[37] = PlayerPrefs.GetInt(ch_treasure).ToString();
		mdataArray[38] = PlayerPrefs.GetInt(ch_march).ToString();
		mdataArray[39] = PlayerPrefs.GetInt(ch_chaos).ToString();
		
		mdataArray[40] = PlayerPrefs.GetInt(wf_a).ToString();
		mdataArray[41] = PlayerPrefs.GetInt(wf_e).ToString();
		mdataArray[42] = PlayerPrefs.GetInt(wf_l).ToString();
		mdataArray[43] = PlayerPrefs.GetInt(wf_s).ToString();

		mdataArray[44] = PlayerPrefs.GetInt(wv_a).ToString();
		mdataArray[45] = PlayerPrefs.GetInt(wv_e).ToString();
		mdataArray[46] = PlayerPrefs.GetInt(wv_l).ToString();
		mdataArray[47] = PlayerPrefs.GetInt(wv_s).ToString();

		mdataArray[48] = PlayerPrefs.GetString(lb_id).ToString();
		mdataArray[49] = PlayerPrefs.GetString(lb_name).ToString();
			
		// Uses the same separator that Load splits on, so slot i here becomes arr[i] there.
		allData = string.Join("$", mdataArray);

		// Must come after allData is assigned, because it encodes whatever allData holds at call
		// time.
		ConvertToByte();
	}

	/// <summary>
	/// Restores preferences from a record made by Save, matching fields by position. A null
	/// argument throws at Split. The method returns nothing and does not call PlayerPrefs.Save.
	/// </summary>
	public void Load(string savedata)
	{
		// Split gives one more entry than there are separators. For example, a record with 39 '$'
		// gives arr.Length 40, so only the checks up to index 39 pass and the keys for slots 40 to
		// 49 keep their current values.
		string[] arr = savedata.Split('$');
		// Each check guards against a short record and against an empty field. An empty field
		// leaves the existing preference as it is rather than clearing it.
		if (arr.Length > 0 && !string.IsNullOrEmpty(arr[0]))
			PlayerPrefs.SetString(alasterData, arr[0]);
		if (arr.Length > 1 && !string.IsNullOrEmpty(arr[1]))
			PlayerPrefs.SetString(ednaData, arr[1]);
		if (arr.Length > 2 && !string.IsNullOrEmpty(arr[2]))
			PlayerPrefs.SetString(gameData, arr[2]);
		if (arr.Length > 3 && !string.IsNullOrEmpty(arr[3]))
			PlayerPrefs.SetString(inventoryData, arr[3]);
		if (arr.Length > 4 && !string.IsNullOrEmpty(arr[4]))
			PlayerPrefs.SetString(consumeData, arr[4]);
		if (arr.Length > 5 && !string.IsNullOrEmpty(arr[5]))
			PlayerPrefs.SetInt(lastReward, int.Parse(arr[5]));
		if (arr.Length > 6 && !string.IsNullOrEmpty(arr[6]))
			PlayerPrefs.SetString(lastRewardTime, arr[6]);
		if (arr.Length > 7 && !string.IsNullOrEmpty(arr[7]))
			PlayerPrefs.SetString(louisaData, arr[7]);
		if (arr.Length > 8 && !string.IsNullOrEmpty(arr[8]))
			PlayerPrefs.SetString(selected, arr[8]);
		if (arr.Length > 9 && !string.IsNullOrEmpty(arr[9]))
			PlayerPrefs.SetInt(getOffer, int.Parse(arr[9]));

		if (arr.Length > 10 && !string.IsNullOrEmpty(arr[10]))
			PlayerPrefs.SetInt(xmas_a, int.Parse(arr[10]));
		if (arr.Length > 11 && !string.IsNullOrEmpty(arr[11]))
			PlayerPrefs.SetInt(xmas_e, int.Parse(arr[11]));
		if (arr.Length > 12 && !string.IsNullOrEmpty(arr[12]))
			PlayerPrefs.SetInt(xmas_l, int.Parse(arr[12]));
		if (arr.Length > 13 && !string.IsNullOrEmpty(arr[13]))
			PlayerPrefs.SetInt(brave_a, int.Parse(arr[13]));
		if (arr.Length > 14 && !string.IsNullOrEmpty(arr[14]))
			PlayerPrefs.SetInt(brave_e, int.Parse(arr[14]));
		if (arr.Length > 15 && !string.IsNullOrEmpty(arr[15]))
			PlayerPrefs.SetInt(brave_l, int.Parse(arr[15]));
		if (arr.Length > 16 && !string.IsNullOrEmpty(arr[16]))
			PlayerPrefs.SetInt(lny_a, int.Parse(arr[16]));
		if (arr.Length > 17 && !string.IsNullOrEmpty(arr[17]))
			PlayerPrefs.SetInt(lny_e, int.Parse(arr[17]));
		if (arr.Length > 18 && !string.IsNullOrEmpty(arr[18]))
			PlayerPrefs.SetInt(lny_l, int.Parse(arr[18]));

		// Slot 19 holds a string, unlike the int slots around it, so it is copied without parsing.
		if (arr.Length > 19 && !string.IsNullOrEmpty(arr[19]))
			PlayerPrefs.SetString(soulData, arr[19]);
		if (arr.Length > 20 && !string.IsNullOrEmpty(arr[20]))
			PlayerPrefs.SetInt(casual_a, int.Parse(arr[20]));
		if (arr.Length > 21 && !string.IsNullOrEmpty(arr[21]))
			PlayerPrefs.SetInt(casual_e, int.Parse(arr[21]));
		if (arr.Length > 22 && !string.IsNullOrEmpty(arr[22]))
			PlayerPrefs.SetInt(casual_l, int.Parse(arr[22]));
		if (arr.Length > 23 && !string.IsNullOrEmpty(arr[23]))
			PlayerPrefs.SetInt(casual_s, int.Parse(arr[23]));
		if (arr.Length > 24 && !string.IsNullOrEmpty(arr[24]))
			PlayerPrefs.SetInt(xmas_s, int.Parse(arr[24]));
		if (arr.Length > 25 && !string.IsNullOrEmpty(arr[25]))
			PlayerPrefs.SetInt(brave_s, int.Parse(arr[25]));
		if (arr.Length > 26 && !string.IsNullOrEmpty(arr[26]))
			PlayerPrefs.SetInt(lny_s, int.Parse(arr[26]));
		// Slot 27 is also a string field and is stored as it is.
		if (arr.Length > 27 && !string.IsNullOrEmpty(arr[27]))
			PlayerPrefs.SetString(achievements, arr[27]);

		if (arr.Length > 28 && !string.IsNullOrEmpty(arr[28]))
			PlayerPrefs.SetInt(elysian_a, int.Parse(arr[28]));
		if (arr.Length > 29 && !string.IsNullOrEmpty(arr[29]))
			PlayerPrefs.SetInt(elysian_e, int.Parse(arr[29]));
		if (arr.Length > 30 && !string.IsNullOrEmpty(arr[30]))
			PlayerPrefs.SetInt(elysian_l, int.Parse(arr[30]));
		if (arr.Length > 31 && !string.IsNullOrEmpty(arr[31]))
			PlayerPrefs.SetInt(elysian_s, int.Parse(arr[31]));

		if (arr.Length > 32 && !string.IsNullOrEmpty(arr[32]))
			PlayerPrefs.SetInt(dq0claim, int.Parse(arr[32]));
		if (arr.Length > 33 && !string.IsNullOrEmpty(arr[33]))
			PlayerPrefs.SetInt(dq1claim, int.Parse(arr[33]));
		if (arr.Length > 34 && !string.IsNullOrEmpty(arr[34]))
			PlayerPrefs.SetInt(dq2claim, int.Parse(arr[34]));
		if (arr.Length > 35 && !string.IsNullOrEmpty(arr[35]))
			PlayerPrefs.SetInt(dqclaim, int.Parse(arr[35]));

		// Slot 36 is left empty by Save when the key was unset. In that case the key stays unset
		// here too.
		if (arr.Length > 36 && !string.IsNullOrEmpty(arr[36]))
			PlayerPrefs.SetInt(dbooster, int.Parse(arr[36]));
		
		if (arr.Length > 37 && !string.IsNullOrEmpty(arr[37]))
			PlayerPrefs.SetInt(ch_treasure, int.Parse(arr[37]));
		if (arr.Length > 38 && !string.IsNullOrEmpty(arr[38]))
			PlayerPrefs.SetInt(ch_march, int.Parse(arr[38]));
		if (arr.Length > 39 && !string.IsNullOrEmpty(arr[39]))
			PlayerPrefs.SetInt(ch_chaos, int.Parse(arr[39]));

		if (arr.Length > 40 && !string.IsNullOrEmpty(arr[40]))
			PlayerPrefs.SetInt(wf_a, int.Parse(arr[40]));
		if (arr.Length > 41 && !string.IsNullOrEmpty(arr[41]))
			PlayerPrefs.SetInt(wf_e, int.Parse(arr[41]));
		if (arr.Length > 42 && !string.IsNullOrEmpty(arr[42]))
			PlayerPrefs.SetInt(wf_l, int.Parse(arr[42]));
		if (arr.Length > 43 && !string.IsNullOrEmpty(arr[43]))
			PlayerPrefs.SetInt(wf_s, int.Parse(arr[43]));

		if (arr.Length > 44 && !string.IsNullOrEmpty(arr[44]))
			PlayerPrefs.SetInt(wv_a, int.Parse(arr[44]));
		if (arr.Length > 45 && !string.IsNullOrEmpty(arr[45]))
			PlayerPrefs.SetInt(wv_e, int.Parse(arr[45]));
		if (arr.Length > 46 && !string.IsNullOrEmpty(arr[46]))
			PlayerPrefs.SetInt(wv_l, int.Parse(arr[46]));
		if (arr.Length > 47 && !string.IsNullOrEmpty(arr[47]))
			PlayerPrefs.SetInt(wv_s, int.Parse(arr[47]));

		// The last two slots are string fields and are written unparsed. They are the only fields
		// read when arr.Length is 49 or 50.
		if (arr.Length > 48 && !string.IsNullOrEmpty(arr[48]))
			PlayerPrefs.SetString(lb_id, arr[48]);
		if (arr.Length > 49 && !string.IsNullOrEmpty(arr[49]))
			PlayerPrefs.SetString(lb_name, arr[49]);
	}

	/// <summary>
	/// Encodes allData as ASCII into byteData. Save is the only caller shown.
	/// </summary>
	private void ConvertToByte()
	{
		byteData = Encoding.ASCII.GetBytes(allData);
	}

	/// <summary>
	/// Decodes the given bytes as ASCII. It does not change allData or call Load; its result is a
	/// string in the form that Load splits.
	/// </summary>
	public string ConvertFromByte(byte[] source)
	{
		return Encoding.ASCII.GetString(source);
	}
}
