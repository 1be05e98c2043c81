// The start: plays the engine's part for the first scene ("start"), taps start as a player would and prints what the game did.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

Host.Reset();
// The delegate builds the scene's objects and is stored under the same name that LoadScene is
// given below.
Host.Scenes["start"] = () =>
{
    // The data singletons, with the assets the inspector hands them.
    GameObject data = new GameObject("GameDataManager");
    data.AddComponent<AttributeModifiers>();
    GameDataManager manager = data.AddComponent<GameDataManager>();
    // AddComponent has already run GameDataManager's Awake, so these assets are in place only from
    // Start on.
    manager.mainData = Host.MakePrefab("PlayerAttributes").AddComponent<PlayerAttributes>();
    manager.expTable = Host.MakePrefab("EXPDataTable").AddComponent<EXPDataTable>();
    manager.expTable.table = new[] { new EXPDataTable.LevelUp { nextLevelExp = 100 }, new EXPDataTable.LevelUp { nextLevelExp = 250 } };
    manager.consume = Host.MakePrefab("PlayerConsumable").AddComponent<PlayerConsumable>();
    new GameObject("InventoryManager").AddComponent<InventoryManager>();
    new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
    new GameObject("DailyQuest").AddComponent<DailyQuest>();
    new GameObject("PlayTimeCounter").AddComponent<PlayTimeCounter>();
    new GameObject("FpsCounter").AddComponent<FpsCounter>();
    new GameObject("ResultManager").AddComponent<ResultManager>();
    new GameObject("CutsceneBGM").AddComponent<CutsceneBGM>();
    // Its Awake keeps the first instance across scenes and destroys any later copy.
    new GameObject("GoogleServiceManager").AddComponent<GoogleServiceManager>();

    // The start screen: fader, blink, credits and the tap-to-start button.
    GameObject screen = new GameObject("StartScreen");
    // This is added first, so it already exists when StartScreen's Awake runs inside AddComponent.
    screen.AddComponent<AudioSource>();
    StartScreen start = screen.AddComponent<StartScreen>();
    GameObject fader = new GameObject("Fader");
    fader.AddComponent<UIPanel>();
    start.fader = fader.AddComponent<TweenAlpha>();
    GameObject blink = new GameObject("Blink");
    // The object is hidden before the Animator is added, so the Animator does not wake until the
    // blink is shown.
    blink.SetActive(false);
    start.blink = blink.AddComponent<Animator>();
    start.credits = new GameObject("Credits");
    start.credits.SetActive(false);
    // NGUI finds GoToNext by name on StartScreen, so renaming that method breaks the tap without a
    // compile error.
    new GameObject("TapToStart").AddComponent<UIButton>().onClick.Add(new EventDelegate(start, "GoToNext"));
};

Host.LoadScene("start");
Host.Run(1f);
// GameObject.Find sees only active objects, so the button must still be active here.
UICamera.Tap(GameObject.Find("TapToStart"));
Host.Run(3f);

Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
foreach (string key in new[] { "selected", "loadLevel" })
{
    if (PlayerPrefs.HasKey(key)) Console.WriteLine(key + " = " + PlayerPrefs.GetString(key));
}
foreach (string key in new[] { "fromStart", "permissionPassed" })
{
    // GetInt gives 0 for a missing key, so 0 means either unset or set to 0.
    Console.WriteLine(key + " = " + PlayerPrefs.GetInt(key));
}
for (int i = 0; i < 3; i++)
{
    // The cast prints the member name, or the bare number if QuestType has no member for it.
    Console.WriteLine("task" + i + " = " + (QuestType)PlayerPrefs.GetInt("task" + i));
}
// The number of recorded errors becomes the exit code, which is 0 when the list is empty.
return Host.Errors.Count;
