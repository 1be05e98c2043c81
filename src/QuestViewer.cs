/*
 * Displays the daily quest slots and their rewards. Each slot's quest type, progress and claimed
 * flag come from PlayerPrefs keys of the form task<i>, task<i>_progress and task<i>_claimed, and
 * the final bonus uses task_all_claimed. Start caches each slot's Title, Desc, Claim and Check
 * children, and LoadQuestData redraws everything on start and on each enable. The claim handlers
 * save the claimed flag, swap the buttons, grant rubies through the item notification and keep
 * notifCount in step, so the notifier badge hides once nothing is left to claim.
 */
using UnityEngine;

public class QuestViewer : MonoBehaviour
{
    // external scripts
    private DailyQuest dq;
    private GetItemNotification notif;

    // componenets assignation
    private UILabel[] title;
    private UILabel[] desc;

    private GameObject[] claimBtn;
    private GameObject[] checkMark;
    private int len;

    public Transform[] questObject;
    public GameObject claimAllBtn;
    public UILabel clearLabel;

    public DailyGroupNotif group;
    public GameObject notifier;
    private bool countdown;
    private int notifCount;

    private void Start()
    {
        // initialize
        dq = DailyQuest.instance;
        notif = GetItemNotification.instance;

        len = questObject.Length;
        title = new UILabel[len];
        desc = new UILabel[len];

        claimBtn = new GameObject[len];
        checkMark = new GameObject[len];
        // Each questObject needs children named Title, Desc, Claim and Check; Find returns null
        // otherwise, and the member access that follows throws.
        for (int a = 0; a < len; a++)
        {
            title[a] = questObject[a].Find("Title").GetComponent<UILabel>();
            desc[a] = questObject[a].Find("Desc").GetComponent<UILabel>();

            claimBtn[a] = questObject[a].Find("Claim").gameObject;
            checkMark[a] = questObject[a].Find("Check").gameObject;
        }
        LoadQuestData();
    }

    private void OnEnable()
    {
        // len stays 0 until Start runs, so the OnEnable call that comes before Start on first
        // activation skips the per-slot loop entirely.
        LoadQuestData();
    }

    public void LoadQuestData()
    {
        // notifCount is rebuilt from scratch on each load; it counts each claimable task plus each
        // pass in which the claim-all bonus is ready.
        notifCount = 0;
        for (int i = 0; i < len; i++)
        {
            checkMark[i].SetActive(false);
            clearLabel.gameObject.SetActive(false);

            string key = "task" + i;
            // A missing key reads as 0, which casts to whichever QuestType has the value 0.
            QuestType type = (QuestType)PlayerPrefs.GetInt(key);

            title[i].text = GetQuestTitle(type);
            desc[i].text = GetQuestDesc(type) + " " + GetQuestProgression(type, i);

            bool claimed = PlayerPrefs.GetInt("task" + i + "_claimed") == 1;

            if (claimed)
            {
                checkMark[i].SetActive(true);
                claimBtn[i].SetActive(false);
            }
            else
            {
                int progression = PlayerPrefs.GetInt("task" + i + "_progress");
                int amtLimit = dq.GetAmtLimit(type);

                // Example: progress 3 against a limit of 10 hides the button; once progress
                // reaches 10, the button shows and adds one to notifCount.
                if (progression < amtLimit)
                {
                    claimBtn[i].SetActive(false);
                }
                else
                {
                    claimBtn[i].SetActive(true);
                    notifCount++;
                }
            }

            bool gotAllReward = PlayerPrefs.GetInt("task_all_claimed") == 1;

            // This block sits inside the slot loop, so the claim-all state is worked out again on
            // every pass. clearLabel is hidden at the top of each pass and shown again here only
            // when the final bonus was already taken.
            if (gotAllReward)
            {
                claimAllBtn.SetActive(false);
                clearLabel.gameObject.SetActive(true);
            }
            else
            {
                if (dq.IsAllClaimed())
                {
                    claimAllBtn.SetActive(true);
                    notifCount++;
                }
                else
                    claimAllBtn.SetActive(false);
            }
        }

        // The badge shows if any task or the bonus can be claimed.
        if(notifCount > 0)
        {
            notifier.SetActive(true);
        }
        else
        {
            notifier.SetActive(false);
        }
    }

