/*
 * Keeps three daily quests in a singleton that outlives scene loads, and saves their types and
 * progress in PlayerPrefs under "task0" to "task2". Awake loads the saved set, or rolls a new one
 * through RefreshQuest. The public event hooks (UseSkill, EnemyKill and the rest) all go through
 * IncrementProgress, which finds the matching slot, caps progress at GetAmtLimit and saves it.
 * Cleared flags live only in memory, so InitQuest rebuilds them from saved progress. The claim
 * flags are only reset here and only read by IsAllClaimed and InitQuest.
 */
using UnityEngine;

public class DailyQuest : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static DailyQuest instance;
    /// <summary>
    /// While allCleared is true, IncrementProgress ignores every event, and this class only ever
    /// sets it to false. isViewerOpened is set through OpenViewer and makes RefreshQuest reload the
    /// menu viewer.
    /// </summary>
    public bool allCleared, isViewerOpened;
    /// <summary>
    /// Becomes true once stage progress reaches 12; until then no progress is counted.
    /// </summary>
    bool isQuestUnlocked;

    /// <summary>
    /// These are parallel arrays indexed by slot 0 to 2, and slot i is saved under the key "task" +
    /// i.
    /// </summary>
    int[] progress = new int[3];
    public QuestType[] tasks = new QuestType[3];
    /// <summary>
    /// Not saved; restored from saved progress by InitQuest.
    /// </summary>
    bool[] cleared = new bool[3];

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else {
            Destroy(gameObject);
        }

        // A missing "task0" key means no set has been saved yet, so a fresh one is rolled;
        // otherwise the types and progress are read back.
        if (!PlayerPrefs.HasKey("task0")) RefreshQuest();
        else {
            // task
            tasks[0] = (QuestType)PlayerPrefs.GetInt("task0");
            tasks[1] = (QuestType)PlayerPrefs.GetInt("task1");
            tasks[2] = (QuestType)PlayerPrefs.GetInt("task2");
            // amount
            progress[0] = PlayerPrefs.GetInt("task0_progress");
            progress[1] = PlayerPrefs.GetInt("task1_progress");
            progress[2] = PlayerPrefs.GetInt("task2_progress");
        }
    }

    private void Start() {
        // Read only once here; IncrementProgress checks again while the flag is still false.
        isQuestUnlocked = GameDataManager.instance.GetStageProgress() >= 12;
    }

    public void RefreshQuest() {
        // Clears the stored progress and claim flags of all three slots before new types are
        // chosen.
        PlayerPrefs.SetInt("task0_progress", 0);
        PlayerPrefs.SetInt("task0_claimed", 0);
        PlayerPrefs.SetInt("task1_progress", 0);
        PlayerPrefs.SetInt("task1_claimed", 0);
        PlayerPrefs.SetInt("task2_progress", 0);
        PlayerPrefs.SetInt("task2_claimed", 0);
        PlayerPrefs.SetInt("task_all_claimed", 0);

        // random
        int[] randoms = new int[3];
        // The integer overload excludes the maximum, so values run 0 to 11. The loops below reroll
        // until all three differ; for example, 4, 4 rerolls the second, giving 4, 7, then 2.
        randoms[0] = Random.Range(0, 12);
        // t1
        do
        {
            randoms[1] = Random.Range(0, 12);
        } while (randoms[1] == randoms[0]);
        // t2
        do
        {
            randoms[2] = Random.Range(0, 12);
        } while ((randoms[2] == randoms[0]) || (randoms[2] == randoms[1]));

        for(int i=0;i<tasks.Length;i++)
        {
            // Each random index is cast straight to QuestType, and the in-memory progress and
            // cleared state are reset to match storage.
            tasks[i] = (QuestType)randoms[i];
            progress[i] = 0;
            cleared[i] = false;
        }
        allCleared = false;

        PlayerPrefs.SetInt("task0", (int)tasks[0]);
        PlayerPrefs.SetInt("task1", (int)tasks[1]);
        PlayerPrefs.SetInt("task2", (int)tasks[2]);
        
        // Reloads the viewer so an open quest window shows the new set.
        if(isViewerOpened)
        {
            MainMenu.instance.dqViewer.LoadQuestData();
        }
    }

    /// <summary>
    /// 해당되는 퀘스트의 진행도를 amount만큼 증가
    /// </summary>
    void IncrementProgress(QuestType type, int amount)
    {
        if (allCleared) return;
        // Checked again here, since the persistent quest object's Start runs only once.
        if (!isQuestUnlocked) isQuestUnlocked = GameDataManager.instance.GetStageProgress() >= 12;
        if (!isQuestUnlocked) return;

        // Takes the first slot holding this type; RefreshQuest picks distinct types, so at most
        // one slot matches. Events for types not in the set are dropped.
        int index = -1;
        for (int i = 0; i < tasks.Length; i++)
        {
            if (tasks[i] == type)
            {
                index = i;
                break;
            }
        }
        if (index < 0) return;
        if (cleared[index]) return;

        // Progress is capped at the limit. For example, earn at 49000 plus 2000 gives 51000, which
        // is stored as 50000 and clears the slot. The notice fires once, because cleared slots
        // return early above.
        progress[index] += amount;
        int limit = GetAmtLimit(type);
        if (progress[index] >= limit)
        {
            progress[index] = limit;
            cleared[index] = true;

            // Any exception from the notice is swallowed, so the progress save below still runs.
            try
            {
                MainMenu.instance.dailyGroupA.GetComponent<DailyGroupNotif>().AddNotif(1);
            }
            catch { }
        }
        // Progress is saved on every increment, but the cleared flag is not.
        PlayerPrefs.SetInt("task" + index + "_progress", progress[index]);
    }

    /// <summary>
    /// Returns the target count for each type. Types not listed return 0, so any progress completes
    /// them.
    /// </summary>
    public int GetAmtLimit(QuestType type)
    {
        int limit = 0;
        switch (type)
        {
            case QuestType.alaster: 
            case QuestType.edna:
            case QuestType.louisa:
            case QuestType.zerav:
                limit = 30;
                break;
            case QuestType.demonSlay:
                limit = 50;
                break;
            case QuestType.bossSlay:
                limit = 10;
                break;
            case QuestType.clear:
                limit = 5;
                break;
            case QuestType.purchase:
                limit = 5;
                break;
            case QuestType.dismantle:
                limit = 5;
                break;
            case QuestType.upgrade:
                limit = 5;
                break;
            case QuestType.potion:
                limit = 10;
                break;
            case QuestType.earn:
                limit = 50000;
                break;
            default:
                break;
        }

        return limit;
    }

    /// <summary>
    /// Maps a character to its skill quest, with Soul counting toward zerav; other characters count
    /// for nothing.
    /// </summary>
    public void UseSkill(Character chara)
    {
        switch(chara)
        {
            case Character.Alaster:
                IncrementProgress(QuestType.alaster, 1);
                break;
            case Character.Edna:
                IncrementProgress(QuestType.edna, 1);
                break;
            case Character.Louisa:
                IncrementProgress(QuestType.louisa, 1);
                break;
            case Character.Soul:
                IncrementProgress(QuestType.zerav, 1);
                break;
            default:
                break;
        }
    }

    public void EnemyKill(int amt)
    {
        IncrementProgress(QuestType.demonSlay, amt);
    }

    public void BossKill()
    {
        IncrementProgress(QuestType.bossSlay, 1);
    }

    public void StageClear()
    {
        IncrementProgress(QuestType.clear, 1);
    }

    public void PurchaseItem()
    {
        IncrementProgress(QuestType.purchase, 1);
    }

    public void Dismantle(int amt)
    {
        IncrementProgress(QuestType.dismantle, amt);
    }

    public void Upgrade()
    {
        IncrementProgress(QuestType.upgrade, 1);
    }

    public void UsePotion()
    {
        IncrementProgress(QuestType.potion, 1);
    }

    public void EarnMoney(int amt)
    {
        IncrementProgress(QuestType.earn, amt);
    }

    /// <summary>
    /// Each claim flag is 1 when claimed, so a sum of 3 means all three are claimed.
    /// </summary>
    public bool IsAllClaimed()
    {
        int claimCount = PlayerPrefs.GetInt("task0_claimed") + PlayerPrefs.GetInt("task1_claimed") + PlayerPrefs.GetInt("task2_claimed");
        if (claimCount < 3) return false;
        return true;
    }

    /// <summary>
    /// Records whether the quest viewer is open, for RefreshQuest.
    /// </summary>
    public void OpenViewer(bool state)
    {
        isViewerOpened = state;
    }

    private void Update()
    {
        // F10 installs a fixed set (purchase, upgrade, dismantle) and resets progress and claims
        // like RefreshQuest, but without the random pick or the viewer reload.
        if(Input.GetKeyDown(KeyCode.F10))
        {
            tasks[0] = QuestType.purchase;
            tasks[1] = QuestType.upgrade;
            tasks[2] = QuestType.dismantle;

            PlayerPrefs.SetInt("task0", (int)tasks[0]);
            PlayerPrefs.SetInt("task0_progress", 0);
            PlayerPrefs.SetInt("task0_claimed", 0);

            PlayerPrefs.SetInt("task1", (int)tasks[1]);
            PlayerPrefs.SetInt("task1_progress", 0);
            PlayerPrefs.SetInt("task1_claimed", 0);

            PlayerPrefs.SetInt("task2", (int)tasks[2]);
            PlayerPrefs.SetInt("task2_progress", 0);
            PlayerPrefs.SetInt("task2_claimed", 0);

            PlayerPrefs.SetInt("task_all_claimed", 0);

            for (int i = 0; i < tasks.Length; i++)
            {
                progress[i] = 0;
                cleared[i] = false;
            }
            allCleared = false;
        }
    }

    /// <summary>
    /// Rebuilds cleared flags from saved progress, marking every task that reached its limit, and
    /// raises one notice if any of them is not claimed yet.
    /// </summary>
    public void InitQuest()
    {
        int unclaimed = 0;

        // 진행상황 체크
        for (int i = 0; i < tasks.Length; i++)
        {
            int _progress = PlayerPrefs.GetInt("task" + i + "_progress");
            int _amtLimit = GetAmtLimit(tasks[i]);

            // For example, potion with a saved progress of 10 against a limit of 10 counts as
            // complete.
            bool _complete = (_progress >= _amtLimit);
            bool _claimed = PlayerPrefs.GetInt("task" + i + "_claimed") == 1;

            // Only complete slots are set true here; a flag that is already true is never cleared.
            if (_complete)
            {
                cleared[i] = true;
                if (!_claimed) unclaimed++;
            }
        }

        if(unclaimed > 0)
        {
            MainMenu.instance.dailyGroupA.GetComponent<DailyGroupNotif>().AddNotif(1);
            // Unlike IncrementProgress, this call is not wrapped in try/catch, so MainMenu and its
            // viewer must exist.
            MainMenu.instance.dqViewer.notifier.SetActive(true);
        }
    }
}
