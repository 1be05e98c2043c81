/*
 * Stores the chosen character in the "selected" PlayerPrefs key, ends the current dialogue through
 * ECDialogueUI.Skip, and hides this selector.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class Event_CharacterSelect : MonoBehaviour {

    public void SelectAlaster () {
        PlayerPrefs.SetString("selected", "alaster");
        ECDialogueUI.instance.Skip();
        gameObject.SetActive(false);
    }
    public void SelectLouisa () {
        PlayerPrefs.SetString("selected", "louisa");
        ECDialogueUI.instance.Skip();
        gameObject.SetActive(false);
    }
}
