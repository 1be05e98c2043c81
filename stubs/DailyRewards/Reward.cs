// Stand-in for Niobium Studios' Daily Rewards entry: what one day of the cycle gives.
using System;

namespace NiobiumStudios
{
    [Serializable]
    public class Reward
    {
        public string unit;
        public int reward;
    }
}
