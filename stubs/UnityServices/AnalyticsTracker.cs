// Stand-in for Unity Analytics' event tracker component: a triggered event is recorded, not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public class AnalyticsTracker : MonoBehaviour
    {
        public static readonly List<string> triggered = new List<string>();

        public string eventName;

        public void TriggerEvent()
        {
            triggered.Add(eventName);
        }
    }
}
