/*
 * Runs a scene that exists only to play one conversation and then move on to another scene. Start
 * shows the fader, sets the dialogue-scene flag on GameDataManager's conversation object and asks
 * GameDataManager to play conversationId; when the conversation ends, EndConversation is called on
 * the static instance and picks the fade or the flash ending. Both endings wait delayToFade, clear
 * the dialogue-scene flag, wait delayToNextScene, optionally save changeSelected under "selected",
 * then load the next scene directly, through the "load" scene, or by releasing the background load
 * begun in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class DialogueRoom : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points here, so a newer room that
    /// replaced it is not wiped.
    /// </summary>
    public static DialogueRoom instance;

    //choices
    public string conversationId;
    public float conversationDelay;
    public bool disableSkip;
    public string nextScene;
    public float delayToNextScene;
    public float delayToFade;
    public bool useLoadingScreen;
    public string changeSelected;
    public bool loadSceneAsync;

    public TweenAlpha fader;
    public TweenAlpha flashEnd;
    AsyncOperation async;

    /// <summary>
    /// Scene loaded instead of nextScene once SkipAll(true) has been called; only EndSeq reads it.
    /// </summary>
    public string nextAll;
    bool skipAll;


    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    // Use this for initialization
    void Start () {
        fader.gameObject.SetActive(true);
        GameDataManager.instance.conversation.DialogueScene(true);
        GameDataManager.instance.PlayConversation(conversationId, conversationDelay);
        if (loadSceneAsync)
        {
            StartCoroutine(LoadAsync());
        }
    }

    public void EndConversation()
    {
        if (flashEnd == null)
        {
            StartCoroutine(EndSeq());
        }

        else
        {
            StartCoroutine(FlashEnd());
        }
    }
    public void SkipAll(bool state)
    {
        skipAll = state;
    }

    IEnumerator EndSeq()
    {
        yield return new WaitForSeconds(delayToFade);
        fader.PlayReverse();
        GameDataManager.instance.conversation.DialogueScene(false);

        yield return new WaitForSeconds(delayToNextScene);
        if (!string.IsNullOrEmpty(changeSelected))
        {
            PlayerPrefs.SetString("selected", changeSelected);
        }
        string toLoad = skipAll ? nextAll : nextScene;
        // Skipping all always goes through the "load" scene, whatever useLoadingScreen was set to.
        if (skipAll)
        {
            useLoadingScreen = true;
        }

        if (!loadSceneAsync)
        {
            if (useLoadingScreen)
            {
                PlayerPrefs.SetString("loadLevel", toLoad);
                SceneManager.LoadScene("load");
            }
            else
            {
                SceneManager.LoadScene(toLoad);
            }
        }
        else
        {
            // With async loading the target was fixed as nextScene in Start, so nextAll and the
            // loading screen have no effect on this branch.
            async.allowSceneActivation = true;
        }

    }

    /// <summary>
    /// Same steps as EndSeq, but plays flashEnd forward instead of reversing the fader and ignores
    /// skipAll.
    /// </summary>
    IEnumerator FlashEnd()
    {
        yield return new WaitForSeconds(delayToFade);
        flashEnd.PlayForward();
        GameDataManager.instance.conversation.DialogueScene(false);

        yield return new WaitForSeconds(delayToNextScene);
        if (!string.IsNullOrEmpty(changeSelected))
        {
            PlayerPrefs.SetString("selected", changeSelected);
        }

        if (!loadSceneAsync)
        {

            if (useLoadingScreen)
            {
                PlayerPrefs.SetString("loadLevel", nextScene);
                SceneManager.LoadScene("load");
            }
            else
            {
                SceneManager.LoadScene(nextScene);
            }
        }
        else
        {
            async.allowSceneActivation = true;
        }
    }

    IEnumerator LoadAsync()
    {
        // The Application loads the Scene in the background at the same time as the current Scene.
        async = SceneManager.LoadSceneAsync(nextScene);
        //Don't let the Scene activate until you allow it to
        async.allowSceneActivation = false;
        // While allowSceneActivation is false the load never reports done, so this loop idles
        // until an ending coroutine releases it.
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
