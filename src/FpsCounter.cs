/*
 * Shows the frame rate on screen. The first instance survives scene loads and later copies destroy
 * their objects. A coroutine counts frames over each frequency-second window of real time and
 * stores the rounded rate for OnGUI to draw.
 */
using UnityEngine;
using System.Collections;

public class FpsCounter : MonoBehaviour {

    public static FpsCounter instance;

    int FramesPerSec;
    string fps;
    float frequency = 1f;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else {
            Destroy(gameObject);
        }

        StartCoroutine(FPS());
    }

    IEnumerator FPS() {
        for (;;) {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            // Example: 58 frames in 1.02 s give 56.86, shown as "FPS: 57".
            fps = string.Format("FPS: {0}", Mathf.RoundToInt(frameCount / timeSpan));
        }
    }

    void OnGUI() {
        GUI.Label(new Rect(Screen.width-100, 10, 150, 100), fps);
    }
}
