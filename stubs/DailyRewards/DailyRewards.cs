// Stand-in for Niobium Studios' daily rewards: one reward a day in a cycle, claimable a day after the last claim, kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NiobiumStudios
{
    public class DailyRewards : DailyRewardsCore<DailyRewards>
    {
        public delegate void OnClaimPrize(int day);

        public static OnClaimPrize onClaimPrize;

        public List<Reward> rewards = new List<Reward>();
        public DateTime lastRewardTime;
        // Days are numbered from 1: lastReward is the day last claimed (0 for none), availableReward the day
        // next in line, claimable once a day has passed since lastRewardTime; after the last day it is day 1 again.
        public int availableReward;
        public int lastReward;

        protected override void Awake()
        {
            base.Awake();
            CheckRewards();
        }

        public void CheckRewards()
        {
            lastReward = PlayerPrefs.GetInt("LastReward");
            lastRewardTime = LoadTime("LastRewardTime");
            availableReward = lastReward >= rewards.Count ? 1 : lastReward + 1;
        }

        public void ClaimPrize()
        {
            CheckRewards();
            if (lastRewardTime != DateTime.MinValue && (now - lastRewardTime).TotalHours < 24)
            {
                return;
            }
            int day = availableReward;
            lastReward = day;
            lastRewardTime = now;
            PlayerPrefs.SetInt("LastReward", lastReward);
            SaveTime("LastRewardTime", lastRewardTime);
            availableReward = lastReward >= rewards.Count ? 1 : lastReward + 1;
            if (onClaimPrize != null)
            {
                onClaimPrize(day);
            }
        }

        public Reward GetReward(int day)
        {
            return rewards[day - 1];
        }

        public void Reset()
        {
            PlayerPrefs.DeleteKey("LastReward");
            PlayerPrefs.DeleteKey("LastRewardTime");
            CheckRewards();
        }
    }
}
