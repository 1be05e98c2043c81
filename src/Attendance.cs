/*
 * Runs the daily attendance panel from the shared DailyRewards clock. Each frame it measures how
 * much of the 24-hour window since the last reward is left and shows the countdown. When the
 * window runs out, it claims the prize, opens the panel and refreshes quests, boosters, hunger and
 * challenges. The claim event turns the reward into item notifications, and UpdateUI copies
 * DailyRewards' counters onto the stamp row. Nothing counts down until OnInitialize reports a
 * connection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NiobiumStudios;

public class Attendance : MonoBehaviour
{
	public static Attendance instance;

	public UIButton claimButton;
	public UILabel textTimeDue;
	public GameObject[] stamps;
	/// <summary>
	/// Stops the countdown while true, so the expiry branch in Update runs only once per window.
	/// </summary>
	private bool readyToClaim;
	public int lastReward;
	public int availableReward;	
	public GameObject readyNotif;
	public bool connected = false;
	public QuestViewer questViewer;
	public DailyGroupNotif group;

	public DailyBooster dailyBooster;
	public DailyBButtons challenge_treasure;
	public DailyBButtons challenge_march;
	public DailyBButtons challenge_chaos;

	static Dictionary<string, int> rewardDict;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		UpdateUI();
	}

	// Update is called once per frame
	void Update () 
	{
		if (connected) 
		{
			if (!readyToClaim)
			{
				// Example: last reward at 10:00 yesterday and now at 09:00 today gives minus 23
				// hours, and adding 24 hours leaves 01:00:00.
				TimeSpan timeDue = DailyRewards.instance.lastRewardTime - DailyRewards.instance.now;

				timeDue = timeDue.Add(new TimeSpan(24, 0, 0));

				if(timeDue.TotalSeconds <= 0)
				{
					readyToClaim = true;
					textTimeDue.text = "Your daily reward is Ready to be claimed!";
					// If the notice is already showing, the claim is skipped and readyToClaim
					// stays true, so later frames stop counting.
					if (!readyNotif.activeSelf) 
					{
						readyNotif.SetActive(true);
						// ClaimPrize resets readyToClaim and deletes "dailyReset", so the refresh
						// block below runs in this same frame.
						ClaimPrize ();
						MainMenu.instance.OpenAttendance ();
					}
					UpdateUI();

					// The key is set once the refresh is done and deleted on each claim, so there
					// is at most one refresh per claim.
					if (!PlayerPrefs.HasKey ("dailyReset")) 
					{
						DailyQuest.instance.RefreshQuest ();
						dailyBooster.Refresh ();
						GameDataManager.instance.ResetAllHunger ();
						challenge_treasure.Refresh ();
						challenge_march.Refresh ();
						challenge_chaos.Refresh ();

						PlayerPrefs.SetInt ("dailyReset", 1);
					}
				}
				else
				{
					// TotalHours is used because Hours wraps at 24.
					int hours = (int)timeDue.TotalHours;
					string timer = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, timeDue.Minutes, timeDue.Seconds);		
					questViewer.SetTime (timer);
					textTimeDue.text = string.Format("Next reward in {0}", timer);
				}
			}
		} 
		else 
		{
			textTimeDue.text = "can't connect to server";
		}

	}

	void OnEnable()
	{
		// The handlers are attached to static events and removed in OnDisable, so a disabled panel
		// gets no calls.
		DailyRewards.onClaimPrize += OnClaimPrizeDailyRewards;
		DailyRewardsCore<DailyRewards>.onInitialize += OnInitialize;
	}

	void OnDisable()
	{
		DailyRewards.onClaimPrize -= OnClaimPrizeDailyRewards;
		DailyRewardsCore<DailyRewards>.onInitialize -= OnInitialize;
	}

	public void ClaimPrize()
	{
		DailyRewards.instance.ClaimPrize();
		PlayerPrefs.DeleteKey ("dailyReset");
		readyToClaim = false;
		if (readyNotif.activeSelf) 
		{
			readyNotif.SetActive (false);
		}
		UpdateUI();
	}

	// The reward clock reports here whether it reached its server.
	void OnInitialize(bool error, string errorMessage)
	{
		SetConnectionStatus(!error);
	}

	void OnClaimPrizeDailyRewards(int day)
	{
		// This uses availableReward as cached by the last UpdateUI, which is the value from before
		// the claim.
		Reward reward = DailyRewards.instance.GetReward(availableReward);
		BuildReward (reward.unit, reward.reward);

		// Example: with 7 rewards, an availableReward of 8 restarts the cycle.
		if(availableReward-1 == DailyRewards.instance.rewards.Count)
		{
			OnResetClick();
		}
	}

	void UpdateUI()
	{
		claimButton.isEnabled = readyToClaim;

		DailyRewards.instance.CheckRewards();

		lastReward = DailyRewards.instance.lastReward;
		availableReward =  DailyRewards.instance.availableReward;	

		// Update Stamps
		for (int i = 0; i < lastReward; i++) 
		{
			stamps [i].SetActive (true);	
		}	

		for (int i = lastReward; i < stamps.Length; i++) 
		{
			stamps [i].SetActive (false);
		}
	}

	void BuildReward(string id, int amount)
	{
		GetItemNotification notif = GetItemNotification.instance;
		// Ids are matched in lower case, but ruby, gold and radiant_gem pass the original id on.
		// An unknown id adds nothing, but the notification is still shown.
		switch (id.ToLower()) 
		{
		case "ruby":
			notif.AddItem (id, "Ruby", amount, ItemCategory.consume);
			break;
		case "gold":
			notif.AddItem (id, "Gold", amount, ItemCategory.consume);
			break;
		case "voids":
			BuildSoul (amount);
			break;
		case "radiant_gem":
			notif.AddItem (id, "Sapphire Stone", amount, ItemCategory.material);
			break;
		case "potion2":
			// Integer division splits the amount, so 5 gives 2 of each.
			notif.AddItem ("medred", "Red Potion", amount / 2, ItemCategory.consume);
			notif.AddItem ("medblue", "Blue Potion", amount / 2, ItemCategory.consume);
			break;
		case "potion3":
			notif.AddItem ("maxred", "Red Elixir", amount / 2, ItemCategory.consume);
			notif.AddItem ("maxblue", "Blue Elixir", amount / 2, ItemCategory.consume);
			break;
		case "jewels1":
			// 10 gives 3 of each jewel, and the remainder is dropped.
			notif.AddItem ("jewel_courage_c", "Red Jewel", amount / 3, ItemCategory.material);
			notif.AddItem ("jewel_protection_c", "Orange Jewel", amount / 3, ItemCategory.material);
			notif.AddItem ("jewel_endurance_c", "Purple Jewel", amount / 3, ItemCategory.material);
			break;
		case "jewels3":
			notif.AddItem ("jewel_courage_e", "Red Jewel", amount / 3, ItemCategory.material);
			notif.AddItem ("jewel_protection_e", "Orange Jewel", amount / 3, ItemCategory.material);
			notif.AddItem ("jewel_endurance_e", "Purple Jewel", amount / 3, ItemCategory.material);
			break;
		}

		notif.Show (false);

		MainMenu.instance.CloseAttendance ();
	}

	void BuildSoul(int amt)
	{
		GetItemNotification notif = GetItemNotification.instance;
		int progress = GameDataManager.instance.stageProgress;

		notif.AddItem ("voids", "Void Soul", amt, ItemCategory.material);
		// Once stageProgress is past 12, the same amount of a second soul is added.
		if (progress > 12) {
			notif.AddItem("wind", "Gale Soul", amt, ItemCategory.material);
		}
	}

	public void OnAdvanceDayClick()
	{
		// Moves the shared clock forward, and Update uses the new time on the next frame.
		DailyRewards.instance.now = DailyRewards.instance.now.AddDays(1);
		UpdateUI();
	}

	public void OnAdvanceHourClick()
	{
		DailyRewards.instance.now = DailyRewards.instance.now.AddHours(1);
		UpdateUI();
	}

	public void OnResetClick()
	{
		DailyRewards.instance.Reset();
		// MinValue makes the next Update find the window expired, so the reward becomes claimable
		// at once.
		DailyRewards.instance.lastRewardTime = DateTime.MinValue;
		readyToClaim = false;
		UpdateUI();
	}

	public void SetConnectionStatus(bool con)
	{
		connected = con;
	}

}
