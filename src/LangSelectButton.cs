/*
 * Maps the chosen language to a short key. In the prologue flow it stores the key in PlayerPrefs
 * and loads the prologue scene; otherwise MainMenu applies it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LangSelectButton : MonoBehaviour {

	public Languages language;
	public bool isGamePrologue;

	void OnClick() {
		string key = string.Empty;

		switch (language)
		{
			case Languages.spanish:
				key = "sp";
				break;
			case Languages.portuguese:
				key = "br";
				break;
			case Languages.indonesia:
				key = "id";
				break;
			case Languages.english:
				key = "en";
				break;
			// An unlisted language leaves the key empty, and it is still passed on.
			default:
				break;
		}

		if (isGamePrologue)
		{
			PlayerPrefs.SetString("lang", key);
			SceneManager.LoadScene("prologue");
		}
		else
		{
			MainMenu.instance.ChangeLanguage(key);
		}
	}
}
