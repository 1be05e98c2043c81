/*
 * Runs the character-select screen. Start restores the last choice, works out whether the two
 * lockable characters are open, then shows the choice. Every selection goes through
 * SelectCharacter, which hides all models, info panels and highlights and then shows the set for
 * one lowercase name, using the lock variants while that character is locked. The button handlers
 * do nothing when their character is already on screen, and they enable confirming only for
 * unlocked characters. Confirm stores the choice, fades out for a second and loads the "load"
 * scene with "menu" as the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class CharacterSelect : MonoBehaviour
{
    public Animator sview;
    public TweenAlpha fader;

    [Header("Character Model")]
    public GameObject m_alaster;
    public GameObject m_edna;
    public GameObject m_louisa;
    public GameObject m_lockLouisa;
    public GameObject m_lockSoul;
    public GameObject m_soul;

    [Header("Character Info")]
    public GameObject i_alaster;
    public GameObject i_edna;
    public GameObject i_louisa;
    public GameObject i_lockLouisa;
    public GameObject i_lockSoul;
    public GameObject i_soul;

    [Header("Buttons")]
    public UISprite b_alaster;
    public UISprite b_edna;
    public UISprite b_louisa;
    public UISprite b_soul;

    GameObject hi_alaster;
    GameObject hi_edna;
    GameObject hi_louisa;
    GameObject hi_soul;

    UILabel l_louisa;
    UILabel l_soul;

    public GameObject confirmButton;
    public GameObject buyLouisaBtn;

    /// <summary>
    /// Lowercase character key, stored under "selected"; it defaults to "alaster" when no key is
    /// saved.
    /// </summary>
    string selected;
    /// <summary>
    /// Both flags start false on each scene load and are set by Start from stage progress or stored
    /// keys, or by UnlockLouisa.
    /// </summary>
    bool isLouisaUnlocked;
    bool isSoulUnlocked;

    UILabel sviewLabel;
    public AnalyticsTracker analyticsTracker;

    void Start()
    {
        if (PlayerPrefs.HasKey("selected"))
        {
            selected = PlayerPrefs.GetString("selected");
        }
        else
        {
            selected = "alaster";
        }

        hi_alaster = b_alaster.transform.Find("hi").gameObject;
        hi_edna = b_edna.transform.Find("hi").gameObject;
        hi_louisa = b_louisa.transform.Find("hi").gameObject;
        hi_soul = b_soul.transform.Find("hi").gameObject;

        sviewLabel = sview.transform.GetChild(0).GetComponent<UILabel>();
        l_louisa = b_louisa.transform.Find("Label").GetComponent<UILabel>();
        l_soul = b_soul.transform.Find("Label").GetComponent<UILabel>();

        //unlock conditions
        if (!isLouisaUnlocked)
        {
            // The flag is still false here, so this check always runs; reaching stage progress 17
            // opens Louisa and stores "louisaUnlock" as 1.
            if (GameDataManager.instance.stageProgress >= 17)
            {
                isLouisaUnlocked = true;
                PlayerPrefs.SetInt("louisaUnlock", 1);
            }
        }
        
        if(!isLouisaUnlocked)
        {
            // Falls back to the stored key, so an earlier recorded unlock still counts while
            // progress is below 17; a missing key reads as 0 and keeps her locked.
            if (PlayerPrefs.GetInt("louisaUnlock") == 1)
            {
                isLouisaUnlocked = true;
            }
        }

        if(isLouisaUnlocked)
        {
            l_louisa.text = "Louisa";
        }else
        {
            l_louisa.text = "???";
        }

        if (!isSoulUnlocked)
        {
            // The fourth character follows the same pattern, opening at stage progress 34 under
            // the "soulUnlock" key, and its label becomes "Zerav".
            if (GameDataManager.instance.stageProgress >= 34)
            {
                isSoulUnlocked = true;
                PlayerPrefs.SetInt("soulUnlock", 1);
            }
        }

        if (!isSoulUnlocked)
        {
            if (PlayerPrefs.GetInt("soulUnlock") == 1)
            {
                isSoulUnlocked = true;
            }
        }

        if (isSoulUnlocked)
        {
            l_soul.text = "Zerav";
        }
        else
        {
            l_soul.text = "???";
        }

        // If the restored choice names a locked character, its lock model and lock info appear;
        // the confirm button is not touched here.
        SelectCharacter(selected);
        PlayerPrefs.SetInt("fromStart", 1);

        // The analytics event fires only while tutorial progress is 1 or less.
        if (GameDataManager.instance.tutorialProgress <= 1)
        {
            analyticsTracker.TriggerEvent();
        }
    }

    /// <summary>
    /// The purchase button is hidden on every selection. Each of the three steps resets only its
    /// own group, so their order does not matter.
    /// </summary>
    void SelectCharacter(string ch)
    {
        buyLouisaBtn.SetActive(false);
        
        ModelSelect(ch);
        InfoSelect(ch);
        ButtonHighlight(ch);
    }

    /// <summary>
    /// Hides all six models, lock variants included, and then shows one. The name is lowercased, so
    /// "Edna" and "edna" both match, and an unknown name leaves every model hidden.
    /// </summary>
    void ModelSelect(string ch)
    {
        m_alaster.SetActive(false);
        m_edna.SetActive(false);
        m_louisa.SetActive(false);
        m_lockLouisa.SetActive(false);
        m_lockSoul.SetActive(false);
        m_soul.SetActive(false);

        switch (ch.ToLower())
        {
            case "alaster":
                m_alaster.SetActive(true);
                break;
            case "edna":
                m_edna.SetActive(true);
                break;
            case "louisa":
                if (isLouisaUnlocked)
                {
                    m_louisa.SetActive(true);
                }
                else
                {
                    m_lockLouisa.SetActive(true);
                }
                break;
            case "soul":
                if (isSoulUnlocked)
                {
                    m_soul.SetActive(true);
                }
                else
                {
                    m_lockSoul.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Mirrors ModelSelect for the info panels and uses the same lock rule.
    /// </summary>
    void InfoSelect(string ch)
    {
        i_alaster.SetActive(false);
        i_edna.SetActive(false);
        i_louisa.SetActive(false);
        i_lockLouisa.SetActive(false);
        i_lockSoul.SetActive(false);
        i_soul.SetActive(false);

        switch (ch.ToLower())
        {
            case "alaster":
                i_alaster.SetActive(true);
                break;
            case "edna":
                i_edna.SetActive(true);
                break;
            case "louisa":
                if (isLouisaUnlocked)
                {
                    i_louisa.SetActive(true);
                }
                else
                {
                    i_lockLouisa.SetActive(true);
                }
                break;
            case "soul":
                if (isSoulUnlocked)
                {
                    i_soul.SetActive(true);
                }
                else
                {
                    i_lockSoul.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The highlight appears even for a locked character, because the highlight has no lock
    /// variant.
    /// </summary>
    void ButtonHighlight(string ch)
    {
        hi_alaster.SetActive(false);
        hi_edna.SetActive(false);
        hi_louisa.SetActive(false);
        hi_soul.SetActive(false);

        switch (ch.ToLower())
        {
            case "alaster":
                hi_alaster.SetActive(true);
                break;
            case "edna":
                hi_edna.SetActive(true);
                break;
            case "louisa":
                hi_louisa.SetActive(true);
                break;
            case "soul":
                hi_soul.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing when Alaster's model is already showing, so repeated taps do not rebuild the
    /// screen.
    /// </summary>
    public void Alaster()
    {
        if (m_alaster.activeSelf)
            return;

        selected = "alaster";
        SelectCharacter(selected);
        confirmButton.SetActive(true);
    }

    public void Edna()
    {
        if (m_edna.activeSelf)
            return;

        selected = "edna";
        SelectCharacter(selected);
        confirmButton.SetActive(true);
    }

    /// <summary>
    /// Returns early while either Louisa's model or her lock model is showing. Otherwise she is
    /// selected in both branches, but the confirm button appears only when she is unlocked, so a
    /// locked Louisa can be viewed but not confirmed.
    /// </summary>
    public void Louisa()
    {
        if (m_louisa.activeSelf)
            return;
        if (m_lockLouisa.activeSelf)
            return;

        if (isLouisaUnlocked)
        {
            selected = "louisa";
            SelectCharacter(selected);
            confirmButton.SetActive(true);
        }else
        {
            selected = "louisa";
            SelectCharacter(selected);
            confirmButton.SetActive(false);
        }
    }

    public void Soul()
    {
        if (m_soul.activeSelf)
            return;
        if (m_lockSoul.activeSelf)
            return;

        if (isSoulUnlocked)
        {
            selected = "soul";
            SelectCharacter(selected);
            confirmButton.SetActive(true);
        }
        else
        {
            selected = "soul";
            SelectCharacter(selected);
            confirmButton.SetActive(false);
        }
    }

    /// <summary>
    /// The choice is stored before the fade starts, so it is saved even though the scene change
    /// waits a second.
    /// </summary>
    public void Confirm()
    {
        PlayerPrefs.SetString("selected", selected);
        m_alaster.SetActive(false);
        m_edna.SetActive(false);
        m_louisa.SetActive(false);
        m_soul.SetActive(false);
        StartCoroutine(GoToMenu());
    }

    /// <summary>
    /// Stores "1-0-0" as the level and loads the "load" scene at once, without the fade that
    /// GoToMenu uses.
    /// </summary>
    void GoToTutorial()
    {
        PlayerPrefs.SetString("loadLevel", "1-0-0");
        UnityEngine.SceneManagement.SceneManager.LoadScene("load");
    }

    /// <summary>
    /// Plays the fader forward and waits one second of scaled time before storing "menu" under
    /// "loadLevel" and loading the "load" scene.
    /// </summary>
    IEnumerator GoToMenu()
    {
        fader.PlayForward();
        yield return new WaitForSeconds(1f);
        PlayerPrefs.SetString("loadLevel", "menu");
        UnityEngine.SceneManagement.SceneManager.LoadScene("load");
    }

    /// <summary>
    /// Opens Louisa in this scene's state, selects her with confirming enabled, hides the purchase
    /// button and replaces her "???" label. This method does not write "louisaUnlock".
    /// </summary>
    public void UnlockLouisa()
    {
        isLouisaUnlocked = true;
        selected = "louisa";
        SelectCharacter(selected);
        confirmButton.SetActive(true);
        buyLouisaBtn.SetActive(false);
        l_louisa.text = "Louisa";
    }
}
