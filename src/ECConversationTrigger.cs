/*
 * Starts a conversation through GameDataManager, either in Start when trigger is OnSceneStart and
 * a title is set, or whenever Trigger is called.
 */
using UnityEngine;


public class ECConversationTrigger : MonoBehaviour {
    public static ECConversationTrigger instance;
    public ECConversationEvent trigger;
    public string title;
    public float delay;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start () {
	    if (trigger == ECConversationEvent.OnSceneStart && !string.IsNullOrEmpty(title))
        {
            GameDataManager.instance.PlayConversation(title, delay);
        }
	}

    public void Trigger()
    {
        // Unlike Start, this does not check for an empty title.
        GameDataManager.instance.PlayConversation(title, delay);
    }
    
}
