/*
 * Hides both flag objects and then shows the one for the saved "lang" setting: "id" shows id, and
 * any other value or none shows en.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFlag : MonoBehaviour {
    public GameObject en;
    public GameObject id;

    void Start() {
       string lang = PlayerPrefs.GetString("lang");
       DisableAll();
       switch (lang) {
            case "id":
                id.SetActive(true);
            break;
           default: 
            en.SetActive(true);
            break;
       }
    }

    void DisableAll() {
        en.SetActive(false);
        id.SetActive(false);
    }
}
