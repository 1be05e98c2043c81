/*
 * Sets the disclaimerSeen and fromStart PlayerPrefs flags on start, and loads the menu scene when
 * OnClick runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisclaimerScene : MonoBehaviour {

    private void Start () {
        PlayerPrefs.SetInt("disclaimerSeen", 1);
        PlayerPrefs.SetInt("fromStart", 1);
    }

    private void OnClick () {
        SceneManager.LoadScene("menu");
    }
}
