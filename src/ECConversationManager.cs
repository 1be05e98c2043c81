/*
 * Tracks whether a conversation is running and sends its end back to whoever started it.
 * PlayConversation stores the title, marks the conversation running, begins a GameManager
 * interaction when in game mode, and starts the Dialogue System conversation after a delay.
 * EndConversation clears the flag and either ends that interaction or, in a dialogue scene, hands
 * off to DialogueRoom; game mode is checked first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;



public class ECConversationManager : MonoBehaviour {

    /// <summary>
    /// Shared by every pending StartConversation coroutine, so two calls within one delay both
    /// start the later title.
    /// </summary>
    string titleToLoad;

    bool isPlaying;

    bool isConversationRunning;

    bool isDialogue;

    public AudioClip[] clips;
    AudioSource m_audio;


    public void GameScene(bool state)
    {
        isPlaying = state;
    }

    public void DialogueScene(bool state)
    {
        isDialogue = state;
    }

    public bool IsConversationRunning()
    {
        return isConversationRunning;
    }

    void Start()
    {
        m_audio = gameObject.AddComponent<AudioSource>();
    }


    public void PlayConversation(string title, float delay)
    {

        titleToLoad = title;
        
        isConversationRunning = true;
        if (isPlaying)
        {
            GameManager.instance.StartInteraction();
        }
        StartCoroutine(StartConversation(delay));
    }

    IEnumerator StartConversation(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        DialogueManager.StartConversation(titleToLoad);
    }


    public void EndConversation()
    {
        isConversationRunning = false;
        if (isPlaying)
        {
            GameManager.instance.EndInteraction();
        }
        else if (isDialogue)
        {
            DialogueRoom.instance.EndConversation();
        }
    }

    public void PlaySound(int id)
    {
        // The id indexes clips directly; one outside the array throws.
        m_audio.PlayOneShot(clips[id]);
    }

}
