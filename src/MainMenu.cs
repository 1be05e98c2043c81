using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Controller of the menu scene; other scripts reach its windows through the instance, which is
/// null outside the menu scene.
/// </summary>
public class MainMenu : MonoBehaviour {

	public static MainMenu instance;

	public InventoryGUI inventory;
	public BlacksmithMenu blacksmithMenu;
	public QuestViewer dqViewer;
	public GameObject dailyGroupA;
	public PlayerStatus charRef;
	public PlayerStatusWindow statusWindow;
	public CompanionWindow companionWindow;
	public GameObject cloudsave;
	public GameObject defaultBtnSet;

	[Header ("Panels")]
	public GameObject skillWindow;
	public GameObject costumeViewer;
	public GameObject companion;
	public GameObject message;
	public GameObject boosters;
	public GameObject redeem;
	public GameObject achievement;
	public GameObject prizeBox;
	public GameObject prizeList;
	public GameObject setting;
	public GameObject worldMap;
	public GameObject quitPrompt;
	public GameObject dailyA;
	public GameObject attendance;
	public GameObject dBooster;
	public GameObject dailyB;
	public GameObject treasureChamber;
	public GameObject demonMarch;
	public GameObject chaoticDimension;

	[Header ("NPCs")]
	public GameObject blacksmith;
	public GameObject merchant;
	public Animator lea;

	public Animator invFullNotif;
	public UISlider petHunger;
	public AudioClip spendClip;
	AudioSource m_audio;

	[Header ("World map")]
	public WorldMapStage[] mapStages;
	public UILabel bestTime;
	public UILabel difficultyLabel;
	int selectedStage;

	// A stage entry on the world map: its stage number, the scene that plays it and its button.
	[System.Serializable]
	public struct WorldMapStage
	{
		public int number;
		public string scene;
		public GameObject button;
	}

	void Awake()
	{
		instance = this;
		m_audio = gameObject.AddComponent<AudioSource>();
	}

	// Finished, unclaimed daily quests raise their badge; back from a stage whose clear has a story,
	// that story plays once.
	void Start()
	{
		DailyQuest.instance.InitQuest();
		if (PlayerPrefs.HasKey("stageEpilog") && GameDataManager.instance.ClearStoryAvailable(PlayerPrefs.GetInt("stageId")))
		{
			GameDataManager.instance.PlayConversation(PlayerPrefs.GetString("stageEpilog"), 0);
		}
	}

	// Every price in the menus goes through these: too little refuses, otherwise the amount is
	// taken at once.
	public bool CanSpendGold(int amount)
	{
		GameDataManager gdm = GameDataManager.instance;
		if (gdm.gold < amount)
			return false;
		gdm.UseGold(amount);
		PlaySpendMoneyClip();
		return true;
	}

	public bool CanSpendRuby(int amount)
	{
		GameDataManager gdm = GameDataManager.instance;
		if (gdm.ruby < amount)
			return false;
		gdm.UseRuby(amount);
		PlaySpendMoneyClip();
		return true;
	}

	public void PlaySpendMoneyClip()
	{
		m_audio.PlayOneShot(spendClip);
	}

	public void InventoryFull()
	{
		invFullNotif.gameObject.SetActive(true);
		invFullNotif.SetTrigger("go");
	}

	// Reached only from a paid purchase that includes premium.
	public void PremiumActivated()
	{
		PlayerPrefs.SetInt("premium", 1);
	}

	public void FeedPet(int hunger)
	{
		petHunger.value = hunger / 100f;
	}

	// The stage named in "loadLevel" is started by the load scene.
	public void StageProceed()
	{
		SceneManager.LoadScene("load");
	}

	#region World map
	// Shows the stages reached so far and picks the furthest one.
	public void OpenWorldMap()
	{
		Open(worldMap, ActiveMenu.worldmap);
		for (int i = 0; i < mapStages.Length; i++)
		{
			bool reached = mapStages[i].number <= GameDataManager.instance.stageProgress;
			mapStages[i].button.SetActive(reached);
			if (reached) selectedStage = i;
		}
		ShowDifficulty();
	}

	// Each stage entry's button calls this; UIButton.current is the one tapped.
	public void SelectStage()
	{
		selectedStage = System.Array.FindIndex(mapStages, s => s.button == UIButton.current.gameObject);
		ShowBestTime();
	}

