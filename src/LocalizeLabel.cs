/*
 * On Start, replaces this object's UILabel text with the translation for the saved language. An
 * unknown language or an empty translation leaves the existing text.
 */
using UnityEngine;

public class LocalizeLabel : MonoBehaviour {

    [TextArea]
    public string spanish;
    [TextArea]
    public string ptbr;
    [TextArea]
    public string id;

    string lang;

	void Start () {
        // The language is read only once, so a later change does not update this label.
        lang = PlayerPrefs.GetString("lang");
        Localize();
	}
	
	void Localize() {
        UILabel label = GetComponent<UILabel>();

        switch (lang) {
            case "sp":
                if (!string.IsNullOrEmpty(spanish)) {
                    label.text = spanish;
                }
                break;
            case "br":
                if (!string.IsNullOrEmpty(ptbr)) {
                    label.text = ptbr;
                }
                break;
            case "id":
                if (!string.IsNullOrEmpty(id)) {
                    label.text = id;
                }
                break;
            default: break;
        }
	}
}
