/*
 * Checks that a play-time counter resumes from the saved "playtime" pref, keeps counting through a
 * scene load, and that a second counter added later is destroyed while the first stays the
 * instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayTimeCounterTests
{
    [Fact]
    public void ResumesFromTheSavedPlaytimeAndKeepsOneClockAcrossScenes()
    {
        Host.Reset();
        PlayerPrefs.SetFloat("playtime", 100f);
        PlayTimeCounter counter = new GameObject("counter").AddComponent<PlayTimeCounter>();

        Host.Run(2f);
        SceneManager.LoadScene("menu");
        Host.Frame();
        GameObject second = new GameObject("counter2");
        second.AddComponent<PlayTimeCounter>();
        Host.Frame();

        Assert.Same(counter, PlayTimeCounter.instance);
        Assert.True(counter.GetCurrentPlayTime() >= 102f);
        // Unity's bool conversion of a destroyed object is false.
        Assert.False(second);
    }
}
