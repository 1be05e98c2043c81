/*
 * When the scene starts, fires one of two inspector-assigned analytics trackers based on the
 * stored "selected" player preference.
 */
using UnityEngine;

public class IxsatraAnalytics : MonoBehaviour
{
    public UnityEngine.Analytics.AnalyticsTracker edna;
    public UnityEngine.Analytics.AnalyticsTracker alaster;

    void Start()
    {
        // Any other stored value, or a missing key, triggers neither tracker.
        if (PlayerPrefs.GetString("selected") == "edna")
        {
            edna.TriggerEvent();
        }
        else if (PlayerPrefs.GetString("selected") == "alaster")
        {
            alaster.TriggerEvent();
        }
    }
}
