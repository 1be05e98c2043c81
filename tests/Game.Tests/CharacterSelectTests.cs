/*
 * Drives the hero select screen and the scene-start analytics through taps, frames and saved
 * preferences, checking which heroes unlock, what gets saved and where the game goes next. Open
 * writes the save first, then wires a GameDataManager and every CharacterSelect field, then runs
 * one frame, so each test sees the screen after it has started. Hero builds a tappable button
 * whose click calls the named select method, with "hi" and "Label" children that the assertions
 * read back. The choice made inside a talk and the IxsatraAnalytics start event are checked
 * through the same preferences.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

public class CharacterSelectTests
{
    /// <summary>
    /// Creates a named GameObject under parent; later lookups with transform.Find depend on this
    /// parent link.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Returns a hero button whose UIButton calls the CharacterSelect method named by method, for
    /// example "Louisa". The "hi" child is what the tests check as the highlight, and the "Label"
    /// child carries the hero name that Name reads.
    /// </summary>
    static UISprite Hero(CharacterSelect select, string method)
    {
        UISprite button = new GameObject(method).AddComponent<UISprite>();
        button.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(select, method));
        Child(button.gameObject, "hi");
        Child(button.gameObject, "Label").AddComponent<UILabel>();
        return button;
    }

    // The select scene after a run that saved this progress: the data singleton and the screen as the editor wires it.
    static CharacterSelect Open(int stageProgress, int tutorialProgress)
    {
        // The triggered list is static, so it is cleared here; otherwise events from an earlier
        // test would show up in the analytics assertions.
        AnalyticsTracker.triggered.Clear();
        // The save is a JSON string under "gamedata". With stageProgress 17 and tutorialProgress 0
        // it reads {"stageProgress":17,"tutorialProgress":0}.
        PlayerPrefs.SetString("gamedata", "{\"stageProgress\":" + stageProgress + ",\"tutorialProgress\":" + tutorialProgress + "}");
        GameObject data = new GameObject("GameDataManager");
        // The object stays inactive while consume is assigned. GameDataManager's Awake is deferred
        // until SetActive(true), so it already sees its PlayerConsumable.
        data.SetActive(false);
        data.AddComponent<GameDataManager>().consume = data.AddComponent<PlayerConsumable>();
        data.SetActive(true);
        CharacterSelect select = new GameObject("CharacterSelect").AddComponent<CharacterSelect>();
        select.sview = new GameObject("SView").AddComponent<Animator>();
        Child(select.sview.gameObject, "Text").AddComponent<UILabel>();
        select.fader = new GameObject("Fader").AddComponent<UISprite>().gameObject.AddComponent<TweenAlpha>();
        select.m_alaster = new GameObject("m_alaster");
        select.m_edna = new GameObject("m_edna");
        select.m_louisa = new GameObject("m_louisa");
        select.m_lockLouisa = new GameObject("m_lockLouisa");
        select.m_soul = new GameObject("m_soul");
        select.m_lockSoul = new GameObject("m_lockSoul");
        select.i_alaster = new GameObject("i_alaster");
        select.i_edna = new GameObject("i_edna");
        select.i_louisa = new GameObject("i_louisa");
        select.i_lockLouisa = new GameObject("i_lockLouisa");
        select.i_soul = new GameObject("i_soul");
        select.i_lockSoul = new GameObject("i_lockSoul");
        select.b_alaster = Hero(select, "Alaster");
        select.b_edna = Hero(select, "Edna");
        select.b_louisa = Hero(select, "Louisa");
        select.b_soul = Hero(select, "Soul");
        select.confirmButton = new GameObject("Confirm");
        select.confirmButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(select, "Confirm"));
        select.buyLouisaBtn = new GameObject("BuyLouisa");
        // This event name is the one the first test expects to find in AnalyticsTracker.triggered.
        select.analyticsTracker = select.gameObject.AddComponent<AnalyticsTracker>();
        select.analyticsTracker.eventName = "characterSelect";
        // One frame lets the screen start up, which is when the names, the unlock flags and the
        // analytics event are settled.
        Host.Frame();
        return select;
    }

    /// <summary>
    /// Reads the hero name shown on a button; locked heroes show "???".
    /// </summary>
    static string Name(UISprite button) => button.transform.Find("Label").GetComponent<UILabel>().text;

    [Fact]
    public void LouisaUnlocksAt17AndIsConfirmedThroughTheLoadSceneToTheMenu()
    {
        Host.Reset();
        CharacterSelect select = Open(17, 0);
        Assert.Equal("Louisa", Name(select.b_louisa));
        Assert.Equal("???", Name(select.b_soul));
        // Reaching progress 17 both names Louisa and writes the louisaUnlock flag.
        Assert.Equal(1, PlayerPrefs.GetInt("louisaUnlock"));
        Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));
        Assert.True(select.m_alaster.activeSelf);
        Assert.Equal(new[] { "characterSelect" }, AnalyticsTracker.triggered);

        // Tapping a locked hero shows its lock art and hides confirm, so a locked hero cannot be
        // confirmed.
        UICamera.Tap(select.b_soul.gameObject);
        Assert.True(select.m_lockSoul.activeSelf);
        Assert.True(select.i_lockSoul.activeSelf);
        Assert.False(select.confirmButton.activeSelf);

        UICamera.Tap(select.b_louisa.gameObject);
        Assert.True(select.m_louisa.activeSelf);
        Assert.True(select.b_louisa.transform.Find("hi").gameObject.activeSelf);
        UICamera.Tap(select.confirmButton);
        Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
        // A little over a second has to pass before the move to the load scene happens.
        Host.Run(1.1f);

        Assert.Equal("load", SceneManager.GetActiveScene().name);
        Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(34, false, "Louisa", "Zerav")]
    [InlineData(16, true, "Louisa", "???")]
    [InlineData(16, false, "???", "???")]
    public void ProgressOrASavedUnlockNamesTheHeroes(int progress, bool savedLouisa, string louisa, string soul)
    {
        Host.Reset();
        if (savedLouisa) PlayerPrefs.SetInt("louisaUnlock", 1);
        CharacterSelect select = Open(progress, 2);

        Assert.Equal(louisa, Name(select.b_louisa));
        Assert.Equal(soul, Name(select.b_soul));
        // Only the case that names Soul "Zerav" (progress 34) writes soulUnlock. A saved
        // louisaUnlock alone names Louisa at 16 but leaves Soul locked.
        Assert.Equal(soul == "Zerav" ? 1 : 0, PlayerPrefs.GetInt("soulUnlock"));
        // With tutorialProgress 2 the select screen sends no analytics event, unlike the first
        // test, which uses 0.
        Assert.Empty(AnalyticsTracker.triggered);
    }

    [Fact]
    public void ChoosingAHeroInATalkSavesItAndEndsTheTalk()
    {
        Host.Reset();
        DialogueTests.Talk(DialogueTests.World(), "menu/choose", "Louisa: Who goes first?");
        ECDialogueUI ui = DialogueTests.Play("menu/choose");
        GameObject choice = new GameObject("Choice");
        Event_CharacterSelect pick = choice.AddComponent<Event_CharacterSelect>();
        // The tap reaches Event_CharacterSelect.SelectLouisa through the button's click delegate.
        Child(choice, "Louisa").AddComponent<UIButton>().onClick.Add(new EventDelegate(pick, "SelectLouisa"));

        UICamera.Tap(GameObject.Find("Louisa"));
        // The wait lets the talk close; afterwards the choice panel, the conversation and the
        // dialogue panel must all be off.
        Host.Run(0.6f);

        Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
        Assert.False(choice.activeSelf);
        Assert.False(DialogueManager.IsConversationActive);
        Assert.False(ui.dialoguePanel.activeSelf);
        Assert.False(GameDataManager.instance.IsConversationRunning());
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("edna", "edna")]
    [InlineData("alaster", "alaster")]
    [InlineData("louisa", null)]
    public void TheSceneStartSendsTheEventOfTheSelectedHero(string selected, string sent)
    {
        Host.Reset();
        AnalyticsTracker.triggered.Clear();
        PlayerPrefs.SetString("selected", selected);
        GameObject go = new GameObject("Analytics");
        IxsatraAnalytics analytics = go.AddComponent<IxsatraAnalytics>();
        analytics.edna = go.AddComponent<AnalyticsTracker>();
        analytics.edna.eventName = "edna";
        analytics.alaster = go.AddComponent<AnalyticsTracker>();
        analytics.alaster.eventName = "alaster";
        Host.Frame();

        // Only edna and alaster have trackers, so "louisa" sends nothing and the expected list is
        // empty.
        Assert.Equal(sent == null ? new string[0] : new[] { sent }, AnalyticsTracker.triggered);
    }
}
