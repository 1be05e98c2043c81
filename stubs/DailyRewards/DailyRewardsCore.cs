// Stand-in for Niobium Studios' Daily Rewards base: the scene's singleton, its clock (the machine's date and time) and the initialise event.
using System;
using System.Globalization;
using UnityEngine;

namespace NiobiumStudios
{
    public class DailyRewardsCore<T> : MonoBehaviour where T : DailyRewardsCore<T>
    {
        public delegate void OnInitialize(bool error = false, string errorMessage = "");

        public static OnInitialize onInitialize;
        public static T instance;

        // The clock follows the machine's time; a shift the game makes to it (debug advance) is kept.
        public DateTime now;
        DateTime lastClock;

        protected virtual void Awake()
        {
            instance = (T)this;
            now = lastClock = DateTime.Now;
        }

        protected virtual void Start()
        {
            if (onInitialize != null)
            {
                onInitialize(false, "");
            }
        }

        protected virtual void Update()
        {
            DateTime clock = DateTime.Now;
            now += clock - lastClock;
            lastClock = clock;
        }

        protected static DateTime LoadTime(string key)
        {
            string s = PlayerPrefs.GetString(key);
            return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        protected static void SaveTime(string key, DateTime time)
        {
            PlayerPrefs.SetString(key, time.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
