using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent music holder that survives scene loads until Delete is called, after which it is
/// removed on the next load.
/// </summary>
public class CutsceneBGM : MonoBehaviour {

    public static CutsceneBGM instance;
    bool destroyOnNextScene;

    void Awake()
    {
        // The first instance persists; any later copy in a new scene destroys itself so only one
        // music source plays, unless the one kept is deleted as this scene loads.
        if (instance == null || instance.destroyOnNextScene)
        {
            instance = this;
            DontDestroyOnLoad(this);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Delete()
    {
        // Deferred so the music keeps playing until the next scene actually loads.
        destroyOnNextScene = true;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (destroyOnNextScene)
        {
            // Unsubscribes first so the static event holds no reference to a destroyed object.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Destroy(gameObject);
        }
    }
}
