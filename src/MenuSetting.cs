/*
 * Keeps six on/off menu settings in PlayerPrefs. Awake loads each one, writing a default when its
 * key is missing, and sets the matching UIToggle's startsActive so the menu opens in the stored
 * state. Each Toggle method flips its cached bool and writes 1 or 0 back to the same key. Because
 * these methods flip the cached value instead of reading the UIToggle, the bools stay correct only
 * while every toggle change goes through them.
 */
using UnityEngine;

public class MenuSetting : MonoBehaviour
{

    public UIToggle bgm;
    public UIToggle sound;
    public UIToggle joypad;
    public UIToggle autotarget;
    public UIToggle overide;
    public UIToggle lowpower;
    bool bgmOn;
    bool fixedPad;
    bool lockOn;
	bool soundOn;
	bool overrideOn;
	bool lowpowerOn;

    // Use this for initialization
    void Awake()
    {

        // Defaults are written before reading, so a first run stores 1 (on) for this and the next
        // four settings.
        if (!PlayerPrefs.HasKey("fixedpad"))
        {
            PlayerPrefs.SetInt("fixedpad", 1);
        }
        // Only a stored 1 counts as on, so any other integer reads as off.
        fixedPad = PlayerPrefs.GetInt("fixedpad") == 1;
        joypad.startsActive = fixedPad;
        if (!PlayerPrefs.HasKey("autotarget"))
        {
            PlayerPrefs.SetInt("autotarget", 1);
        }
        lockOn = PlayerPrefs.GetInt("autotarget") == 1;
        autotarget.startsActive = lockOn;

        if (!PlayerPrefs.HasKey("usesound"))
        {
            PlayerPrefs.SetInt("usesound", 1);
        }
        soundOn = PlayerPrefs.GetInt("usesound") == 1;
        sound.startsActive = soundOn;

        if (!PlayerPrefs.HasKey("usebgm"))
        {
            PlayerPrefs.SetInt("usebgm", 1);
        }
        bgmOn = PlayerPrefs.GetInt("usebgm") == 1;
        bgm.startsActive = bgmOn;

        if (!PlayerPrefs.HasKey("overrideMovement"))
        {
            PlayerPrefs.SetInt("overrideMovement", 1);
        }
        overrideOn = PlayerPrefs.GetInt("overrideMovement") == 1;
        overide.startsActive = overrideOn;

        if (!PlayerPrefs.HasKey("lowpower"))
        {
            // Unlike the other settings, low power defaults to off (0).
            PlayerPrefs.SetInt("lowpower", 0);
        }
        lowpowerOn = PlayerPrefs.GetInt("lowpower") == 1;
        lowpower.startsActive = lowpowerOn;
    }

    public void ToggleJoyPad()
    {
        fixedPad = !fixedPad;
        PlayerPrefs.SetInt("fixedpad", fixedPad ? 1 : 0);
    }

    public void ToggleSound()
    {
        soundOn = !soundOn;
        PlayerPrefs.SetInt("usesound", soundOn ? 1 : 0);
        if (soundOn)
        {
            // AudioListener.volume is global, so this mutes or restores all audio, background
            // music included.
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = 0f;
        }
    }


	public void ToggleBgm ()
	{
        bgmOn = !bgmOn;
        PlayerPrefs.SetInt("usebgm", bgmOn ? 1 : 0);
        if (bgmOn)
        {
            // Only the AudioSource on the first child of the MainCamSound instance changes, which
            // leaves other sound effects at their level.
            MainCamSound.instance.transform.GetChild(0).GetComponent<AudioSource>().volume = 1f;
        }
        else
        {
            MainCamSound.instance.transform.GetChild(0).GetComponent<AudioSource>().volume = 0f;
        }
	}

    public void ToggleLock()
    {
        lockOn = !lockOn;
        PlayerPrefs.SetInt("autotarget", lockOn ? 1 : 0);
    }

    public void ToggleOverride ()
	{
        overrideOn = !overrideOn;
        PlayerPrefs.SetInt("overrideMovement", overrideOn ? 1 : 0);
    }

    public void ToggleLowPower()
    {
        lowpowerOn = !lowpowerOn;
        PlayerPrefs.SetInt("lowpower", lowpowerOn ? 1 : 0);
    }
}
