/*
 * Plays dialogue-system conversations through the game's dialogue window and checks typing, taps,
 * skips, responses, stage talks, triggers and speech bubbles. World builds the window prefab with
 * its label, typewriter, buttons and highlights wired to ECDialogueUI. It also builds the
 * GameDataManager with its conversation manager, the UI root, and a DialogueSystemController
 * holding a new database. Talk adds conversations to that database. Shown, Play and Next advance
 * frames or time, so each assertion sees the window after typing and taps have been handled.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DialogueTests
{
    /// <summary>
    /// Adds a named child under parent, active or not, so hidden parts such as the panel and the
    /// notifier start closed.
    /// </summary>
    static GameObject Part(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Wires a button on go to call the named ECDialogueUI method, so a tap reaches Skip, SkipAll,
    /// Yes or No.
    /// </summary>
    static void Button(GameObject go, ECDialogueUI ui, string method)
    {
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(ui, method));
    }

    // A scene's dialogue side as the editor holds it: the data singleton with its conversation manager and the
    // dialogue window prefab (typewriter and buttons wired to ECDialogueUI), the UI root, the dialogue manager.
    internal static DialogueDatabase World()
    {
        GameObject p = Host.MakePrefab("Dialogue UI");
        p.AddComponent<AudioSource>();
        ECDialogueUI ui = p.AddComponent<ECDialogueUI>();
        ui.dialoguePanel = Part(p, "Panel", false);
        ui.dialoguePanel.AddComponent<UIPanel>();
        ui.dialoguePanel.AddComponent<TweenAlpha>();
        ui.line = Part(ui.dialoguePanel, "Line").AddComponent<UILabel>();
        // The typewriter's finished event calls OnTypeWriterFinished, so the window learns when a
        // line is fully typed.
        ui.line.gameObject.AddComponent<TypewriterEffect>().onFinished.Add(new EventDelegate(ui, "OnTypeWriterFinished"));
        ui.nameLbl = Part(ui.dialoguePanel, "Name").AddComponent<UILabel>();
        ui.endLineNotifier = Part(ui.dialoguePanel, "Next", false);
        ui.portrait = Part(ui.dialoguePanel, "Portrait").AddComponent<UITexture>();
        ui.skipBtn = Part(ui.dialoguePanel, "Skip");
        Button(ui.skipBtn, ui, "Skip");
        ui.skipAll = Part(ui.dialoguePanel, "SkipAll").AddComponent<UILabel>();
        Button(ui.skipAll.gameObject, ui, "SkipAll");
        // Adds two tutorial highlights; a line running SetHighlight(1) is expected to show the
        // second one.
        ui.tutHighlight = new[] { Part(p, "Highlight0", false), Part(p, "Highlight1", false) };
        ui.response = Part(p, "Response", false);
        foreach (string answer in new[] { "Yes", "No" })
        {
            GameObject b = Part(ui.response, answer);
            Button(b, ui, answer);
            Part(b, "Label").AddComponent<UILabel>();
        }
        ui.blocker = Part(p, "Blocker", false);
        ui.blocker.AddComponent<UISprite>();

        GameObject data = new GameObject("GameData");
        // The object stays inactive until conversation and dialogueUI are set, because Awake only
        // runs at SetActive(true).
        data.SetActive(false);
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        gdm.consume = data.AddComponent<PlayerConsumable>();
        gdm.conversation = data.AddComponent<ECConversationManager>();
        gdm.dialogueUI = p;
        data.SetActive(true);
        new GameObject("UI Root").AddComponent<ECUIRoot>();
        DialogueDatabase db = ScriptableObject.CreateInstance<DialogueDatabase>();
        // Only Louisa has a portrait, so the portrait is hidden on Edna's lines.
        db.actors.Add(new Actor { id = 1, Name = "Louisa", portrait = new Texture2D(8, 8) });
        db.actors.Add(new Actor { id = 2, Name = "Edna" });
        new GameObject("Dialogue Manager").AddComponent<DialogueSystemController>().initialDatabase = db;
        return db;
    }

    // A conversation as the editor saves it: START, then an entry a line ("Speaker: text|sequence"), each linked on.
    internal static Conversation Talk(DialogueDatabase db, string title, params string[] lines)
    {
        // Conversation ids follow the count, so the first conversation gets id 1. Entry 0 is the
        // root START entry.
        Conversation c = new Conversation { id = db.conversations.Count + 1, Title = title };
        c.dialogueEntries.Add(new DialogueEntry { conversationID = c.id, isRoot = true, Sequence = "None()" });
        for (int i = 0; i < lines.Length; i++)
        {
            string[] parts = lines[i].Split('|');
            // The speaker is the actor whose name plus ": " opens the text. "Louisa: Wake up."
            // gives actor 1 and the text "Wake up." (skipping 6 + 2 characters). Without a match,
            // ActorID is 0 and the text stays whole, so "|Delay(1)" becomes a silent entry with
            // the sequence Delay(1).
            Actor speaker = db.actors.Find(a => parts[0].StartsWith(a.Name + ": "));
            DialogueEntry e = new DialogueEntry { id = i + 1, conversationID = c.id, ActorID = speaker == null ? 0 : speaker.id };
            e.DialogueText = speaker == null ? parts[0] : parts[0].Substring(speaker.Name.Length + 2);
            if (parts.Length > 1) e.Sequence = parts[1];
            // List index i holds the entry just before the new one (root at 0, line n at n), so
            // each line is linked from the previous one and the talk runs in order.
            c.dialogueEntries[i].outgoingLinks.Add(new Link(c.id, e.id));
            c.dialogueEntries.Add(e);
        }
        db.conversations.Add(c);
        return c;
    }

    static ECDialogueUI Shown()
    {
        // Two frames let the conversation start and the window show its first line.
        Host.Frame();
        Host.Frame();
        return ECDialogueUI.instance;
    }

    internal static ECDialogueUI Play(string title)
    {
        GameDataManager.instance.PlayConversation(title, 0);
        return Shown();
    }

    // The player reads the line to its end, then taps on.
    internal static void Next()
    {
        // One second lets the typewriter finish the line before the tap moves on.
        Host.Run(1f);
        Host.Click();
        Host.Frame();
    }

    static TweenAlpha Fade(string name)
    {
        return new GameObject(name).AddComponent<UISprite>().gameObject.AddComponent<TweenAlpha>();
    }

    static DialogueRoom Room(string conversation, string nextScene)
    {
        DialogueRoom room = new GameObject("Room").AddComponent<DialogueRoom>();
        room.conversationId = conversation;
        room.nextScene = nextScene;
        room.fader = Fade("Fader");
        return room;
    }

    [Fact]
    public void DialogueSceneTypesEachLineTapsOnThenFadesOutToItsNextScene()
    {
        Host.Reset();
        DialogueDatabase db = World();
        Talk(db, "prolog/00", "Louisa: Wake up.", "Edna: Where am I?");
        DialogueRoom room = Room("prolog/00", "prolog_01");
        room.changeSelected = "louisa";
        room.delayToFade = 0.5f;
        room.delayToNextScene = 1f;
        ECDialogueUI ui = Shown();

        Assert.Equal("Louisa", ui.nameLbl.text);
        Assert.True(ui.portrait.gameObject.activeSelf);
        // After one frame only the first letter is typed. The first tap completes the line and the
        // second moves to the next line.
        Assert.Equal("W", ui.line.text);
        Host.Click();
        Host.Frame();
        Assert.Equal("Wake up.", ui.line.text);
        Assert.True(ui.endLineNotifier.activeSelf);
        Host.Click();
        Host.Frame();
        Assert.Equal("Edna", ui.nameLbl.text);
        Assert.False(ui.portrait.gameObject.activeSelf);
        Next();
        Assert.False(DialogueManager.IsConversationActive);
        // With delayToFade 0.5 and delayToNextScene 1, the scene has not changed 1.5 s after the
        // talk ends, but it has 0.7 s later.
        Host.Run(1.5f);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Host.Run(0.7f);

        Assert.Equal("prolog_01", SceneManager.GetActiveScene().name);
        Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SkipAllTakesThreeQuickTapsThenGoesThroughTheLoadSceneToNextAll()
    {
        Host.Reset();
        Talk(World(), "prolog/04", "Louisa: Hurry.", "Louisa: Follow me.");
        Room("prolog/04", "prolog_05").nextAll = "1-1-1";
        UILabel skipAll = Shown().skipAll;

        Assert.True(skipAll.gameObject.activeSelf);
        // One tap only arms SkipAll, and the prompt resets after 1.6 s. It takes three taps in
        // quick succession before the skip goes through the load scene to nextAll.
        UICamera.Tap(skipAll.gameObject);
        Assert.Equal("tap again to proceed", skipAll.text);
        Host.Run(1.6f);
        Assert.Equal("skip all events", skipAll.text);
        UICamera.Tap(skipAll.gameObject);
        UICamera.Tap(skipAll.gameObject);
        Assert.Equal("once again", skipAll.text);
        UICamera.Tap(skipAll.gameObject);
        Host.Run(1f);

        Assert.Equal("load", SceneManager.GetActiveScene().name);
        Assert.Equal("1-1-1", PlayerPrefs.GetString("loadLevel"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SkipEndsTheTalkAndTheFlashLetsInTheSceneLoadedMeanwhile()
    {
        Host.Reset();
        Talk(World(), "prolog/05", "Louisa: Look!", "Louisa: It is over.");
        DialogueRoom room = Room("prolog/05", "prolog_06");
        // The next scene loads asynchronously during the talk, but it only takes over after the
        // skip ends the talk and the flash has run.
        room.loadSceneAsync = true;
        room.flashEnd = Fade("Flash");
        ECDialogueUI ui = Shown();
        Host.Run(1f);
        Assert.Equal("", SceneManager.GetActiveScene().name);

        UICamera.Tap(ui.skipBtn);
        Assert.False(DialogueManager.IsConversationActive);
        Host.Run(1f);

        Assert.Equal("prolog_06", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StageTalksPlayInTurnAndHoldTheGameWhileTheyRun()
    {
        Host.Reset();
        new GameObject("Room").AddComponent<DialogueRoom>(); // the story scene played before
        Host.LoadScene("1-1-1");
        PlayerPrefs.SetString("selected", "alaster");
        DialogueDatabase db = World();
        Talk(db, "alaster/1-1-1/0", "Louisa: Stay close.");
        // The line of the second talk runs SetHighlight(1) as its script.
        Talk(db, "alaster/1-1-1/1", "Louisa: Here they come.").dialogueEntries[1].userScript = "SetHighlight(1)";
        Talk(db, "alaster/1-1-1/2", "Louisa: Well done.");
        // The stage's GameManager without its own set-up (the stage's job); its Start marks the game scene.
        GameObject stage = new GameObject("Stage");
        stage.SetActive(false);
        GameManager game = stage.AddComponent<GameManager>();
        GameManager.instance = game;
        new GameObject("Room").AddComponent<RoomManager>().isEndlessFortress = true;
        // Marks this as a game scene, where running talks are expected to hold the game.
        GameDataManager.instance.conversation.GameScene(true);
        GameConversationListener talks = new GameObject("Talks").AddComponent<GameConversationListener>();
        // With these flags set, the test expects talks 0 and 1 to play in turn, talk 2 to play on
        // StageCleared, and no skip button.
        talks.begin = talks.spawn = talks.end = talks.disableSkip = true;
        // Registers the Lua functions the talks may call, including SetHighlight, which talk 1
        // uses.
        talks.LuaFunctions = new[] { "MaxFury", "SetHighlight" };
        ECDialogueUI ui = Shown();

        Assert.False(ui.skipBtn.activeSelf);
        // While a talk runs the game stays in HOLD, and it only returns to PLAYING after the talk
        // ends.
        Assert.Equal(GAME_STATE.HOLD, game.state);
        Assert.Equal("S", ui.line.text);
        Next();
        Host.Run(1.5f);
        Assert.Equal("Here they come.", ui.line.text);
        Assert.True(ui.tutHighlight[1].activeSelf);
        Assert.Equal(GAME_STATE.HOLD, game.state);
        Next();
        Host.Run(1f);
        Assert.Equal(GAME_STATE.PLAYING, game.state);
        Assert.False(DialogueManager.IsConversationActive);

        talks.StageCleared();
        Assert.Equal(GAME_STATE.HOLD, game.state);
        Host.Run(1f);
        Assert.Equal("Well done.", ui.line.text);
        Next();
        Host.Run(1f);
        Assert.Equal(GAME_STATE.PLAYING, game.state);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATriggerStartsItsTalkAtSceneStartAndAgainWhenCalled()
    {
        Host.Reset();
        Talk(World(), "menu/forge", "Louisa: The forge is hot.");
        ECConversationTrigger trigger = new GameObject("Forge").AddComponent<ECConversationTrigger>();
        trigger.title = "menu/forge";
        // The trigger starts its talk 0.5 s after scene start, not at once.
        trigger.delay = 0.5f;
        Shown();
        Assert.False(DialogueManager.IsConversationActive);
        Host.Run(0.5f);
        Assert.True(DialogueManager.IsConversationActive);
        Next();
        Host.Run(1f);
        Assert.False(DialogueManager.IsConversationActive);

        // Trigger plays the talk again after it has ended.
        trigger.Trigger();
        Host.Run(1f);

        Assert.True(DialogueManager.IsConversationActive);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATalkOpeningOnASilentLineShowsNoLineOfTheTalkBefore()
    {
        Host.Reset();
        DialogueDatabase db = World();
        Talk(db, "menu/bye", "Louisa: Goodbye.");
        // The second talk opens on an empty entry with a one-second Delay, so nothing is typed
        // when the label is checked after half a second.
        Talk(db, "menu/back", "|Delay(1)", "Louisa: I am back.");
        Play("menu/bye");
        Next();
        Host.Run(1f);

        ECDialogueUI ui = Play("menu/back");
        Host.Run(0.5f);

        // The label must be empty, not still showing "Goodbye." from the talk before.
        Assert.Equal("", ui.line.text);
        Assert.False(ui.endLineNotifier.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void YesOrNoSetsTheLuaVariableThatPicksTheNextLine()
    {
        Host.Reset();
        // The first line's sequence adds two responses, whose labels land on the Yes and No
        // buttons. It also disables continue, so the talk waits for an answer.
        Conversation c = Talk(World(), "menu/ask", "Louisa: Come with me?|AddResponse(Sure, Never); DisableContinue()", "Louisa: Then follow me.", "Louisa: As you wish.");
        // Entry 1 now links to both replies and entry 2 loses its link to 3, so the conditions on
        // Variable["yes"] pick exactly one reply.
        c.dialogueEntries[1].outgoingLinks.Add(new Link(c.id, 3));
        c.dialogueEntries[2].outgoingLinks.Clear();
        c.dialogueEntries[2].conditionsString = "Variable[\"yes\"] == true";
        c.dialogueEntries[3].conditionsString = "Variable[\"yes\"] == false";
        ECDialogueUI ui = Play("menu/ask");
        Next();
        Assert.Equal("Sure", ui.response.transform.Find("Yes/Label").GetComponent<UILabel>().text);
        Assert.Equal("Come with me?", ui.line.text);

        // No sets yes to false, so the talk goes on to "As you wish."
        UICamera.Tap(ui.response.transform.Find("No").gameObject);
        Host.Run(2f);

        Assert.False(ui.response.activeSelf);
        Assert.Equal("As you wish.", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SpeechBubbleTypesItsTextOverTheSpeakerAndGoesAwayAfterItsTime()
    {
        Host.Reset();
        // Speech bubbles only appear when useSpeech is on.
        PlayerPrefs.SetInt("useSpeech", 1);
        GameObject bubble = Host.MakePrefab("Bubble");
        bubble.AddComponent<UILabel>();
        bubble.AddComponent<TypewriterEffect>();
        bubble.AddComponent<TweenScale>();
        bubble.AddComponent<SpeechText>();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        new GameObject("UI Camera").AddComponent<UICamera>().gameObject.AddComponent<Camera>();
        SpeechManager speech = new GameObject("Speech").AddComponent<SpeechManager>();
        speech.container = new GameObject("Bubbles");
        speech.bubbles = bubble;
        GameObject goblin = new GameObject("Goblin");
        goblin.transform.position = new Vector3(0, 0, 10);

        // With a duration of 1 s, the text is fully typed by 0.9 s and the bubble is gone by 1.5
        // s.
        speech.PopSpeech(goblin.transform, "Grr, intruders!", 1f);
        UILabel label = speech.container.GetComponentInChildren<UILabel>();
        Host.Frame();
        Assert.Equal("G", label.text);
        Host.Run(0.9f);
        Assert.Equal("Grr, intruders!", label.text);
        Host.Run(0.6f);

        // A destroyed Unity object converts to false, so this checks that the bubble was
        // destroyed.
        Assert.False(label);
        Assert.Empty(Host.Errors);
    }
}
