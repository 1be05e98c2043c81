/*
 * Runs a loading screen for the scene named in "loadLevel". It shows a random fan-art credit and
 * loads the scene asynchronously with activation held back. In instant mode, which is the default,
 * the bar fills and the scene activates by itself. Otherwise a paced bar runs in two phases around
 * the load reaching 0.9, and the scene waits for a click or Return.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour {

    public UISlider progressBar;
    public GameObject tap;

    [Header("Loading Screens")]
    public UILabel fanartby;
    public UITexture loadingImg;
    public ArtInfo[] datas;

    OpenUrlOnClick hyperlink;
    AsyncOperation async;
    float progress = 0;
    bool phase1done = false;
    bool isDoneLoading = false;
    bool isInstantLoad = true;

    [System.Serializable]
    public struct ArtInfo{
        public Texture artwork;
        public string artist;
        public string page;
    }

    #region Private methods

    IEnumerator Start() {
        string level = PlayerPrefs.GetString("loadLevel");
        hyperlink = fanartby.GetComponent<OpenUrlOnClick>();

        // Level "4-10" switches the "selected" key before loading.
        if (level == "4-10") {
            Debug.Log ("change to alaster");
            PlayerPrefs.SetString ("selected", "alaster");
        }

        int rand = Random.Range(0, datas.Length);
        // Only an entry with a page gets the NGUI colour tag that turns the artist name yellow.
        bool hasLink = !string.IsNullOrEmpty(datas[rand].page);
        fanartby.text = "Fan art by ";
        if(hasLink){
            fanartby.text += "[ffff00]";
        }
        fanartby.text += datas[rand].artist;
        hyperlink.url = datas[rand].page;
        loadingImg.mainTexture = datas[rand].artwork;

        async = SceneManager.LoadSceneAsync(level);
        // While activation is held, Unity's load progress stops at 0.9 until activation is
        // allowed.
        async.allowSceneActivation = false;

        if (isInstantLoad) {
            StartCoroutine(loadInstant());
        }
        else {
            StartCoroutine(loadingProgress1());
            // Phase two starts only once the engine has reached 0.9 and the paced first phase has
            // also finished.
            while (async.progress < .9f) {
                yield return null;
            }
            while (!phase1done) {
                yield return null;
            }
            StartCoroutine(loadingProgress2());
        }
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Continu();
        }

        if (Input.GetKeyDown(KeyCode.Return)) {
            Continu();
        }
    }

    public void Continu() {
        // isDoneLoading is set only by loadingProgress2, so in instant mode input never triggers
        // activation.
        if (!isDoneLoading) return;
        async.allowSceneActivation = true;
    }

    #endregion

    #region IEnumerators to smooth operation

    IEnumerator loadingProgress1() {
        // Integer arguments give a whole number from 20 to 29. Example: 24 stops the bar at 24, a
        // target near 27 takes it to 28, and a target near 73 takes it to 74.
        float random = Random.Range(20, 30);
        while (progress < random) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.005f);
        }

        yield return new WaitForSeconds(Random.Range(.05f, .1f));
        random = Random.Range(progress+2, progress+4);
        
        while (progress < random) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.005f);
        }

        random = Random.Range(progress+40, progress+50);
        while (progress < random) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.005f);
        }

        phase1done = true;
    }

    IEnumerator loadingProgress2() {
        yield return new WaitForSeconds(Random.Range(.05f, .1f));
        float random = Random.Range(progress+2, progress+4);

        while (progress < random) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.005f);
        }

        // Finishes in steps of 2 up to 100, then hides the bar and shows the tap prompt.
        while (progress < 100) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.005f);
        }

        progressBar.gameObject.SetActive(false);
        isDoneLoading = true;
        tap.SetActive(true);
    }

    IEnumerator loadInstant() {
        // 50 steps of 2 at 0.025 s each take at least 1.25 s, followed by a 0.5 s pause.
        while (progress < 100) {
            progress += 2;
            progressBar.value = progress / 100;
            yield return new WaitForSeconds(.025f);
        }
        yield return new WaitForSeconds(.5f);
        if (isInstantLoad) {
            async.allowSceneActivation = true;
        }
    }

    #endregion
}
