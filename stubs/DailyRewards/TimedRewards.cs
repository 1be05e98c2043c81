// Stand-in for Niobium Studios' timed rewards: a box that opens maxTime hours after its last claim; the wait can be cut short.
using System;

namespace NiobiumStudios
{
    public class TimedRewards : DailyRewardsCore<TimedRewards>
    {
        public delegate void OnCanClaim();
        public delegate void OnClaimPrize(int index);

        public static OnCanClaim onCanClaim;
        public static OnClaimPrize onClaimPrize;

        public float maxTime = 24f;
        DateTime lastClaim;
        bool announced;

        public TimeSpan timer
        {
            get
            {
                TimeSpan left = lastClaim.AddHours(maxTime) - now;
                return left > TimeSpan.Zero ? left : TimeSpan.Zero;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            lastClaim = LoadTime("TimedRewardTime");
        }

        protected override void Update()
        {
            base.Update();
            if (!announced && timer == TimeSpan.Zero)
            {
                announced = true;
                if (onCanClaim != null)
                {
                    onCanClaim();
                }
            }
        }

        public void ReduceTimer(float hours)
        {
            if (timer == TimeSpan.Zero)
            {
                return;
            }
            lastClaim = lastClaim.AddHours(-hours);
            SaveTime("TimedRewardTime", lastClaim);
        }

        public void ClaimReward(int index)
        {
            if (timer > TimeSpan.Zero)
            {
                return;
            }
            lastClaim = now;
            SaveTime("TimedRewardTime", lastClaim);
            announced = false;
            if (onClaimPrize != null)
            {
                onClaimPrize(index);
            }
        }
    }
}
