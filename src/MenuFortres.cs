/*
 * Runs the fortress challenge menu. Start fills each character's best record, then either shows a
 * pending run result from the "fortress" PlayerPrefs key and posts it, or loads the global
 * leaderboard. Loading is a coroutine: it fetches the pipe-separated list, builds rows from
 * unbanned scores and counts banned ones, then fetches the player's own entry, whose rank uses
 * that count. Scores are packed doubles that GameUtility.ExtractChallengeScore unpacks into floor,
 * seconds and character. The username window checks input on each keystroke, and confirming
 * re-posts the best score, which reloads the leaderboard once the upload finishes if that score is
 * positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Linq;

public class MenuFortres : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened menu.
    /// </summary>
    public static MenuFortres instance;

    public GameObject experimentalNotice;
    public GameObject loadingNotif;

    [Header("Result")]
    public TweenScale resultTween;
    public Transform resultText;
    /// <summary>
    /// Read from resultText in Start. Index 0 plays when the result appears and index 1 when it
    /// closes, so resultText needs at least two TweenPosition components.
    /// </summary>
    private TweenPosition[] resultTextTween;

    public UILabel tfloor;
    public UILabel ttime;

    /// <summary>
    /// Becomes true one second after the result panel starts tweening in, and Update ignores clicks
    /// until then.
    /// </summary>
    private bool canClose;

    [Header("Personal Record")]
    public UILabel[] record_alaster;
    public UILabel[] record_edna;
    public UILabel[] record_louisa;
    public UILabel[] record_zerav;

    [Header("GlobalRank")]
    public GameObject LBTable;
    public GameObject LBItemPrefab;
    public UILabel debugLb;
    public UIScrollView scrollView;

    [Header("My Rank")]
    public UILabel my_rank;
    public UILabel my_username;
    public UILabel my_floor;
    public UILabel my_time;
    public UISprite my_icon;

    [Header("Username Setup")]
    public GameObject changeNameWindow;
    public GameObject confirmBtn;
    public UIInput userNameInput;

    private GameDataManager gdm;


    private bool isPostingScore;

    [Header("Leaderboard Service")]
    public string privateCode = string.Empty;
    public string publicCode = string.Empty;
    private string dreamloWebserviceURL = "http://dreamlo.com/lb/";
    private string highScores = string.Empty;

    private List<GameObject> tableItems = new List<GameObject>();
    /// <summary>
    /// The number of entries at or above the ban threshold in the last parsed list. BuildMyScore
    /// subtracts it from the server rank.
    /// </summary>
    private int bannedCount;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        resultTextTween = resultText.GetComponents<TweenPosition>();
        gdm = GameDataManager.instance;
        SetPersonalScore(Character.Alaster);
        SetPersonalScore(Character.Edna);
        SetPersonalScore(Character.Louisa);
        // Character.Soul fills the record_zerav labels from gdm.fortres_zerav.
        SetPersonalScore(Character.Soul);
        // A stored "fortress" value marks a finished run still to be shown. The key is deleted
        // only after ShowResult, because ShowResult and PostScore both read it, so the result
        // appears just once.
        if (PlayerPrefs.HasKey("fortress"))
        {
            isPostingScore = true;
            ShowResult();
            PlayerPrefs.DeleteKey("fortress");
        }
        else
        {
            LoadLeaderboard();
        }
    }

    private void SetPersonalScore(Character character)
    {
        double score = 0;
        UILabel[] fields = null;

        switch (character)
        {
            case Character.Alaster:
                score = gdm.fortres_alaster;
                fields = record_alaster;
                break;
            case Character.Edna:
                score = gdm.fortres_edna;
                fields = record_edna;
                break;
            case Character.Louisa:
                score = gdm.fortres_louisa;
                fields = record_louisa;
                break;
            case Character.Soul:
                score = gdm.fortres_zerav;
                fields = record_zerav;
                break;
        }

        // A stored score of 0 means the character has no record yet.
        if (score > 0)
        {
            int floor;
            int time;
            Character __unused__;
            GameUtility.ExtractChallengeScore(score, out floor, out time, out __unused__);
            TimeSpan t = TimeSpan.FromSeconds(time);
            // Minutes come from TotalMinutes, so runs past an hour keep counting up: 3725 seconds
            // gives "62:05".
            string timeText = string.Format("{0:D2}:{1:D2}", (int)t.TotalMinutes, t.Seconds);
            fields[0].text = "F" + floor;
            fields[1].text = timeText;
        }
        else
        {
            fields[0].text = "no record";
            fields[1].text = string.Empty;
        }
    }

    public void StartUp()
    {
        // The name window opens here only when no leaderboard name has been saved.
        if (!PlayerPrefs.HasKey("lbName"))
        {
            OpenChangeUsername();
        }
    }

    void Update()
    {
        if (!canClose)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            CloseResult();
        }
    }

    private void ShowResult()
    {
        int floor;
        int time;
        Character __unused__;
        // The pending run is stored as a string and parsed back to the packed score.
        double score = double.Parse(PlayerPrefs.GetString("fortress"));
        GameUtility.ExtractChallengeScore(score, out floor, out time, out __unused__);
        TimeSpan t = TimeSpan.FromSeconds(time);
        string timeText = string.Format("{0:D2}:{1:D2}", (int)t.TotalMinutes, t.Seconds);
        // Uploads the best of this run and the stored records before the result labels are filled.
        PostScore(false);
        tfloor.text = "F" + floor;
        ttime.text = timeText;
        StartCoroutine(Sequence());
    }

    private void CloseResult()
    {
        resultTextTween[1].PlayForward();
        resultTween.PlayReverse();
        canClose = false;
        // The leaderboard was not loaded in Start on this path, so it is loaded once the result
        // closes.
        LoadLeaderboard();
    }

    private IEnumerator Sequence()
    {
        // The panel tweens in after half a second, and clicks are accepted one second after that.
        yield return new WaitForSeconds(0.5f);
        resultTween.PlayForward();
        resultTextTween[0].PlayForward();
        yield return new WaitForSeconds(1);
        canClose = true;
    }

    #region DREAMLO

    IEnumerator AddScoreWithPipe(string p_id, double p_score, string p_name)
    {
        // '/' and '|' are stripped because they separate URL path segments and response columns.
        p_id = Clean(p_id);
        p_name = Clean(p_name);

        // The path segments are, in order: id, score, a fixed 60, and name.
        WWW www = new WWW(dreamloWebserviceURL + privateCode + "/add-pipe/" + WWW.EscapeURL(p_id) + "/" + p_score.ToString() + "/60/" + p_name);
        yield return www;
        // The response is only stored here. Unlike AddScoreAfterRename, nothing reloads
        // afterwards.
        highScores = www.text;
    }

    IEnumerator GetScores()
    {
        highScores = string.Empty;
        WWW www = new WWW(dreamloWebserviceURL + publicCode + "/pipe");
        yield return www;
        highScores = www.text;
        // The full list is parsed first, so bannedCount is current when ParsePersonal calls
        // BuildMyScore.
        ParseLeaderBoard(highScores);

        // When the platform user has no id, a random seven-digit id is created once and kept in
        // "lbId". PostScore does the same, so uploads and lookups use one id.
        string id = Social.localUser.id;
        if (string.IsNullOrEmpty(id))
        {
            if (!PlayerPrefs.HasKey("lbId"))
            {
                id = UnityEngine.Random.Range(1000000, 9999999).ToString();
                PlayerPrefs.SetString("lbId", id);
            }
            else
            {
                id = PlayerPrefs.GetString("lbId");
            }
        }

        // Requests only this player's own entry.
        WWW www2 = new WWW(dreamloWebserviceURL + publicCode + "/pipe-get/" + id);
        yield return www2;
        ParsePersonal(www2.text);
    }

    IEnumerator AddScoreAfterRename(string p_id, double p_score, string p_name)
    {
        p_id = Clean(p_id);
        p_name = Clean(p_name);

        WWW www = new WWW(dreamloWebserviceURL + privateCode + "/add-pipe/" + WWW.EscapeURL(p_id) + "/" + p_score.ToString() + "/60/" + p_name);
        yield return www;
        highScores = www.text;

        LoadLeaderboard();
    }

    private void ParseLeaderBoard(string src)
    {
        // On an empty response the loading notice is hidden and no rows are built. LoadLeaderboard
        // has already removed the old rows, so the table stays empty.
        if (string.IsNullOrEmpty(src))
        {
            loadingNotif.SetActive(false);
            return;
        }
        // Each non-empty line is one entry with columns id|score|seconds|name|date. Missing
        // columns keep their defaults, and text that does not parse as a number becomes 0.
        string[] lines = src.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        int lineCount = lines.Length;
        if (lineCount <= 0)
        {
            loadingNotif.SetActive(false);
            return;
        }

        List<Score> scores = new List<Score>();
        for (int i = 0; i < lineCount; i++)
        {
            string[] cols = lines[i].Split('|');
            Score s = new Score
            {
                playerId = cols[0],
                score = 0,
                seconds = 0,
                playerName = string.Empty,
                dateString = string.Empty
            };
            if (cols.Length > 1)
            {
                s.score = CheckDouble(cols[1]);
            }
            if (cols.Length > 2)
            {
                s.seconds = CheckInt(cols[2]);
            }
            if (cols.Length > 3)
            {
                s.playerName = cols[3];
            }
            if (cols.Length > 4)
            {
                s.dateString = cols[4];
            }
            scores.Add(s);
        }

        BuildLeaderboard(scores);
    }

    private void ParsePersonal(string src)
    {
        // An empty response leaves the My Rank labels as they were.
        if (string.IsNullOrEmpty(src))
        {
            return;
        }

        string[] cols = src.Split(new char[] { '|' });
        int rank = 0;
        Score s = new Score
        {
            playerId = cols[0],
            score = 0,
            seconds = 0,
            playerName = string.Empty,
            dateString = string.Empty
        };
        if (cols.Length > 1)
        {
            s.score = CheckDouble(cols[1]);
        }
        if (cols.Length > 2)
        {
            s.seconds = CheckInt(cols[2]);
        }
        if (cols.Length > 3)
        {
            s.playerName = cols[3];
        }
        if (cols.Length > 4)
        {
            s.dateString = cols[4];
        }
        if (cols.Length > 5)
        {
            // Column 5 holds a zero-based rank. For example, "3" becomes rank 4 at the call below.
            rank = int.Parse(cols[5]);
        }
        
        BuildMyScore(rank + 1, s.playerName, s.score);
    }
	
    private string Clean(string s)
    {
        s = s.Replace(@"/", string.Empty);
        s = s.Replace(@"|", string.Empty);
        return s;
    }
    /// <summary>
    /// TryParse leaves 0 on failure, so a malformed column reads as 0 rather than throwing.
    /// </summary>
    private int CheckInt(string s)
    {
        int result = 0;
        int.TryParse(s, out result);
        return result;
    }
    private double CheckDouble(string s)
    {
        double result = 0;
        double.TryParse(s, out result);
        return result;
    }

    #endregion

    public void PostScore(bool afterRename)
    {
        debugLb.text += "\nPosting Score\n";
        // Slot 0 holds the pending run, or 0 when there is none, and slots 1 to 4 hold each
        // character's stored record.
        long[] scores = new long[5];

        if (PlayerPrefs.HasKey("fortress"))
        {
            scores[0] = long.Parse(PlayerPrefs.GetString("fortress"));
        }
        else
        {
            scores[0] = 0;
        }

        scores[1] = (long)gdm.fortres_alaster;
        scores[2] = (long)gdm.fortres_edna;
        scores[3] = (long)gdm.fortres_louisa;
        scores[4] = (long)gdm.fortres_zerav;

        // The largest packed value counts as the best. If every candidate is 0, topScore stays 0.
        long topScore = 0;
        //Loop to check the top scores
        for (int i = 0; i < scores.Length; i++)
        {
            if (scores[i] > topScore)
            {
                topScore = scores[i];
            }
        }

        string id = Social.localUser.id;
        if (string.IsNullOrEmpty(id))
        {
            if (!PlayerPrefs.HasKey("lbId"))
            {
                id = UnityEngine.Random.Range(1000000, 9999999).ToString();
                PlayerPrefs.SetString("lbId", id);
            }
            else
            {
                id = PlayerPrefs.GetString("lbId");
            }
        }

        // This is empty when no name has been saved.
        string name = PlayerPrefs.GetString("lbName");

        double score = topScore;
        // The first post uploads even a zero score. After a rename, only a positive score is
        // uploaded, and only then does the leaderboard reload.
        if (!afterRename)
        {
            StartCoroutine(AddScoreWithPipe(id, score, name));
        } 
        else if (score > 0)
        {
            StartCoroutine(AddScoreAfterRename(id, score, name));
        }
    }

    public void LoadLeaderboard()
    {
        // The existing rows are found by their component and destroyed before the new fetch
        // starts.
        ECLeaderboardItems[] items = LBTable.GetComponentsInChildren<ECLeaderboardItems>();
        for (int i = 0; i < items.Length; i++)
        {
            Destroy(items[i].gameObject);
        }
        tableItems.Clear();
        // The notice stays visible until ParseLeaderBoard or BuildLeaderboard hides it.
        loadingNotif.SetActive(true);
        StartCoroutine(GetScores());
    }

    private string GetCharIconName(Character character)
    {
        switch (character)
        {
            case Character.Alaster:
                return "menu_alaster";
            case Character.Edna:
                return "menu_edna";
            case Character.Louisa:
                return "menu_louisa";
            case Character.Soul:
                return "menu_zerav";
        }
        // An unlisted character gets an empty sprite name, which shows no icon.
        return string.Empty;
    }

    private void BuildLeaderboard(List<Score> s)
    {
        loadingNotif.SetActive(false);

        int floor;
        int time;
        Character character;
        
        List<Score> clear = new List<Score>();
        List<Score> banned = new List<Score>();

        for (int k = 0; k < s.Count; k++)
        {
            // Scores at or above this threshold count as banned. They get no row and no rank
            // number, so ranks run over the unbanned entries in the order received.
            if (s[k].score >= 999999999999)
            {
                banned.Add(s[k]);
            }
            else
            {
                clear.Add(s[k]);
            }
        }
        bannedCount = banned.Count;

        for (int i = 0; i < clear.Count; i++)
        {
            GameUtility.ExtractChallengeScore(clear[i].score, out floor, out time, out character);
            TimeSpan t = TimeSpan.FromSeconds(time);
            string timeText = string.Format("{0:D2}:{1:D2}", (int)t.TotalMinutes, t.Seconds);

            int rank = i + 1;
            string username = clear[i].playerName;

            GameObject tableItem = NGUITools.AddChild(LBTable, LBItemPrefab);
            ECLeaderboardItems item = tableItem.GetComponent<ECLeaderboardItems>();
            item.SetValues(rank, username, "F" + floor.ToString(), timeText, GetCharIconName(character));

            tableItems.Add(tableItem);
        }
        // Lays out the newly added children, then returns the scroll view to its start.
        LBTable.GetComponent<UITable>().Reposition();
        scrollView.ResetPosition();
        
    }

    private void BuildMyScore(int rank, string username, double score)
    {
        // A banned score shows placeholders in place of real values.
        if (score >= 999999999999)
        {
            my_rank.text = "-";
            my_username.text = "banned";
            my_floor.text = "-";
            my_time.text = "-";
            my_icon.spriteName = string.Empty;
        }
        else
        {
            int floor;
            int time;
            Character character;
            GameUtility.ExtractChallengeScore(score, out floor, out time, out character);
            TimeSpan t = TimeSpan.FromSeconds(time);
            string timeText = string.Format("{0:D2}:{1:D2}", (int)t.TotalMinutes, t.Seconds);

            // For example, a server rank of 5 with two banned entries shows "#3".
            my_rank.text = "#" + (rank - bannedCount);
            my_username.text = username;
            my_floor.text = "F" + floor;
            my_time.text = timeText;
            my_icon.spriteName = GetCharIconName(character);
        }
    }

    public void OpenExperimentalNotice()
    {
        experimentalNotice.SetActive(true);
    }

    public void CloseExperimentalNotice()
    {
        experimentalNotice.SetActive(false);
    }

    public void OpenChangeUsername()
    {
        changeNameWindow.SetActive(true);
        string n = PlayerPrefs.GetString("lbName");
        userNameInput.value = n;
        // The confirm button shows only when the saved name passes IsAlphaNum, so a first-time
        // empty name starts with it hidden.
        if (IsAlphaNum(n))
        {
            confirmBtn.SetActive(true);
        }
        else
        {
            confirmBtn.SetActive(false);
        }
    }

    public void OnUserNameType()
    {
        if (IsAlphaNum(userNameInput.value))
        {
            confirmBtn.SetActive(true);
        }
        else
        {
            confirmBtn.SetActive(false);
        }
    }

    public void ConfirmChangeName()
    {
        PlayerPrefs.SetString("lbName", userNameInput.value);
        CloseChangeUsername();
        // The name is saved first, so PostScore reads the new one.
        PostScore(true);
    }

    public void CloseChangeUsername()
    {
        changeNameWindow.SetActive(false);
    }

    /// <summary>
    /// A valid name has 3 to 15 characters, made of letters, digits or underscores, with no
    /// OtherLetter character. For example, "ab" fails and "Player_1" passes.
    /// </summary>
    private bool IsAlphaNum(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        if (str.Length < 3)
        {
            return false;
        }
        if (str.Length > 15)
        {
            return false;
        }
        // Char.IsLetter also accepts OtherLetter characters, so these are rejected first.
        if (IsChinese(str))
        {
            return false;
        }
        return str.ToCharArray().All(c => Char.IsLetter(c) || Char.IsNumber(c) || c == '_');
    }

    /// <summary>
    /// Returns true if any character is in UnicodeCategory.OtherLetter, which covers many scripts
    /// beyond Chinese.
    /// </summary>
    public bool IsChinese(string text)
    {
        char[] textChars = text.ToCharArray();
        bool foundOtherLanguage = false;
        foreach (char c in textChars)
        {
            var cat = char.GetUnicodeCategory(c);
            if (cat != System.Globalization.UnicodeCategory.OtherLetter)
                continue;
            foundOtherLanguage = true;
            break;
        }

        return foundOtherLanguage;
    }

    /// <summary>
    /// One parsed leaderboard row. The displayed floor, time and character are unpacked from score,
    /// not taken from seconds.
    /// </summary>
    public struct Score
    {
        public string playerId;
        public double score;
        public int seconds;

        public string playerName;
        public string dateString;
    }

}
