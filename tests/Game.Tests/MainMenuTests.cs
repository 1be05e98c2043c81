/*
 * Drives the main menu through xUnit facts. LoadMenu resets the host and builds the title data
 * singleton with a conversation manager that survives scene loads. It then registers a "menu"
 * scene builder that wires up the panels, the back handler and the orbit camera, loads that scene
 * and runs one frame. Each fact acts through key presses, touches, UI notifications or direct
 * calls and advances time with Host.Frame or Host.Run. It then checks panel visibility, the back
 * handler's active menu, camera placement, saved PlayerPrefs and Host.Errors. Panel is internal so
 * other test classes reuse it.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Creates an empty object, optionally under a parent, with its active flag set; panels start
    /// hidden unless asked, so a fact can see the menu switch them on.
    /// </summary>
    internal static GameObject Panel(string name, bool active = false, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    // The data singleton of the first scene, placed with the menu scene's objects.
    internal static GameDataManager Data()
    {
        GameObject data = new GameObject("GameDataManager");
        data.AddComponent<AttributeModifiers>();
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        gdm.mainData = Host.MakePrefab("PlayerAttributes").AddComponent<PlayerAttributes>();
        gdm.consume = Host.MakePrefab("PlayerConsumable").AddComponent<PlayerConsumable>();
        return gdm;
    }

    static MainMenu LoadMenu()
    {
        Host.Reset();
        // LoadTitle returns the data singleton, and its conversation manager is attached here
        // before the menu scene loads.
        GameDataManagerTests.LoadTitle().conversation = new GameObject("Conversation").AddComponent<ECConversationManager>();
        GameDataManager.instance.dialogueUI = Host.MakePrefab("DialogueUI");
        // Kept across the scene load so the blacksmith fact can still query the same conversation
        // manager afterwards.
        Object.DontDestroyOnLoad(GameDataManager.instance.conversation);
        new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
        MainMenu menu = null;
        // The builder runs only when "menu" is loaded and fills the captured menu variable, which
        // is why it starts null and is returned after LoadScene and one frame.
        Host.Scenes["menu"] = () =>
        {
            new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
            new GameObject("UI Root").AddComponent<ECUIRoot>();
            new GameObject("Dialogue Manager").AddComponent<DialogueSystemController>();
            new GameObject("Back").AddComponent<BackFunction>();
            menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            menu.defaultBtnSet = Panel("Buttons", true);
            menu.setting = Panel("Setting");
            menu.quitPrompt = Panel("Quit");
            menu.blacksmith = Panel("Blacksmith");
            menu.merchant = Panel("Merchant");
            menu.lea = new GameObject("Lea").AddComponent<Animator>();
            GameObject cam = new GameObject("Camera");
            cam.AddComponent<AudioSource>();
            MouseOrbit orbit = cam.AddComponent<MouseOrbit>();
            orbit.target = new GameObject("Hero").transform;
            orbit.bsLookTarget = new GameObject("Look").transform;
            // The blacksmith and shop paths mirror each other across x: both start at (0,2,-5),
            // the blacksmith ends at (8,2,4) looking at (10,1,6), the shop at (-8,2,4) looking at
            // (-10,1,6).
            orbit.bsMovePath = new[] { Point(0, 2, -5), Point(8, 2, 4) };
            orbit.bsLookPath = new[] { Point(0, 1, 0), Point(10, 1, 6) };
            orbit.shLookTarget = new GameObject("LookLea").transform;
            orbit.shMovePath = new[] { Point(0, 2, -5), Point(-8, 2, 4) };
            orbit.shLookPath = new[] { Point(0, 1, 0), Point(-10, 1, 6) };
            GameObject pad = new GameObject("Pad");
            // The pad is the object that receives OnPress in the drag fact.
            pad.AddComponent<BtnCameraControl>().cam = orbit;
        };
        Host.LoadScene("menu");
        Host.Frame();
        return menu;
    }

    static Transform Point(float x, float y, float z)
    {
        Transform t = new GameObject("p").transform;
        t.position = new Vector3(x, y, z);
        return t;
    }

    [Fact]
    public void EscapeClosesTheActiveMenuOrOpensTheQuitPrompt()
    {
        MainMenu menu = LoadMenu();
        BackFunction back = BackFunction.instance;
        menu.setting.SetActive(true);
        back.SetActiveMenu(ActiveMenu.settings);

        // Escape first closes whatever menu is marked active; with nothing active it opens the
        // quit prompt, and a further press closes that prompt again.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(menu.setting.activeSelf);
        Assert.Equal(ActiveMenu.none, back.active);

        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.True(menu.quitPrompt.activeSelf);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(menu.quitPrompt.activeSelf);
        Assert.Equal(ActiveMenu.none, back.active);
    }

    [Fact]
    public void DraggingWhilePressedOrbitsTheCameraAroundTheHero()
    {
        LoadMenu();
        Transform cam = MouseOrbit.instance.transform;
        // A drag without the pad pressed must leave the camera's yaw at 0.
        Host.Touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10f, 0f) });
        Host.Frame();
        Assert.Equal(0f, cam.eulerAngles.y, 3);

        // Once the pad is pressed, the 10-pixel horizontal drag turns the camera to 24 degrees of
        // yaw, while its distance from the hero at the origin stays 5.
        UICamera.Notify(GameObject.Find("Pad"), "OnPress", true);
        Host.Frame();

        Assert.Equal(24f, cam.eulerAngles.y, 3);
        Assert.Equal(5f, cam.position.magnitude, 3);
    }

    [Fact]
    public void TheCameraFliesToTheBlacksmithWhoTalksOnceAndEscapeBringsItBack()
    {
        MainMenu menu = LoadMenu();
        MouseOrbit orbit = MouseOrbit.instance;
        ECConversationManager talk = GameDataManager.instance.conversation;
        Vector3 home = orbit.transform.position;

        // After 2.1 seconds the flight has ended at the last blacksmith move point. The blacksmith
        // panel has replaced the default buttons, the tutorial conversation is running and
        // tutorial_blacksmith is stored as 1.
        orbit.GoToBlacksmith();
        Host.Run(2.1f);
        Assert.True(menu.blacksmith.activeSelf);
        Assert.False(menu.defaultBtnSet.activeSelf);
        Assert.Equal(ActiveMenu.blacksmith, BackFunction.instance.active);
        Assert.Equal(0f, Vector3.Distance(orbit.bsMovePath[1].position, orbit.transform.position), 3);
        Assert.True(talk.IsConversationRunning());
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_blacksmith"));

        // Escape from the blacksmith flies the camera back to its starting position within 1.5
        // seconds and restores the default buttons.
        Host.Press(KeyCode.Escape);
        Host.Run(1.5f);
        Assert.False(menu.blacksmith.activeSelf);
        Assert.True(menu.defaultBtnSet.activeSelf);
        Assert.Equal(0f, Vector3.Distance(home, orbit.transform.position), 3);

        // With the conversation ended and tutorial_blacksmith already 1, a second visit must not
        // start the conversation again.
        talk.EndConversation();
        orbit.GoToBlacksmith();
        Host.Run(0.1f);
        Assert.False(talk.IsConversationRunning());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SpendingTakesTheAmountOnlyWhenThePlayerHasIt()
    {
        MainMenu menu = LoadMenu();
        GameDataManager gdm = GameDataManager.instance;
        gdm.gold = 100;
        gdm.ruby = 5;

        // With 100 gold and 5 ruby, requests for 150 gold and 6 ruby fail without spending, while
        // 60 gold and 5 ruby succeed and leave 40 and 0.
        Assert.False(menu.CanSpendGold(150));
        Assert.False(menu.CanSpendRuby(6));
        Assert.True(menu.CanSpendGold(60));
        Assert.True(menu.CanSpendRuby(5));
        // After 1.1 seconds the saved JSON holds the new balances, and the spend statistics count
        // only the two successful spends, 60 and 5.
        Host.Run(1.1f);

        string saved = PlayerPrefs.GetString("gamedata");
        Assert.Contains("\"gold\":40,\"ruby\":0,", saved);
        Assert.Contains("\"stat_goldSpent\":60,", saved);
        Assert.Contains("\"stat_rubySpent\":5,", saved);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LeaWalksOffBeforeTheCameraLeavesTheMerchant()
    {
        MainMenu menu = LoadMenu();
        MouseOrbit.instance.GoToShop();
        Host.Run(2.1f);
        Assert.True(menu.merchant.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_merchant"));

        // Return sets Lea's exit animator flag at once. The merchant panel stays open past 0.9
        // seconds and closes by 1.1 seconds, clearing the active menu.
        MouseOrbit.instance.Return();
        Assert.True(menu.lea.GetBool("exit"));
        Host.Run(0.9f);
        Assert.True(menu.merchant.activeSelf);
        Host.Run(0.2f);
        Assert.False(menu.merchant.activeSelf);
        Assert.Equal(ActiveMenu.none, BackFunction.instance.active);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StageProceedGoesThroughTheLoadScene()
    {
        LoadMenu();
        // StageProceed is expected to switch to the load scene, with the target level already
        // waiting in loadLevel.
        PlayerPrefs.SetString("loadLevel", "treasure");

        MainMenu.instance.StageProceed();
        Host.Frame();

        Assert.Equal("load", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheWorldMapProceedsToAReachedStageAtTheDifficultyChosenThere()
    {
        MainMenu menu = LoadMenu();
        // The world map, its difficulty, proceed and stage buttons and its best time label are
        // built after LoadMenu, each button named for the MainMenu method it is given.
        GameObject map = menu.worldMap = Panel("WorldMap");
        GameObject open = StartFlowTests.Button("Map", menu, "OpenWorldMap");
        GameObject difficulty = StartFlowTests.Button("Difficulty", menu, "AdjustDifficulty", map);
        GameObject proceed = StartFlowTests.Button("Proceed", menu, "ProceedToStage", map);
        menu.difficultyLabel = difficulty.AddComponent<UILabel>();
        menu.bestTime = Panel("BestTime", true, map).AddComponent<UILabel>();
        menu.mapStages = new MainMenu.WorldMapStage[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject button = StartFlowTests.Button("Stage" + (i + 1), menu, "SelectStage", map);
            menu.mapStages[i] = new MainMenu.WorldMapStage { number = i + 1, scene = "1-1-" + (i + 1), button = button };
        }
        // Clearing stage 1 on hard in 83 seconds makes stage 2 reachable, so only the third stage
        // button stays hidden, and 83 seconds reads 01:23 once stage 1 is selected.
        GameDataManager.instance.StageClear(1, Difficulty.hard, 83f, false, false);

        UICamera.Tap(open);
        Assert.Equal(ActiveMenu.worldmap, BackFunction.instance.active);
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(menu.mapStages, s => s.button.activeSelf));
        // The label starts at normal even though stage 1 was cleared on hard.
        Assert.Equal("normal", menu.difficultyLabel.text);

        // One tap on the difficulty button moves the label to hard, and selecting stage 1 then
        // shows its best time.
        UICamera.Tap(difficulty);
        UICamera.Tap(GameObject.Find("Stage1"));
        Assert.Equal("hard", menu.difficultyLabel.text);
        Assert.Equal("01:23", menu.bestTime.text);

        // Proceeding goes through the load scene with loadLevel set to the stage's scene name, and
        // the chosen difficulty is still held by DifficultyManager once that stage loads.
        UICamera.Tap(proceed);
        Host.Frame();
        Assert.Equal("load", SceneManager.GetActiveScene().name);
        Assert.Equal("1-1-1", PlayerPrefs.GetString("loadLevel"));
        Host.LoadScene("1-1-1");
        Assert.Equal(Difficulty.hard, DifficultyManager.instance.difficulty);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheStageMapShowsTheStagesReachedAndFocusesTheFurthest()
    {
        Host.Reset();
        // Stage 1 cleared: stage 2 is reached and not yet played.
        GameDataManagerTests.LoadTitle().stageProgress = 2;
        GameObject root = Panel("Map", true);
        MapStage[] stages = new MapStage[3];
        for (int i = 0; i < 3; i++)
        {
            stages[i] = Panel("Stage" + (i + 1), true, root).AddComponent<MapStage>();
            stages[i].gameObject.AddComponent<UICenterOnClick>();
            stages[i].stageNumber = i + 1;
            stages[i].stageName = "Stage " + (i + 1);
            stages[i].selectNotif = Panel("Notif", false, stages[i].gameObject);
        }
        MapSelector selector = new GameObject("Selector").AddComponent<MapSelector>();
        selector.mapRoot = root;
        selector.maxStage = 3;
        selector.stageName = new GameObject("Name").AddComponent<UILabel>();
        selector.stageName.gameObject.AddComponent<TypewriterEffect>();
        // One frame lets the selector show only the stages up to stageProgress and raise the
        // notice on stage 2, the furthest one reached.
        Host.Frame();

        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(stages, s => s.gameObject.activeSelf));
        Assert.True(stages[1].selectNotif.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DefenceTooltipShowsWhileHovered()
    {
        LoadMenu();
        PlayerStatusWindow window = Panel("Status", true).AddComponent<PlayerStatusWindow>();
        window.defTooltip = Panel("DefTooltip", false, window.gameObject);
        GameObject btn = Panel("Def", true, window.gameObject);
        btn.AddComponent<DefTooltipBtn>().gui = window;

        // Hover notifications alone switch the tooltip, with no frame in between.
        UICamera.Notify(btn, "OnHover", true);
        Assert.True(window.defTooltip.activeSelf);
        UICamera.Notify(btn, "OnHover", false);
        Assert.False(window.defTooltip.activeSelf);
    }
}
