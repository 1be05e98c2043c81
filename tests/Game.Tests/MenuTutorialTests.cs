/*
 * Checks two tutorial steps: a menu tutorial button that advances and saves tutorialProgress, and
 * the control preferences scene, which writes the player's choices to PlayerPrefs and then moves
 * on to the first battle scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTutorialTests
{
    [Fact]
    public void AStepButtonMovesTheProgressOnAndShowsTheNextButtons()
    {
        Host.Reset();
        GameDataManager gdm = GameDataManagerTests.LoadTitle();
        gdm.tutorialProgress = 2;
        GameObject step = null, next = null, later = null;
        Host.Scenes["menu"] = () =>
        {
            step = new GameObject("Step");
            step.AddComponent<UIButton>();
            Menu_TutorialButton b = step.AddComponent<Menu_TutorialButton>();
            // The button whose progressNum matches tutorialProgress (2) stays shown, while the one
            // for step 3 is hidden after the first frame.
            b.progressNum = 2;
            next = MainMenuTests.Panel("Next");
            b.nextBtns = new[] { next };
            later = new GameObject("Later");
            later.AddComponent<Menu_TutorialButton>().progressNum = 3;
        };
        Host.LoadScene("menu");
        Host.Frame();
        Assert.False(later.activeSelf);

        // Tapping the current step raises progress from 2 to 3, shows its next buttons and writes
        // the new value into the saved JSON at once.
        UICamera.Tap(step);

        Assert.Equal(3, gdm.tutorialProgress);
        Assert.True(next.activeSelf);
        Assert.Contains("\"tutorialProgress\":3,", PlayerPrefs.GetString("gamedata"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheControlsChoiceIsSavedAndOpensTheFirstBattle()
    {
        Host.Reset();
        // fixedpad starts at 0, and loading the controls scene is expected to set it to 1.
        PlayerPrefs.SetInt("fixedpad", 0);
        ControlPrefs prefs = null;
        Host.Scenes["controls"] = () =>
        {
            GameObject fader = new GameObject("Fader");
            fader.AddComponent<UIPanel>();
            prefs = new GameObject("ControlPrefs").AddComponent<ControlPrefs>();
            prefs.fader = fader.AddComponent<TweenAlpha>();
        };
        Host.LoadScene("controls");
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("fixedpad"));

        // The three choices are stored as 0 for fixedpad, autotarget and overrideMovement, and the
        // switch to 1-0-1 comes after 1.9 seconds and by 2.1.
        prefs.JoyFree();
        prefs.AssistOff();
        prefs.Confirm();
        Host.Run(1.9f);
        Assert.Equal("controls", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);

        Assert.Equal("1-0-1", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("fixedpad"));
        Assert.Equal(0, PlayerPrefs.GetInt("autotarget"));
        Assert.Equal(0, PlayerPrefs.GetInt("overrideMovement"));
        Assert.Empty(Host.Errors);
    }
}
