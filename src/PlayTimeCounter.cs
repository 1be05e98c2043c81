using UnityEngine;

/// <summary>
/// Keeps one play-time clock across scenes, seeded from the saved "playtime" value.
/// </summary>
public class PlayTimeCounter : MonoBehaviour
{
    public static PlayTimeCounter instance;
    private float time;
    public bool isPlaying;
    public bool updateLbl = true;

    private System.TimeSpan localPlayTime;
    private float nextThreshold = 1f;

    private void Awake()
    {
        // IF this is the first instance, make it the Singleton
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);

            // this branch is init for fresh load
            if (!PlayerPrefs.HasKey("playtime"))
            {
                PlayerPrefs.SetFloat("playtime", 0f);
            }
            // Adds the saved total so counting resumes where the last session stopped.
            time += PlayerPrefs.GetFloat("playtime");
        }
        else
        {
            //If a Singleton already exists and you find another reference in a new scene, destroy it!
            Destroy(gameObject);
        }
    }

    // Display the playtime
    void OnGUI()
    {
        if (updateLbl)
        {
            GUI.Label(new Rect(10, 10, 300, 20), string.Format("Playtime: {0:hh\\:mm\\:ss}", localPlayTime));
        }
    }

    void Update()
    {
        if (!isPlaying)
        {
            time += Time.deltaTime;
        }
        else
        {
            // While isPlaying is set, time advances at five sixths of real time; 6 real seconds
            // add 5.
            time += (5f * Time.deltaTime) / 6f;
        }
        if (time >= nextThreshold)
        {
            // Steps by one each crossing, so the label refreshes about once per counted second and
            // catches up one step per frame after a jump.
            nextThreshold++;
            localPlayTime = System.TimeSpan.FromSeconds(Mathf.FloorToInt(GetCurrentPlayTime()));
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    public float GetCurrentPlayTime()
    {
        return time;
    }

    public void Reset()
    {
        time = 0;
        nextThreshold = 1f;
        PlayerPrefs.SetFloat("playtime", 0f);
    }
}