    private string GetQuestTitle(QuestType type)
    {
        string title = string.Empty;
        switch (type)
        {
            case QuestType.alaster:
                title = "Alaster's Daily Training";
                break;
            case QuestType.edna:
                title = "Edna's Daily Training";
                break;
            case QuestType.louisa:
                title = "Louisa's Daily Training";
                break;
            case QuestType.zerav:
                title = "Zerav's Daily Training";
                break;
            case QuestType.demonSlay:
                title = "Demon Hunt";
                break;
            case QuestType.bossSlay:
                title = "Boss Hunt";
                break;
            case QuestType.clear:
                title = "Clear the Way";
                break;
            case QuestType.purchase:
                title = "Helping the Merchant";
                break;
            case QuestType.dismantle:
                title = "Daily Recycling";
                break;
            case QuestType.upgrade:
                title = "Leo's Workout";
                break;
            case QuestType.potion:
                title = "Eat a lot. Drink a lot.";
                break;
            case QuestType.earn:
                title = "Gathering Resources";
                break;
            // Any other value, including one outside the enum, gives an empty title.
            default:
                break;
        }
        return title;
    }

    private string GetQuestDesc(QuestType type)
    {
        string desc = string.Empty;
        switch (type)
        {
            case QuestType.alaster:
                desc = "Use skill";
                break;
            case QuestType.edna:
                desc = "Use skill";
                break;
            case QuestType.louisa:
                desc = "Use skill";
                break;
            case QuestType.zerav:
                desc = "Use skill";
                break;
            case QuestType.demonSlay:
                desc = "Slay demons in Story Mode";
                break;
            case QuestType.bossSlay:
                desc = "Slay bosses in Story Mode";
                break;
            case QuestType.clear:
                desc = "Clear any dungeon in Story Mode";
                break;
            case QuestType.purchase:
                desc = "Buy any consumables from Lea";
                break;
            case QuestType.dismantle:
                desc = "Dismantle Equipments";
                break;
            case QuestType.upgrade:
                desc = "Upgrade Equipments";
                break;
            case QuestType.potion:
                desc = "Use any consumable";
                break;
            case QuestType.earn:
                desc = "Earn Golds";
                break;

            default:
                break;
        }
        return desc;
    }

    private string GetQuestProgression(QuestType type, int taskId)
    {
        // Gives text like (3/10) for progress 3 and a limit of 10, which is added after the
        // description.
        int currentAmt = PlayerPrefs.GetInt("task" + taskId + "_progress");

        return "(" + currentAmt + "/" + dq.GetAmtLimit(type) + ")";
    }

    public void CompleteTaskA()
    {
        // mark as claim
        PlayerPrefs.SetInt("task0_claimed", 1);
        claimBtn[0].SetActive(false);
        checkMark[0].SetActive(true);
        
        GetReward(false);
        // When this claim completes the set, notifCount goes up before RemoveNotif takes one off,
        // so the badge stays for the claim-all button: from 1 it rises to 2 and falls back to 1.
        if (dq.IsAllClaimed())
        {
            notifCount++;
            claimAllBtn.SetActive(true);
        }

        RemoveNotif();
    }

    public void CompleteTaskB()
    {
        // mark as claim
        PlayerPrefs.SetInt("task1_claimed", 1);
        claimBtn[1].SetActive(false);
        checkMark[1].SetActive(true);

        GetReward(false);
        if (dq.IsAllClaimed())
        {
            notifCount++;
            claimAllBtn.SetActive(true);
        }

        RemoveNotif();
    }

    public void CompleteTaskC()
    {
        // mark as claim
        PlayerPrefs.SetInt("task2_claimed", 1);
        claimBtn[2].SetActive(false);
        checkMark[2].SetActive(true);

        GetReward(false);
        if (dq.IsAllClaimed())
        {
            notifCount++;
            claimAllBtn.SetActive(true);
        }

        RemoveNotif();
    }

    public void ClaimReward()
    {
        // mark as claim
        PlayerPrefs.SetInt("task_all_claimed", 1);
        claimAllBtn.SetActive(false);
        clearLabel.gameObject.SetActive(true);

        GetReward(true);

        // Zeroing first makes RemoveNotif drop the count to -1, which still meets its check and
        // hides the badge and the group notification.
        notifCount = 0;
        RemoveNotif();
    }

    private void RemoveNotif()
    {
        // Each claim removes one pending entry; when none remain, the badge is hidden and the
        // group notifier is told through RemoveNotif(1).
        notifCount--;
        if (notifCount <= 0)
        {
            notifier.SetActive(false);
            group.RemoveNotif(1);
        }
    }

    private void GetReward(bool final)
    {
        // Each task pays 5 rubies and the final bonus pays 10, so the three handled tasks plus the
        // bonus give 25 in total.
        int amt = final ? 10 : 5;
        notif.AddItem("ruby", "Ruby", amt, ItemCategory.consume);
        notif.Show(false);
    }

    public void SetTime(string time)
    {
        // The caller passes time already formatted; SetTime("05:00:00") shows Next task in
        // 05:00:00.
        clearLabel.text = string.Format("Next task in {0}", time);
    }
}
