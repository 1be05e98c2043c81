/*
 * Checks the settings window and the language setup. The first test builds the menu scene with
 * MenuSetting, whose six UIToggles call its methods by name, taps each toggle and checks the saved
 * prefs. It then loads another scene and checks that sound and music stay silent there. The second
 * test runs for "id" and for an empty language and checks which label text, flag and dialogue
 * database the scene starts with.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// The bgm source starts at 0.8, so a later 0 shows the settings muted it.
    /// </summary>
    static AudioSource Music()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.AddComponent<MainCamSound>();
        GameObject bgm = new GameObject("bgm");
        bgm.transform.SetParent(cam.transform);
        AudioSource music = bgm.AddComponent<AudioSource>();
        music.volume = 0.8f;
        return music;
    }

    /// <summary>
    /// EventDelegate(menu, method) calls the MenuSetting method of that name on each change of the
    /// toggle.
    /// </summary>
    static UIToggle Toggle(MenuSetting menu, string method)
    {
        UIToggle toggle = new GameObject(method).AddComponent<UIToggle>();
        toggle.onChange.Add(new EventDelegate(menu, method));
        return toggle;
    }

    [Fact]
    public void EachToggleSavesItsKeyAndSoundAndMusicStayOffInTheNextScene()
    {
        Host.Reset();
        AudioSource music = null;
        Host.Scenes["menu"] = () =>
        {
            music = Music();
            GameObject window = new GameObject("Settings");
            // The window stays inactive while its toggles are assigned.
            window.SetActive(false);
            MenuSetting menu = window.AddComponent<MenuSetting>();
            menu.joypad = Toggle(menu, "ToggleJoyPad");
            menu.autotarget = Toggle(menu, "ToggleLock");
            menu.overide = Toggle(menu, "ToggleOverride");
            menu.sound = Toggle(menu, "ToggleSound");
            menu.bgm = Toggle(menu, "ToggleBgm");
            menu.lowpower = Toggle(menu, "ToggleLowPower");
            window.SetActive(true);
        };
        Host.LoadScene("menu");
        Host.Frame();
        // On start fixedpad is 1, lowpower is saved as 0 rather than missing (which would read 5),
        // and the sound toggle is on.
        Assert.Equal(1, PlayerPrefs.GetInt("fixedpad"));
        Assert.Equal(0, PlayerPrefs.GetInt("lowpower", 5));
        Assert.True(GameObject.Find("ToggleSound").GetComponent<UIToggle>().value);

        foreach (string method in new[] { "ToggleJoyPad", "ToggleLock", "ToggleOverride", "ToggleSound", "ToggleBgm", "ToggleLowPower" })
        {
            // Each tap flips its toggle once.
            UICamera.Tap(GameObject.Find(method));
        }

        foreach (string key in new[] { "fixedpad", "autotarget", "overrideMovement", "usesound", "usebgm" })
        {
            // GetInt returns 5 for a missing key, so reading 0 shows each key was written off.
            Assert.Equal(0, PlayerPrefs.GetInt(key, 5));
        }
        // Low power is now on, and with sound off AudioListener.volume and the music read 0.
        Assert.Equal(1, PlayerPrefs.GetInt("lowpower"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0f, music.volume);

        // The new scene builds a fresh music source at 0.8, which reads 0 after one frame; with
        // music off, ChangeBgm leaves its clip unset.
        Host.Scenes["1-1"] = () => music = Music();
        Host.LoadScene("1-1");
        Host.Frame();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0f, music.volume);
        MainCamSound.instance.ChangeBgm(new AudioClip());
        Host.Run(1f);
        Assert.Null(music.clip);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("id", true)]
    [InlineData("", false)]
    public void TheSavedLanguagePicksLabelsFlagAndDialogueOnSceneStart(string lang, bool indonesian)
    {
        Host.Reset();
        // An empty language value gives the English case.
        PlayerPrefs.SetString("lang", lang);
        DialogueDatabase english = ScriptableObject.CreateInstance<DialogueDatabase>();
        DialogueDatabase indonesia = ScriptableObject.CreateInstance<DialogueDatabase>();
        new GameObject("Dialogue Manager").AddComponent<DialogueSystemController>().initialDatabase = english;
        ECLocalizer localizer = new GameObject("Localizer").AddComponent<ECLocalizer>();
        localizer.english = english;
        localizer.indonesia = indonesia;
        UILabel play = new GameObject("Play").AddComponent<UILabel>();
        play.text = "Play";
        // In Indonesian the Play label shows its id "Main"; in English it keeps "Play".
        play.gameObject.AddComponent<LocalizeLabel>().id = "Main";
        UILabel quit = new GameObject("Quit").AddComponent<UILabel>();
        quit.text = "Quit";
        // Quit has no id, only a spanish text, so it stays "Quit" in both cases.
        quit.gameObject.AddComponent<LocalizeLabel>().spanish = "Salir";
        GameObject flags = new GameObject("Flags");
        ToggleFlag flag = flags.AddComponent<ToggleFlag>();
        flag.en = new GameObject("en");
        flag.id = new GameObject("id");
        Host.Frame();

        Assert.Equal(indonesian ? "Main" : "Play", play.text);
        Assert.Equal("Quit", quit.text);
        Assert.Equal(indonesian, flag.id.activeSelf);
        Assert.Equal(!indonesian, flag.en.activeSelf);
        // The dialogue manager ends up holding only the database of the chosen language.
        Assert.Equal(new[] { indonesian ? indonesia : english }, DialogueManager.Instance.Databases);
    }
}
