/*
 * Holds the player's lasting progress, currencies, statistics, pet state and endless-mode best
 * scores in one singleton that survives scene loads, saving the whole component as JSON under the
 * "gamedata" PlayerPrefs key. Awake reads that JSON back over the fields, stashing and restoring
 * the inspector-assigned references so the save cannot replace them. Changes are batched:
 * DataUpdated and DataUpdatedLocal set dirty flags, and Update saves once a second of unscaled
 * time passes after the latest call. SaveData also saves mainData and consume, while Save writes
 * the JSON alone. Stage records live in a list indexed by stage id minus one, and statistic
 * methods also forward events to DailyQuest.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameDataManager : MonoBehaviour
{
	[Header("SaveData")]
    public static GameDataManager instance;

    public int gold;
	public int ruby;
	public int stageProgress;

	/// <summary>
	/// One record per stage, stored at stageInfo[id - 1]; a clear time of 0 means that difficulty
	/// has no record yet.
	/// </summary>
	[System.Serializable]
	public struct Stage
	{
		public bool introSeen;
		public bool clearSeen;
		public float clearTime_normal;
		public float clearTime_hard;
		public float clearTime_hell;
		public float clearTime_abyss;
	};

    [SerializeField]
    public System.Collections.Generic.List<Stage> stageInfo = new System.Collections.Generic.List<Stage>();

	public int tutorialProgress;
	/// <summary>
	/// Serialized with the rest, so this unscaled-seconds total keeps growing across sessions.
	/// </summary>
	public float timeCounter;

	[Header("Statistics")]
	public int stat_demonSlain;
	public int stat_bossSlain;
	public int stat_goldEarned;
	public int stat_goldSpent;
	public int stat_rubyEarned;
	public int stat_rubySpent;
	public int stat_stageClear;
	public int stat_stageFail;
	public int stat_craft;
	public int stat_dismantle;
	public int stat_upSuccess;
	public int stat_upFail;
	public int stat_appraise;

	[Header("Pet Status")]
	public int fox_level;
	public int fox_exp;
	public int fox_hunger;
	
	public int golem_level;
	public int golem_exp;
	public int golem_hunger;

	public int fairy_level;
	public int fairy_exp;
	public int fairy_hunger;

	public bool fox_unlock;
	public bool golem_unlock;
	public bool fairy_unlock;

	[Header("Fortress Record")]
	public double fortres_alaster;
	public double fortres_edna;
	public double fortres_louisa;
	public double fortres_zerav;

	[Header("Assigned Prefabs")]
	public PlayerAttributes mainData;
	public PlayerAttributes tempData;
	public EXPDataTable expTable;
	public PlayerConsumable consume;
	/// <summary>
	/// Public, so it is written to the save too; while true, DataUpdated is ignored.
	/// </summary>
	public bool isInCombat;
	AttributeModifiers mod;
	public System.Collections.Generic.List<string> usedCodes = new System.Collections.Generic.List<string>();

	//to keep references, while reading save data file.
	PlayerAttributes tmpMain;
	PlayerAttributes tmpTemp;
	EXPDataTable tmpExp;
	PlayerConsumable tmpConsum;

    public ECConversationManager conversation;
	public GameObject dialogueUI;
	ECConversationManager tmpConv;
	GameObject ui;
	GameObject tmpUI;

	/// <summary>
	/// Dirty flags and their timers for the two save paths; each new mark restarts its timer at
	/// zero.
	/// </summary>
	bool changed;
	bool changedLocal;
	float changedCounter;
	float changedLocalCounter;

	public void DataUpdated ()
	{
        // Requests during combat are dropped, not queued, so such a change is persisted only when
        // some later save runs.
        if(isInCombat)
        { return; }

		changed = true;
		changedCounter = 0;
	}

	public void SaveData()
	{
		// JsonUtility writes the public and SerializeField fields of this component, not the
		// static instance or plain private fields.
		var data = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("gamedata", data);
		// Unlike Save, this also persists the character attributes and consumables.
		mainData.SaveAll();
		consume.Save();
	}

	public void DataUpdatedLocal()
	{
		changedLocal = true;
		changedLocalCounter = 0;
	}

	public void Save()
	{
		var data = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("gamedata", data);
	}

	private void Awake()
	{
		// The first instance survives scene loads; later copies destroy their GameObject.
		if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this.gameObject);
        }

		if (PlayerPrefs.HasKey("gamedata"))
		{
			
			//to prevent saving these prefab reference over the file.
			tmpUI = dialogueUI;
			tmpConv = conversation;
			tmpMain = mainData;
			tmpTemp = tempData;
			tmpExp = expTable;
			tmpConsum = consume;

			// FromJsonOverwrite replaces every serialized field, references included, which is why
			// the stashed references are put back right after.
			var data = PlayerPrefs.GetString("gamedata");
            JsonUtility.FromJsonOverwrite(data, this);

			mainData = tmpMain;
			tempData = tmpTemp;
			expTable = tmpExp;
			consume = tmpConsum;

			dialogueUI = tmpUI;
			conversation = tmpConv;
		}

		mod = GetComponent<AttributeModifiers>();

		// Consumables are refreshed on every Awake, after any load.
		LoadConsumableData();
	}

	void Start ()
	{
		// Ensures the stage 1 entry exists so stageInfo[0] can be read.
		if (stageInfo.Count == 0)
		{
			stageInfo.Add(new Stage());
		}
	}

	void Update()
	{
		timeCounter += Time.unscaledDeltaTime;

		if (changed)
		{
			changedCounter += Time.unscaledDeltaTime;
			// Saves once a full second passes with no new DataUpdated call; repeated calls keep
			// pushing the save back.
			if (changedCounter >= 1)
			{
				SaveData();
				changed = false;
			}
		}

		if (changedLocal)
		{
			changedLocalCounter += Time.unscaledDeltaTime;
			if (changedLocalCounter >= 1)
			{
				Save();
				changedLocal = false;
			}
		}
	}

	public void SetCombat (bool state)
	{
		isInCombat = state;
	}

	public void ToStageSelection ()
	{
		SceneManager.LoadScene("stageselect");
	}

	public PlayerAttributes LoadAlasterData ()
	{
		//to give visual appearence

		mainData.character = Character.Alaster;
		// All four loaders set the character on the same mainData and return it, so an earlier
		// caller's reference shows whichever character was loaded last.
		mainData.GetData();
		
		return mainData;
	}

	public PlayerAttributes LoadEdnaData ()
	{
		//to give visual appearence

		mainData.character = Character.Edna;
		mainData.GetData();
		
		return mainData;
	}

	public PlayerAttributes LoadLouisaData ()
	{
		//to give visual appearence

		mainData.character = Character.Louisa;
		mainData.GetData();
		
		return mainData;
	}

	public PlayerAttributes LoadSoulData ()
	{
		//to give visual appearence

		mainData.character = Character.Soul;
		mainData.GetData();
		
		return mainData;
	}

	public AttributeModifiers GetModifier ()
	{
		return mod;
	}

	public PlayerConsumable LoadConsumableData ()
	{
		consume.GetData();
		return consume;
	}

	public void AddGold (int amount)
	{
		gold += amount;
		// Balance and lifetime statistic move together; the statistic call marks the JSON for
		// saving.
		GoldEarned(amount);
	}

	public void AddRuby (int amount)
	{
		ruby += amount;
		RubyEarned(amount);
	}

	public void UseGold (int amount)
	{
		gold -= amount;
		GoldSpent(amount);
	}

	public void UseRuby (int amount)
	{
		ruby -= amount;
		RubySpent(amount);
	}

	public void SetStageProgress (int index)
	{
		// Progress only moves forward: index 4 with progress 6 leaves 6.
		if (index >= stageProgress)
		{
			stageProgress = index;
		}

		// A new empty stage entry is appended on every call, whatever the index.
		stageInfo.Add(new Stage());

		SaveData();
	}

	public void StageClear (int index, Difficulty dif, float clearTime, bool isTutorial, bool isBossRush)
	{
		// Index 0 and tutorial runs leave no record.
		if (index == 0) { return; }

		if (isTutorial) { return; }

		//initialize if stageInfo is empty data from autoclear.
		if (stageInfo.Count == 0)
		{
			stageInfo.Add(new Stage());
		}
		
		// Boss-rush clears can set best times but never advance progress; a first clear of stage 3
		// sets progress to 4.
		if (!isBossRush && index >= stageProgress)
		{
			stageProgress = index + 1;
		}

		// When the cleared stage owns the last entry, one is appended for the next stage: index 3
		// with 3 entries adds a fourth.
		if (stageInfo.Count == index)
		{
			stageInfo.Add(new Stage());
		}

		// Stage is a struct, so this is a copy; it must be written back below or the change is
		// lost.
		Stage temp = stageInfo[index - 1];

		switch (dif)
		{
			case Difficulty.normal:
				// A stored 0 first becomes 9999 so any real time beats it: 0 then a 120 clear
				// leaves 120, and a later 150 keeps 120.
				if (temp.clearTime_normal == 0)
				{
					temp.clearTime_normal = 9999;
				}
				if (clearTime < temp.clearTime_normal)
				{
					temp.clearTime_normal = clearTime;
				}
				break;

			case Difficulty.hard:
				if (temp.clearTime_hard == 0)
				{
					temp.clearTime_hard = 9999;
				}
				if (clearTime < temp.clearTime_hard)
				{
					temp.clearTime_hard = clearTime;
				}
				break;

			case Difficulty.hell:
				if (temp.clearTime_hell == 0)
				{
					temp.clearTime_hell = 9999;
				}
				if (clearTime < temp.clearTime_hell)
				{
					temp.clearTime_hell = clearTime;
				}
				break;

			case Difficulty.abyss:
				if (temp.clearTime_abyss == 0)
				{
					temp.clearTime_abyss = 9999;
				}
				if (clearTime < temp.clearTime_abyss)
				{
					temp.clearTime_abyss = clearTime;
				}
				break;
		}

		stageInfo[index - 1] = temp;

		SaveData();
	}

	public int GetStageProgress ()
	{
		return stageProgress;
	}

	public int GetGold ()
	{
		return gold;
	}

	public int GetRuby ()
	{
		return ruby;
	}

	/// <summary>
	/// Any exception from StartInteraction is swallowed so the conversation still plays.
	/// </summary>
	public void PlayConversation (string title, float delay)
	{
		try
		{
			GameManager.instance.StartInteraction();
		}
		catch
		{}
		
        StartCoroutine(converSeq(title, delay));
	}

	IEnumerator converSeq (string title, float delay)
	{	
		//to make sure ECDialogue UI instantiate before executing a conversation
		yield return new WaitForEndOfFrame();

		// The dialogue UI is built on the first conversation, then reused.
		if (ui == null)
		{
			InitDialogue();
		}
		
        conversation.PlayConversation(title, delay);
	}

	public bool IsConversationRunning ()
	{
        return PixelCrushers.DialogueSystem.DialogueManager.IsConversationActive;
	}

	public void EndConversation ()
	{
		conversation.EndConversation();
	}

	void InitDialogue ()
	{
		// Created under the NGUI root and registered as the Dialogue System's active UI.
		ui = NGUITools.AddChild(ECUIRoot.instance.gameObject, dialogueUI);
		PixelCrushers.DialogueSystem.DialogueManager.DialogueUI = ui.GetComponent<ECDialogueUI>();
	}

	public void SetTutorialHighlight (int i)
	{
		// Works only after a conversation has built the UI; before that ui is null.
		ui.GetComponent<ECDialogueUI>().SetHighlight(i);
	}

	public void SetTutorialProgress (int i)
	{
		tutorialProgress = i;
		SaveData();
	}

	public bool IntroStoryAvailable(int id)
	{
		// id is 1-based; returns true only the first time for each stage, marking it seen and
		// saving at once.
		bool introSeen = stageInfo[id - 1].introSeen;
		if (!introSeen)
		{
			Stage temp = stageInfo[id - 1];
			temp.introSeen = true;
			stageInfo[id -1] = temp;
			SaveData();

			return true;
		}
		return false;
	}

	public bool ClearStoryAvailable(int id)
	{
		// Same one-shot rule as IntroStoryAvailable, for the clear story.
		bool clearSeen = stageInfo[id - 1].clearSeen;
		if (!clearSeen)
		{
			Stage temp = stageInfo[id - 1];
			temp.clearSeen = true;
			stageInfo[id -1] = temp;
			SaveData();

			return true;
		}
		return false;
	}

	public float GetNormalBestTime(int id)
	{
		// Returns 0 if this difficulty has never been cleared.
		return stageInfo[id -1].clearTime_normal;
	}
	public float GetHardBestTime(int id)
	{
		return stageInfo[id -1].clearTime_hard;
	}
	public float GetHellBestTime(int id)
	{
		return stageInfo[id -1].clearTime_hell;
	}
	public float GetAbyssBestTime(int id)
	{
		return stageInfo[id -1].clearTime_abyss;
	}

	//for autoclear first run.
	public void InitializeStage()
	{
		// Only a save with no progress is reset: two stage prefs are removed, progress becomes 1
		// and the list holds just the stage 1 entry.
		if (stageProgress == 0)
		{
			PlayerPrefs.DeleteKey("stageEpilog");
			PlayerPrefs.DeleteKey("stageId");
			stageProgress = 1;
			stageInfo.Clear();
			stageInfo.Add(new Stage());
		}
	}

	//Stat
	public void DemonSlain (int amt)
	{
		// Statistics use DataUpdatedLocal, which saves only the JSON and is not blocked by combat.
		stat_demonSlain += amt;
		DataUpdatedLocal();
		// Any DailyQuest exception is swallowed so the statistic still counts.
		try
		{
			DailyQuest.instance.EnemyKill(amt);
		}
		catch
		{}
	}

	public void BossSlain (int amt)
	{
		stat_bossSlain += amt;
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.BossKill();
		}
		catch
		{}
	}

	public void GoldEarned (int amt)
	{
		stat_goldEarned += amt;
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.EarnMoney(amt);
		}
		catch
		{}
	}

	public void GoldSpent (int amt)
	{
		stat_goldSpent += amt;
        DataUpdatedLocal();
	}

	public void RubyEarned (int amt)
	{
		stat_rubyEarned += amt;
        DataUpdatedLocal();
	}

	public void RubySpent (int amt)
	{
		stat_rubySpent += amt;
        DataUpdatedLocal();
	}

	public void StageClear ()
	{
		stat_stageClear++;
		// The int Range excludes 15, so the selected pet loses 5 to 14 hunger per clear.
		DepleteHunger(Random.Range(5, 15));
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.StageClear();
		}
		catch
		{}
	}

	public void StageFail ()
	{
		stat_stageFail++;
        DataUpdatedLocal();
	}

	public void Craft ()
	{
		stat_craft++;
        DataUpdatedLocal();
	}

	public void Dismantle ()
	{
		stat_dismantle++;
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.Dismantle(1);
		}
		catch
		{}
	}

	public void Appraise ()
	{
		stat_appraise++;
        DataUpdatedLocal();
	}

	public void UpSuccess ()
	{
		stat_upSuccess++;
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.Upgrade();
		}
		catch
		{}
	}

	public void UpFail ()
	{
		stat_upFail++;
        DataUpdatedLocal();
		try
		{
			DailyQuest.instance.Upgrade();
		}
		catch
		{}
	}

	//bandage
	public void SetProgress35()
	{
		SetStageProgress(35);
	}

	public void DepleteHunger (int amount)
	{
        // Only the pet named in the "selectedPet" pref is affected; any other value changes
        // nothing.
        switch (PlayerPrefs.GetString("selectedPet"))
        {
            case "fox":
                fox_hunger -= amount;
                // Clamped at 0: hunger 8 minus 12 gives 0.
                if (fox_hunger < 0)
                {
                    fox_hunger = 0;
                }
                break;
            case "golem":
                golem_hunger -= amount;
				if (golem_hunger < 0)
                {
                    golem_hunger = 0;
                }
                break;
            case "fairy":
                fairy_hunger -= amount;
				if (fairy_hunger < 0)
                {
                    fairy_hunger = 0;
                }
                break;
            default:
                break;
        }
	}

	public void ResetAllHunger ()
	{
		fox_hunger = 0;
		golem_hunger = 0;
		fairy_hunger = 0;
	}

	public void SaveScore (double score, Character character)
	{
		// Keeps only each character's highest score; Soul's best goes into fortres_zerav.
		switch (character)
		{
			case Character.Alaster:
				if (score > fortres_alaster)
				{
					fortres_alaster = score;
				}
				break;
			case Character.Edna:
				if (score > fortres_edna)
				{
					fortres_edna = score;
				}
				break;
			case Character.Louisa:
				if (score > fortres_louisa)
				{
					fortres_louisa = score;
				}
				break;
			case Character.Soul:
				if (score > fortres_zerav)
				{
					fortres_zerav = score;
				}
				break;
		}

		// Writes the JSON even when the score did not improve.
		Save();
	}
}