	public void AdjustDifficulty()
	{
		DifficultyManager.instance.Adjust();
		ShowDifficulty();
	}

	public void ProceedToStage()
	{
		PlayerPrefs.SetString("loadLevel", mapStages[selectedStage].scene);
		StageProceed();
	}

	void ShowDifficulty()
	{
		difficultyLabel.text = DifficultyManager.instance.difficulty.ToString();
		ShowBestTime();
	}

	// The selected stage's best time at the current difficulty, shown as the result shows times.
	void ShowBestTime()
	{
		GameDataManager gdm = GameDataManager.instance;
		int id = mapStages[selectedStage].number;
		float best = 0;
		switch (DifficultyManager.instance.difficulty)
		{
			case Difficulty.normal: best = gdm.GetNormalBestTime(id); break;
			case Difficulty.hard: best = gdm.GetHardBestTime(id); break;
			case Difficulty.hell: best = gdm.GetHellBestTime(id); break;
			case Difficulty.abyss: best = gdm.GetAbyssBestTime(id); break;
		}
		System.TimeSpan ts = System.TimeSpan.FromSeconds(best);
		bestTime.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
	}
	#endregion

	#region NPCs
	public void ShowButtons()
	{
		defaultBtnSet.SetActive(true);
	}

	public void HideButtons()
	{
		defaultBtnSet.SetActive(false);
	}

	public void ShowBlacksmith()
	{
		Open(blacksmith, ActiveMenu.blacksmith);
	}

	public void HideBlacksmith()
	{
		Close(blacksmith);
	}

	public void ShowMerchant()
	{
		Open(merchant, ActiveMenu.merchant);
	}

	public void HideMerchant()
	{
		Close(merchant);
	}

	public void AnimateLeaExit()
	{
		lea.SetTrigger("exit");
	}
	#endregion

	#region Panels
	// A panel opened from the hub is what the back button closes next.
	void Open(GameObject panel, ActiveMenu menu)
	{
		panel.SetActive(true);
		BackFunction.instance.SetActiveMenu(menu);
	}

	void Close(GameObject panel)
	{
		panel.SetActive(false);
		BackFunction.instance.SetActiveMenu(ActiveMenu.none);
	}

	public void OpenQuitPrompt() { Open(quitPrompt, ActiveMenu.quit); }
	public void OpenAttendance() { Open(attendance, ActiveMenu.attendance); }

	public void CloseStatusWindow() { Close(statusWindow.gameObject); }
	public void CloseSkillWindow() { Close(skillWindow); }
	public void CloseInventory() { Close(inventory.gameObject); }
	public void CloseMessage() { Close(message); }
	public void CloseCloudSave() { Close(cloudsave); }
	public void CloseBoosters() { Close(boosters); }
	public void CloseRedeem() { Close(redeem); }
	public void CloseAchievement() { Close(achievement); }
	public void ClosePrizeBox() { Close(prizeBox); }
	public void ClosePrizeList() { Close(prizeList); }
	public void CloseSetting() { Close(setting); }
	public void CloseWorldMap() { Close(worldMap); }
	public void CloseQuitPrompt() { Close(quitPrompt); }
	public void CloseDailyA() { Close(dailyA); }
	public void CloseAttendance() { Close(attendance); }
	public void CloseDBooster() { Close(dBooster); }
	public void CloseDailyB() { Close(dailyB); }
	public void CloseTreasureChamber() { Close(treasureChamber); }
	public void CloseDemonMarch() { Close(demonMarch); }
	public void CloseChaoticDimension() { Close(chaoticDimension); }

	// The costume viewer stops the orbit while it is open.
	public void CloseCostumeViewer()
	{
		Close(costumeViewer);
		MouseOrbit.instance.EnableOrbit();
	}

	// DailyQuest refreshes the viewer only while it is open.
	public void CloseQuest()
	{
		Close(dqViewer.gameObject);
		DailyQuest.instance.OpenViewer(false);
	}

	// The pet selector hides the hub's buttons, so they come back with the menu's close.
	public void CloseCompanion2()
	{
		Close(companion);
		ShowButtons();
	}
	#endregion

	// Saves the language key, then reloads the menu: its labels and the dialogue database localise
	// in their Start.
	public void ChangeLanguage(string key)
	{
		PlayerPrefs.SetString("lang", key);
		SceneManager.LoadScene("menu");
	}
}
