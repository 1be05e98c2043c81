using UnityEngine;
using PixelCrushers.DialogueSystem;

/// <summary>
/// Swaps the active dialogue database to match the "lang" player preference.
/// </summary>
public class ECLocalizer : MonoBehaviour {

    public static ECLocalizer instance;

    public DialogueDatabase english;
    public DialogueDatabase spanish;
    public DialogueDatabase ptbr;
    public DialogueDatabase indonesia;

    private string prevLang = string.Empty;
    private DialogueDatabase loaded;

    private void Awake () {
        instance = this;
    }

    private void Start () {
        
        LoadDialogueDatabase();
        
    }

    public void LoadDialogueDatabase () {
        
        // An empty or unknown code falls back to English.
        string lng = PlayerPrefs.GetString("lang");
        DialogueDatabase target;

        // Get appropriate lang
        switch(lng) {
            case "en": target = english; break;
            case "sp": target = spanish; break;
            case "br": target = ptbr; break;
            case "id": target = indonesia; break;
            default: target = english; break;
        }

        // The initial database and the one loaded before are removed before the chosen one is
        // added, so the same conversation ids never exist twice.
        DialogueManager.RemoveDatabase(DialogueManager.Instance.initialDatabase);
        DialogueManager.RemoveDatabase(loaded);
        DialogueManager.AddDatabase(loaded = target);
    }

}
