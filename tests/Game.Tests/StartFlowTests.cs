/*
 * Drives the start, disclaimer, loading, language, prologue and menu scenes through the test Host.
 * Each scene is registered as a placement callback, loaded, then advanced with simulated seconds,
 * single frames, taps, clicks and key presses. Buttons are wired with EventDelegate to method
 * names on the component under test, so a tap calls that method directly. Every test calls
 * Host.Reset first, directly or through LoadStart. Results are read from the active scene name,
 * PlayerPrefs keys and Host.Errors.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartFlowTests
{
    /// <summary>
    /// The callback is stored before LoadScene runs, so the Host can build the scene's objects when
    /// it loads.
    /// </summary>
    static void Load(string scene, Action place)
    {
        Host.Scenes[scene] = place;
        Host.LoadScene(scene);
    }

    /// <summary>
    /// The click handler is found by method name on the target, so the name must match a method
    /// there. With no parent, parent?.transform is null and the button stays at the scene root.
    /// </summary>
    internal static GameObject Button(string name, MonoBehaviour target, string method, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return go;
    }

    /// <summary>
    /// TweenAlpha fades through a UIRect. A UIPanel is added only when none exists, so a label
    /// keeps its own widget.
    /// </summary>
    static TweenAlpha Fade(GameObject go)
    {
        if (go.GetComponent<UIRect>() == null) go.AddComponent<UIPanel>();
        return go.AddComponent<TweenAlpha>();
    }

    static UILabel Label(string name) => new GameObject(name).AddComponent<UILabel>();

    /// <summary>
    /// Builds the start scene around a GameDataManager that holds attribute and consumable prefabs,
    /// then runs one second so start-up has finished. The returned screen is the one assigned
    /// inside the callback.
    /// </summary>
    static StartScreen LoadStart()
    {
        Host.Reset();
        StartScreen start = null;
        Load("start", () =>
        {
            GameObject data = new GameObject("GameDataManager");
            data.AddComponent<AttributeModifiers>();
            GameDataManager manager = data.AddComponent<GameDataManager>();
            manager.mainData = Host.MakePrefab("PlayerAttributes").AddComponent<PlayerAttributes>();
            manager.consume = Host.MakePrefab("PlayerConsumable").AddComponent<PlayerConsumable>();
            GameObject screen = new GameObject("StartScreen");
            screen.AddComponent<AudioSource>();
            start = screen.AddComponent<StartScreen>();
            start.fader = Fade(new GameObject("Fader"));
            GameObject blink = new GameObject("Blink");
            blink.SetActive(false);
            start.blink = blink.AddComponent<Animator>();
            // Close is a child of Credits, and Credits is then deactivated. GameObject.Find
            // ignores inactive objects, so Close can be found only while the credits are open.
            start.credits = new GameObject("Credits");
            Button("Close", start, "CloseCredit", start.credits);
            start.credits.SetActive(false);
            Button("TapToStart", start, "GoToNext");
            Button("OpenCredits", start, "OpenCredit");
            Button("Language", start, "GoToLang");
        });
        Host.Run(1f);
        return start;
    }

    /// <summary>
    /// Cases: neither tutorial done gives prolog_00 with selected=edna; only Edna done gives
    /// prolog_04 with selected=alaster; both done gives the load scene with loadLevel=menu.
    /// </summary>
    [Theory]
    [InlineData(false, false, "prolog_00", "selected", "edna")]
    [InlineData(true, false, "prolog_04", "selected", "alaster")]
    [InlineData(true, true, "load", "loadLevel", "menu")]
    public void TapOpensTheFirstUnfinishedTutorialOrTheMenu(bool ednaDone, bool alasterDone, string scene, string key, string value)
    {
        LoadStart();
        // The tutorial flags are set after the start scene exists but before the tap, so the tap
        // handler sees them.
        if (ednaDone) GameDataManager.instance.LoadEdnaData().SetTutorialDone();
        if (alasterDone) GameDataManager.instance.LoadAlasterData().SetTutorialDone();

        UICamera.Tap(GameObject.Find("TapToStart"));
        // Three seconds gives the transition time to finish before the scene and PlayerPrefs are
        // checked.
        Host.Run(3f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(value, PlayerPrefs.GetString(key));
        Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));
        Assert.Equal(1, PlayerPrefs.GetInt("permissionPassed"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASecondTapDoesNothingMore()
    {
        StartScreen start = LoadStart();
        GameObject tap = GameObject.Find("TapToStart");

        // The second tap comes one second into the first tap's transition. It must not turn the
        // inactive blink animator back on.
        UICamera.Tap(tap);
        Host.Run(1f);
        UICamera.Tap(tap);

        Assert.False(start.blink.gameObject.activeSelf);
    }

    [Fact]
    public void CreditsOpenAndCloseEscapeQuitsAndLanguageOpens()
    {
        StartScreen start = LoadStart();

        // The tap calls the handler at once, so the credits state is checked without running a
        // frame.
        UICamera.Tap(GameObject.Find("OpenCredits"));
        Assert.True(start.credits.activeSelf);
        UICamera.Tap(GameObject.Find("Close"));
        Assert.False(start.credits.activeSelf);

        // The key is read on the next update, so one frame runs before Host.Quit is checked.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.True(Host.Quit);

        UICamera.Tap(GameObject.Find("Language"));
        Host.Frame();
        Assert.Equal("language", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DisclaimerCountsAsSeenAndAClickOpensTheMenu()
    {
        Host.Reset();
        // No scene is loaded here. The disclaimer sits in the current scene, and one frame lets it
        // record its PlayerPrefs flags.
        GameObject notice = new GameObject("Disclaimer");
        notice.AddComponent<DisclaimerScene>();
        Host.Frame();

        Assert.Equal(1, PlayerPrefs.GetInt("disclaimerSeen"));
        Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));

        UICamera.Tap(notice);
        Host.Frame();
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadingShowsFanArtAndATipThenOpensTheSavedScene()
    {
        Host.Reset();
        // Both keys are set before the load scene starts: loadLevel picks the target scene and
        // "sp" picks the Spanish tips.
        PlayerPrefs.SetString("loadLevel", "menu");
        PlayerPrefs.SetString("lang", "sp");
        LoadLevel load = null;
        LoadingTips tips = null;
        Load("load", () =>
        {
            load = new GameObject("Loading").AddComponent<LoadLevel>();
            load.progressBar = new GameObject("Bar").AddComponent<UISlider>();
            load.tap = new GameObject("Tap");
            load.fanartby = Label("FanArtBy");
            load.fanartby.gameObject.AddComponent<OpenUrlOnClick>();
            load.loadingImg = new GameObject("Art").AddComponent<UITexture>();
            load.datas = new[] { new LoadLevel.ArtInfo { artwork = new Texture2D(4, 4), artist = "Ana", page = "https://example.org/ana" } };
            tips = load.gameObject.AddComponent<LoadingTips>();
            tips.label = Label("Tip");
            tips.tips = new[] { "Dodge" };
            tips.tipsSp = new[] { "Esquiva" };
        });

        // At 1.5 seconds the load scene is still showing. The artist name follows an NGUI colour
        // tag, and tapping the label records the artwork's page.
        Host.Run(1.5f);
        Assert.Equal("load", SceneManager.GetActiveScene().name);
        Assert.Equal("Fan art by [ffff00]Ana", load.fanartby.text);
        Assert.Equal("Esquiva", tips.label.text);
        UICamera.Tap(load.fanartby.gameObject);
        Assert.Equal(new[] { "https://example.org/ana" }, Host.OpenedUrls);

        // One more second, 2.5 in total, lets loading finish and open the saved scene.
        Host.Run(1f);
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Builds one background section and one middle line in each language. When typing finishes,
    /// TypewriterEffect calls TypeEnd. The skip button and the confirm panel, with Yes as its
    /// child, both start inactive.
    /// </summary>
    static Prologue_World PlacePrologue()
    {
        GameObject go = new GameObject("Prologue");
        Prologue_World prologue = go.AddComponent<Prologue_World>();
        Texture art = new Texture2D(4, 4);
        prologue.background = new GameObject("Background").AddComponent<UITexture>();
        prologue.black = Fade(new GameObject("Black"));
        prologue.white = Fade(new GameObject("White"));
        prologue.bottomText = Label("BottomText");
        Fade(prologue.bottomText.gameObject);
        prologue.bottomText.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(prologue, "TypeEnd"));
        prologue.middleText = Label("MiddleText");
        Fade(prologue.middleText.gameObject);
        GameObject sview = new GameObject("SView");
        sview.transform.SetParent(go.transform);
        prologue.sview = sview.AddComponent<Animator>();
        sview.AddComponent<Prologue_World_AnimatorListener>();
        prologue.lines = new[] { new Prologue_World.TextInfo { background = art, lines = new[] { "Long ago" } } };
        prologue.spanish = new[] { new Prologue_World.TextInfo { background = art, lines = new[] { "Hace mucho tiempo" } } };
        prologue.midBg = art;
        prologue.middles = new[] { "The war" };
        prologue.sp_middles = new[] { "La guerra" };
        prologue.notifier = new GameObject("Notifier");
        prologue.GG = new GameObject("GG");
        prologue.mainAudio = go.AddComponent<AudioSource>();
        prologue.skipBtn = Button("Skip", prologue, "SkipProlog");
        prologue.skipBtn.SetActive(false);
        prologue.confirmSkip = new GameObject("ConfirmSkip");
        Button("Yes", prologue, "ConfirmSkip", prologue.confirmSkip);
        prologue.confirmSkip.SetActive(false);
        return prologue;
    }

    [Fact]
    public void ChosenLanguageTellsThePrologueAndTapsLeadToTheStart()
    {
        Host.Reset();
        Prologue_World prologue = null;
        // The prologue is only registered here. The language button loads it because
        // isGamePrologue is set.
        Host.Scenes["prologue"] = () => prologue = PlacePrologue();
        Load("language", () =>
        {
            LangSelectButton spanish = new GameObject("Spanish").AddComponent<LangSelectButton>();
            spanish.language = Languages.spanish;
            spanish.isGamePrologue = true;
        });
        UICamera.Tap(GameObject.Find("Spanish"));
        Host.Run(0.1f);
        Assert.Equal("sp", PlayerPrefs.GetString("lang"));
        Assert.Equal("prologue", SceneManager.GetActiveScene().name);

        // After 5.8 seconds the Spanish line is still typing. One click completes it, and a second
        // click moves on to the middle text and sets the animator's "go" flag.
        Host.Run(5.8f);
        Assert.NotEqual("Hace mucho tiempo", prologue.bottomText.text);
        Host.Click();
        Host.Frame();
        Assert.Equal("Hace mucho tiempo", prologue.bottomText.text);
        Host.Click();
        Host.Run(1.2f);
        Assert.Equal("La guerra", prologue.middleText.text);
        Assert.True(prologue.sview.GetBool("go"));

        // SendMessage calls AnimationEnd on the SView components, as an animation event would.
        // Four seconds later the start scene must be active.
        prologue.sview.SendMessage("AnimationEnd");
        Host.Run(4f);
        Assert.Equal("start", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SkipAfterConfirmLeadsToTheStart()
    {
        Host.Reset();
        Prologue_World prologue = null;
        Load("prologue", () => prologue = PlacePrologue());
        // After 5.6 seconds the skip is tapped, then Yes. Yes can be found only once the confirm
        // panel is active.
        Host.Run(5.6f);

        UICamera.Tap(prologue.skipBtn);
        UICamera.Tap(GameObject.Find("Yes"));
        Host.Run(2.1f);

        Assert.Equal("start", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InTheMenuTheChoiceReloadsItWithLabelsAndDialogueInThatLanguageEnglishToo()
    {
        Host.Reset();
        GameDataManagerTests.LoadTitle();
        DialogueDatabase english = ScriptableObject.CreateInstance<DialogueDatabase>();
        DialogueDatabase spanish = ScriptableObject.CreateInstance<DialogueDatabase>();
        Load("menu", () =>
        {
            // The dialogue manager starts with the English database; the localizer holds both
            // databases to switch between.
            new GameObject("Dialogue Manager").AddComponent<DialogueSystemController>().initialDatabase = english;
            ECLocalizer localizer = new GameObject("Localizer").AddComponent<ECLocalizer>();
            localizer.english = english;
            localizer.spanish = spanish;
            new GameObject("MainMenu").AddComponent<MainMenu>();
            UILabel label = Label("Play");
            label.text = "Play";
            label.gameObject.AddComponent<LocalizeLabel>().spanish = "Jugar";
            new GameObject("Spanish").AddComponent<LangSelectButton>().language = Languages.spanish;
            new GameObject("English").AddComponent<LangSelectButton>().language = Languages.english;
        });
        // One frame lets the menu components start before any language is chosen.
        Host.Frame();

        UICamera.Tap(GameObject.Find("Spanish"));
        Host.Run(0.1f);
        Assert.Equal("sp", PlayerPrefs.GetString("lang"));
        Assert.Equal("Jugar", GameObject.Find("Play").GetComponent<UILabel>().text);
        // The database list must be exactly the Spanish one, so switching replaces the English
        // database rather than adding to it.
        Assert.Equal(new[] { spanish }, DialogueManager.Instance.Databases);

        UICamera.Tap(GameObject.Find("English"));
        Host.Run(0.1f);
        // Choosing English restores the label's original "Play" text and the English database.
        Assert.Equal("Play", GameObject.Find("Play").GetComponent<UILabel>().text);
        Assert.Equal(new[] { english }, DialogueManager.Instance.Databases);
        Assert.Empty(Host.Errors);
    }
}
