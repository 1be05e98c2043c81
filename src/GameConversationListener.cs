/*
 * Plays a scene's scripted conversations through GameDataManager and exposes chosen methods to
 * Lua. Start registers LuaFunctions and builds an id prefix from the selected character and scene
 * name, then calls StageBegin. StageBegin, SpawnBegin and StageCleared play conversations "0", "1"
 * and "2" under that prefix, each only if its flag is set and each with its own delay. For
 * example, "alaster" in scene "level1" gives "alaster/level1/1" for the spawn conversation.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class GameConversationListener : MonoBehaviour {

    public static GameConversationListener instance;
    public bool characterSpecific = true;

    public bool begin;
    public bool spawn;
    public bool end;
    public bool disableSkip;

    public string[] LuaFunctions;
    
    public float beginDelay;
    public float spawnDelay;
    public float endDelay;

    private string id;
    private string levelName;
    private string character;
    private string prefix;
    private float delay;

    private void Awake () {
        instance = this;
    }
    private void Start () {
        if(LuaFunctions.Length > 0) {
            for(int i = 0; i < LuaFunctions.Length; i++) {
                // Each name must match a public method of this class, such as MaxFury or
                // SetHighlight, because GetMethod looks it up by exact name.
                Lua.RegisterFunction(LuaFunctions[i], this, typeof(GameConversationListener).GetMethod(LuaFunctions[i]));
            }
        }

        // Find scene identifier & appropriate character
        levelName = SceneManager.GetActiveScene().name;
        character = PlayerPrefs.GetString("selected");

        // Construct id prefix
        if(characterSpecific) {
            prefix = character + "/" + levelName + "/";
        } else {
            prefix = levelName + "/";
        }

        StageBegin();
    }
    public void StageBegin () {
        if(!begin) {
            // With no opening conversation, GameManager.EndInteraction is called straight away.
            GameManager.instance.EndInteraction();
        } else {
            id = prefix + "0";
            delay = beginDelay;
            PlayConversation();
        }
    }
    public void SpawnBegin () {
        if(!spawn) return;
        
        id = prefix + "1";
        delay = spawnDelay;
        PlayConversation();
    }
    public void StageCleared () {
        if(!end) return;
        
        id = prefix + "2";
        delay = endDelay;
        PlayConversation();
    }
    private void PlayConversation () {
        GameDataManager.instance.PlayConversation(id, delay);
    }
    public void MaxFury () {
        // Max out fury by dialogue's effect
        GameManager.instance.MaxFury();
    }
    /// <summary>
    /// The parameter is a double because the method is called from Lua. It is truncated to int, so
    /// 2.0 becomes 2.
    /// </summary>
    public void SetHighlight (double i) {
        GameDataManager.instance.SetTutorialHighlight((int)(i));
    }
}
