/*
 * Plays short conversations through DialogueTests' world to check the custom sequencer commands in
 * their lines. The commands cover dialogue window controls, cutscene music and sound, shakes and
 * flashes, camera targets, actor moves, fades, item grants and URL opening. Each line is written
 * as "Actor: text|commands", with @ giving a delay or a message to wait for, and Host.Run advances
 * time between assertions. Several tests check that a command holds back the next line until its
 * effect ends.
 */
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SequencerCommandTests
{
    /// <summary>
    /// Tagging it MainCamera lets Camera.main find it.
    /// </summary>
    static Camera MainCamera(Vector3 at)
    {
        Camera cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = at;
        return cam;
    }

    /// <summary>
    /// Sequencer commands name actors by these object names.
    /// </summary>
    static GameObject Actor(string name, Vector3 at)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        return go;
    }

    [Fact]
    public void WindowCommandsSetBlockerSkipAndContinueThenStopTheTalk()
    {
        Host.Reset();
        DialogueTests.Talk(DialogueTests.World(), "1-0-1/tut",
            "Louisa: Watch this.|EnableBlocker(); BlockerOpacity(0.6, 0.5); DisableSkip(); DisableContinue(); EnableContinue()@1.5",
            "Louisa: Now go.|DisableBlocker(); EnableSkip(); OnContinue()@1",
            "Louisa: Bye.|StopConversation()@0.5",
            "Louisa: Never said.");
        ECDialogueUI ui = DialogueTests.Play("1-0-1/tut");

        // On the first line the blocker is on at alpha 0.6 and the skip button is hidden.
        DialogueTests.Next();
        Assert.True(ui.blocker.activeSelf);
        Assert.Equal(0.6f, ui.blocker.GetComponent<UISprite>().alpha, 3);
        Assert.False(ui.skipBtn.activeSelf);
        Assert.Equal("Watch this.", ui.line.text);
        // OnContinue()@1 moves to "Bye." one second into "Now go.", and StopConversation()@0.5
        // ends the talk at 1.5 s; 0.5 + 1.2 = 1.7 s passes that, so "Never said." never shows.
        DialogueTests.Next();
        Host.Run(0.5f);
        Assert.Equal("Now go.", ui.line.text);
        Assert.False(ui.blocker.activeSelf);
        Assert.True(ui.skipBtn.activeSelf);
        Host.Run(1.2f);

        Assert.False(DialogueManager.IsConversationActive);
        Assert.Equal("Bye.", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MusicCommandsPlayTheCutsceneMusicWhichOutlivesScenesUntilDeleted()
    {
        Host.Reset();
        // A Music object with CutsceneBGM exists before prolog_01 adds a second one, and a single
        // CutsceneBGM remains after the load.
        AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
        music.gameObject.AddComponent<CutsceneBGM>();
        Host.Scenes["prolog_01"] = () => new GameObject("Music").AddComponent<CutsceneBGM>();
        Host.LoadScene("prolog_01");
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<CutsceneBGM>());
        DialogueTests.Talk(DialogueTests.World(), "prolog/01", "|BgmChange(1); BgmFadeIn()", "Louisa: Farewell.|DestroyBgm()");
        AudioClip theme = new AudioClip();
        // BgmChange(1) picks clips[1], the theme.
        GameDataManager.instance.conversation.clips = new[] { new AudioClip(), theme };
        ECDialogueUI ui = DialogueTests.Play("prolog/01");

        // At 1 s the fade-in is part way and the farewell line still waits; by 3 s the volume is 1
        // and "Farewell." shows.
        Host.Run(1f);
        Assert.Same(theme, music.clip);
        Assert.True(music.isPlaying);
        Assert.InRange(music.volume, 0.1f, 0.99f);
        Assert.NotEqual("Farewell.", ui.line.text);
        Host.Run(2f);
        Assert.Equal(1f, music.volume);
        Assert.Equal("Farewell.", ui.line.text);
        // After DestroyBgm the music object still exists; it is gone only after prolog_02 loads,
        // whose own CutsceneBGM becomes the instance.
        Assert.True(music);
        Host.Scenes["prolog_02"] = () => new GameObject("Music").AddComponent<CutsceneBGM>();
        Host.LoadScene("prolog_02");
        Host.Frame();

        Assert.False(music);
        Assert.True(CutsceneBGM.instance);
        Assert.Single(Object.FindObjectsOfType<CutsceneBGM>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MuteReplaySoundShakeHideThenShowAndFadeOutsHoldTheTalkUntilDone()
    {
        Host.Reset();
        AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
        // Given a clip, the muted source still plays: volume 0 with isPlaying true.
        music.clip = new AudioClip();
        music.gameObject.AddComponent<CutsceneBGM>();
        UITexture logo = new GameObject("Logo").AddComponent<UITexture>();
        DialogueTests.Talk(DialogueTests.World(), "prolog/03",
            "Louisa: Hush.|BgmMute(); BgmPlay(); PlaySound(1); ShakeH(); ShakeStop(); Hide()",
            "|Show(); BgmFadeOut()", "|UITextureFadeOut(Logo, 1)", "Louisa: Gone quiet.");
        GameDataManager.instance.conversation.clips = new[] { new AudioClip(), new AudioClip() };
        // The panel's TweenAlpha starts from 0, so Show fades the panel in from 0 to 1 over the
        // following second.
        GameDataManager.instance.dialogueUI.GetComponent<ECDialogueUI>().dialoguePanel.GetComponent<TweenAlpha>().from = 0;
        ECDialogueUI ui = DialogueTests.Play("prolog/03");
        UIPanel panel = ui.dialoguePanel.GetComponent<UIPanel>();

        // At 0.3 s the portrait is off its rest x and the music is muted yet playing.
        Host.Run(0.3f);
        Assert.NotEqual(0f, ui.portrait.transform.localPosition.x);
        Assert.Equal(0f, music.volume);
        Assert.True(music.isPlaying);
        DialogueTests.Next();
        Assert.Equal(0f, panel.alpha);
        Host.Run(1f);
        Assert.Equal(1f, panel.alpha, 3);
        // BgmFadeOut holds the next line: at 1 s the volume is part way, at 2.5 s it is 0 and the
        // logo is mid-fade.
        Assert.InRange(music.volume, 0.01f, 0.99f);
        Assert.NotEqual("Gone quiet.", ui.line.text);
        Host.Run(1.5f);
        Assert.Equal(0f, music.volume);
        Assert.InRange(logo.alpha, 0.01f, 0.99f);
        // By the end the logo is at 0, the portrait is back at zero and the last line shows.
        Host.Run(1.5f);

        Assert.Equal(0f, logo.alpha);
        Assert.Equal(Vector3.zero, ui.portrait.transform.localPosition);
        Assert.Equal("Gone quiet.", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ShakesAndFlashHoldTheTalkUntilDoneAndPutTheCameraBack()
    {
        Host.Reset();
        Camera cam = MainCamera(new Vector3(0, 5, -10));
        // The flash sprite is looked up by the name Flashx and starts at alpha 0.
        UISprite flash = new GameObject("Flashx").AddComponent<UISprite>();
        flash.alpha = 0;
        DialogueTests.Talk(DialogueTests.World(), "1-2-1/quake", "|Shake(0.5)", "|ShakeCamera(0.5)", "|ShakeCameraTiny(0.5)", "|Flash(1, 0.5)", "Louisa: What was that?");
        ECDialogueUI ui = DialogueTests.Play("1-2-1/quake");

        // The three shakes and the flash run one after another and hold the talk; these lines have
        // no actor, so the name label is empty.
        Host.Run(0.8f);
        Assert.NotEqual(new Vector3(0, 5, -10), cam.transform.position);
        Assert.Equal("", ui.nameLbl.text);
        Host.Run(2.5f);

        // Afterwards the camera is back at exactly (0, 5, −10) and the flash ends at alpha 1.
        Assert.Equal(new Vector3(0, 5, -10), cam.transform.position);
        Assert.Equal(1f, flash.alpha);
        Assert.Equal("What was that?", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CamTargetCommandsTurnTheCombatCameraAwayFromTheHeroAndBack()
    {
        Host.Reset();
        // The combat camera and the hero start at the origin, and Gate is 20 units away on x.
        MainCamera(Vector3.zero).gameObject.AddComponent<CombatCamera>();
        Actor("Alaster", Vector3.zero).AddComponent<ActivePlayer>();
        Actor("Gate", new Vector3(20, 0, 0));
        DialogueTests.Talk(DialogueTests.World(), "1-3-1/gate", "|ChangeCamTarget(Gate)", "Louisa: Over there.|ReturnCam()@1");
        DialogueTests.Play("1-3-1/gate");

        // ChangeCamTarget swings the camera toward Gate (x 15–20 at 0.9 s), and ReturnCam()@1
        // brings it back within 1 of the hero.
        Host.Run(0.9f);
        Assert.InRange(Camera.main.transform.position.x, 15f, 20f);
        Host.Run(2f);

        Assert.InRange(Camera.main.transform.position.x, -1f, 1f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ActorCommandsWalkTurnAndPlaceActorsAndSignalArrival()
    {
        Host.Reset();
        Animator walk = Actor("Louisa", Vector3.zero).AddComponent<Animator>();
        GameObject gate = Actor("Gate", new Vector3(0, 0, 4));
        GameObject edna = Actor("Edna", new Vector3(9, 9, 9));
        // MoveTowards walks Louisa toward Gate, and TeleportTo waits for the Arrived message
        // before moving Edna.
        DialogueTests.Talk(DialogueTests.World(), "1-4-1/walk",
            "|MoveTowards(Louisa, Gate, true, 4, 0.5); TeleportTo(Edna, Gate)@Message(Arrived)",
            "|RotateY(Louisa, 90, 0.5)",
            "Louisa: Here we are.");
        ECDialogueUI ui = DialogueTests.Play("1-4-1/walk");

        // Half a second in, Louisa is part way (z 1–3) with the animator id at 2; at 1.5 s the id
        // is back to 0 and Edna has not yet moved.
        Host.Run(0.5f);
        Assert.InRange(walk.transform.position.z, 1f, 3f);
        Assert.Equal(2, walk.GetInteger("id"));
        Host.Run(1f);
        Assert.Equal(0, walk.GetInteger("id"));
        Assert.Equal(new Vector3(9, 9, 9), edna.transform.position);
        // After three more seconds Louisa stands at z 3.5–3.6, short of Gate's 4, faces 90° on y,
        // and Edna is parented to Gate at its position.
        Host.Run(3f);

        Assert.InRange(walk.transform.position.z, 3.5f, 3.6f);
        Assert.Equal(90f, walk.transform.eulerAngles.y, 2);
        Assert.Same(gate.transform, edna.transform.parent);
        Assert.Equal(gate.transform.position, edna.transform.position);
        Assert.Equal("Here we are.", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FadeCommandsRunTheirTweensToTheEndOnTheirOwnMaterialAndTexture()
    {
        Host.Reset();
        GameObject cape = Actor("Cape", Vector3.zero);
        // Cape is a child of Louisa; FadeMaterialAlpha addresses it by parent and child name.
        cape.transform.SetParent(Actor("Louisa", Vector3.zero).transform);
        Material shared = new Material((Shader)null);
        shared.SetFloat("_Transparency", 1);
        cape.AddComponent<MeshRenderer>().sharedMaterial = shared;
        UITexture logo = new GameObject("Logo").AddComponent<UITexture>();
        logo.alpha = 0;
        DialogueTests.Talk(DialogueTests.World(), "1-5-1/fade", "|FadeMaterialAlpha(Louisa, 1, Cape, 1, 0, 0.5)", "|UITextureFadeIn(Logo, 1)", "Louisa: Gone.");
        ECDialogueUI ui = DialogueTests.Play("1-5-1/fade");

        // At 0.6 s the renderer's material reads 0, yet the shared material made here still reads
        // 1 at the end, so the fade ran on a separate material.
        Host.Run(0.6f);
        Assert.Equal(0f, cape.GetComponent<Renderer>().sharedMaterial.GetFloat("_Transparency"));
        Host.Run(0.5f);
        // UITextureFadeIn holds the last line while the logo climbs from 0 to 1.
        Assert.InRange(logo.alpha, 0.1f, 0.9f);
        Host.Run(1.5f);

        Assert.Equal(1f, logo.alpha);
        Assert.Equal(1f, shared.GetFloat("_Transparency"));
        Assert.Equal("Gone.", ui.line.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AddItemFillsTheInventoryAndOpenUrlOpensOnlyAGivenPage()
    {
        Host.Reset();
        Item ore = ScriptableObject.CreateInstance<Item>();
        ore.id = "ore";
        ore.stack = 99;
        GameObject bag = new GameObject("Inventory");
        // The inventory object stays inactive while its one-item database is assigned.
        bag.SetActive(false);
        InventoryManager inventory = bag.AddComponent<InventoryManager>();
        inventory.materialDatabase = bag.AddComponent<ItemDatabase>();
        inventory.materialDatabase.database = new List<Item> { ore };
        bag.SetActive(true);
        DialogueTests.Talk(DialogueTests.World(), "menu/gift", "|AddItem(ore, 1, 3); OpenUrl(); OpenUrl(https://example.com/event)", "Louisa: Enjoy.");
        DialogueTests.Play("menu/gift");
        // AddItem(ore, 1, 3) leaves the item's amount at 3; the OpenUrl with no argument opens
        // nothing, so only the given page is recorded.
        Host.Run(0.5f);

        Assert.Equal(3, ore.amount);
        Assert.Equal("https://example.com/event", Assert.Single(Host.OpenedUrls));
        Assert.Empty(Host.Errors);
    }
}
