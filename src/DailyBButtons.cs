/*
 * A hold-to-enter button for one daily challenge. Start reads the remaining entries from
 * PlayerPrefs and hides the progress bar when the challenge is not available. While the button is
 * held, Update fills the bar, and after 1.5 seconds it calls Go, which spends an entry, stores the
 * level name and starts the stage. The infinity challenge skips the hold logic, the labels and the
 * entry counting.
 */
using UnityEngine;

public class DailyBButtons : MonoBehaviour {

    public DailyB challenge;
    public TweenAlpha flash;
    public UISlider progress;
    public UILabel entryLabel;
    DailyGroupNotif group;
    TweenAlpha parent;
    /// <summary>
    /// finishTime is the hold length in seconds; pressedTime counts up to it while held and returns
    /// to 0 on release.
    /// </summary>
    float finishTime = 1.5f;
    float pressedTime = 0f;
    bool hold = false;
    bool isFinished = false;
    bool isAvailable = false;
    int entry;

    // Use this for initialization
    void Start ()
    {
        if (challenge == DailyB.infinity) return;

        parent = transform.parent.GetComponent<TweenAlpha>();
        group = parent.GetComponent<DailyGroupNotif>();
        CheckAvailability();
        SetEntryLabel();

        if (!isAvailable)
        {
            progress.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (challenge == DailyB.infinity) return;
        if (isFinished) return;
        if (!isAvailable) return;
        // The hold makes no progress while the group reports that a stage is being entered.
        if (group.IsEntering()) return;

        if (hold)
        {
            pressedTime += Time.deltaTime;
            progress.value = pressedTime / finishTime;

            // isFinished is never cleared in this class, so a completed hold triggers Go at most
            // once.
            if(pressedTime >= finishTime)
            {
                Go();
                flash.PlayForward();
                isFinished = true;
            }
        }
        else
        {
            pressedTime = 0;
            progress.value = 0;
        }
    }

    void OnPress(bool isPressed)
    {
        if (isFinished) return;

        if (isPressed)
        {
            hold = true;
        }
        else
        {
            hold = false;
        }
    }

    public void Go()
    {
        UseEntry();
        SetEntryLabel();
        PlayerPrefs.SetString("loadLevel", challenge.ToString());
        MainMenu.instance.StageProceed();

        if (challenge != DailyB.infinity)
        {
            parent.PlayForward();
            group.EnterChallengeStage();
        }
    }

    /// <summary>
    /// Treasure and march are playable only while entries remain. Chaotic is always playable, and
    /// with no entries left it sets chaosNoReward to 1.
    /// </summary>
    public void CheckAvailability()
    {
        switch(challenge)
        {
            case DailyB.treasure:
                entry = PlayerPrefs.GetInt("entry_treasure");
                isAvailable = entry > 0;
                break;
            case DailyB.march:
                entry = PlayerPrefs.GetInt("entry_march");
                isAvailable = entry > 0;
                break;
            case DailyB.chaotic:
                entry = PlayerPrefs.GetInt("entry_chaos");
                PlayerPrefs.SetInt("chaosNoReward", entry > 0 ? 0 : 1);
                isAvailable = true;
                break;
        }
    }
    
    void UseEntry()
    {
        if (challenge == DailyB.infinity) return;

        // For chaotic this can drop below zero and be saved that way; SetEntryLabel clamps only
        // the shown count to 0.
        entry--;

        switch (challenge)
        {
            case DailyB.treasure:
                PlayerPrefs.SetInt("entry_treasure", entry);
                break;
            case DailyB.march:
                PlayerPrefs.SetInt("entry_march", entry);
                break;
            case DailyB.chaotic:
                PlayerPrefs.SetInt("entry_chaos", entry);
                break;
        }
    }

    /// <summary>
    /// Resets the entry count to 2, or 3 when the premium pref is 1, then re-checks availability
    /// and redraws the label and bar.
    /// </summary>
    public void Refresh()
    {
        bool isPrem = PlayerPrefs.GetInt("premium") == 1 ? true : false;

        int ent = 2;

        if (isPrem)
        {
            ent = 3;
        }

        switch (challenge)
        {
            case DailyB.treasure:
                PlayerPrefs.SetInt("entry_treasure", ent);
                break;
            case DailyB.march:
                PlayerPrefs.SetInt("entry_march", ent);
                break;
            case DailyB.chaotic:
                PlayerPrefs.SetInt("entry_chaos", ent);
                break;
        }

        CheckAvailability();
        SetEntryLabel();
        progress.gameObject.SetActive(isAvailable);
    }

    void SetEntryLabel()
    {
        if (challenge == DailyB.infinity) return;

        // The colour is chosen before clamping, so a negative count still shows in red.
        string color = entry <= 0 ? "[ff0000]" : "[ffffff]";
        string label = challenge == DailyB.chaotic ? "Reward : " : "Entry : ";

        if (entry < 0) entry = 0;

        entryLabel.text = color + label + entry;
    }
}
