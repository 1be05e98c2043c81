/*
 * Checks that the difficulty button steps through the four levels, wrapping from abyss back to
 * normal, and stores each new level's number in PlayerPrefs under "difficulty".
 */
using UnityEngine;
using Xunit;

public class DifficultyManagerTests
{
    [Fact]
    public void AdjustCyclesNormalHardHellAbyssAndSavesEach()
    {
        Host.Reset();
        // A saved 2 is read back as hell on the first frame; with the later asserts this fixes the
        // order as normal 0, hard 1, hell 2, abyss 3.
        PlayerPrefs.SetInt("difficulty", 2);
        DifficultyManager dm = null;
        GameObject btn = null;
        Host.Scenes["menu"] = () =>
        {
            dm = new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
            btn = new GameObject("Difficulty");
            btn.AddComponent<UIButton>().onClick.Add(new EventDelegate(dm, "Adjust"));
        };
        Host.LoadScene("menu");
        Host.Frame();
        Assert.Equal(Difficulty.hell, dm.difficulty);

        // Each tap runs Adjust through the button's EventDelegate and saves at once.
        UICamera.Tap(btn);
        Assert.Equal(Difficulty.abyss, dm.difficulty);
        Assert.Equal(3, PlayerPrefs.GetInt("difficulty"));
        UICamera.Tap(btn);
        Assert.Equal(Difficulty.normal, dm.difficulty);
        Assert.Equal(0, PlayerPrefs.GetInt("difficulty"));
        UICamera.Tap(btn);
        Assert.Equal(Difficulty.hard, dm.difficulty);
        Assert.Equal(1, PlayerPrefs.GetInt("difficulty"));
    }
}
