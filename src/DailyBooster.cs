/*
 * Shows and manages the daily booster once stage progress reaches 23. An existing
 * dailyBoosterQuota pref marks the booster as already activated: Init then shows the charges left
 * or a no-charges message. Otherwise Init shows the activate button, and ActivateBooster sets the
 * quota to 10. Refresh deletes the pref to offer activation again.
 */
using UnityEngine;

public class DailyBooster : MonoBehaviour {

    public GameObject activateBtn;
    public UILabel info;
    public GameObject notifier;
    public DailyGroupNotif group;
    int quota;
    const string infoText = "Booster is Active. Usage remaining : ";
    bool isBoostUnlocked = false;

    public void Init()
    {
        isBoostUnlocked = GameDataManager.instance.GetStageProgress() >= 23;

        if (!isBoostUnlocked) return;

        if (PlayerPrefs.HasKey("dailyBoosterQuota"))
        {
            activateBtn.SetActive(false);
            quota = PlayerPrefs.GetInt("dailyBoosterQuota");
            notifier.SetActive(false);
            // Notification 2 on the group is added or removed in step with the notifier object.
            group.RemoveNotif(2);

            if (quota <= 0)
            {
                info.text = "No charges left. Come back tomorrow!";
                info.gameObject.SetActive(true);
            }
            else
            {
                info.text = infoText + quota;
                info.gameObject.SetActive(true);
            }
        }
        else
        {
            quota = 0;
            activateBtn.SetActive(true);
            notifier.SetActive(true);
            group.AddNotif(2);
        }
    }

    public void ActivateBooster()
    {
        PlayerPrefs.SetInt("dailyBoosterQuota", 10);
        quota = 10;
        info.text = infoText + quota;
        info.gameObject.SetActive(true);
        activateBtn.SetActive(false);
        notifier.SetActive(false);
        group.RemoveNotif(2);
    }

    public void Refresh()
    {
        PlayerPrefs.DeleteKey("dailyBoosterQuota");
        activateBtn.SetActive(true);
        info.gameObject.SetActive(false);
        notifier.SetActive(true);
        group.AddNotif(2);
    }
}
