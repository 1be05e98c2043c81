/*
 * Keeps one difficulty that survives scene loads, read from PlayerPrefs or set to normal when
 * nothing is saved; any later copy destroys itself. Adjust cycles through four values and saves
 * the choice.
 */
using UnityEngine;

public class DifficultyManager : MonoBehaviour
{
    public static DifficultyManager instance;

    public Difficulty difficulty;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            if (!PlayerPrefs.HasKey("difficulty"))
            {
                difficulty = Difficulty.normal;
            }
            else
            {
                difficulty = (Difficulty)PlayerPrefs.GetInt("difficulty");
            }

            DontDestroyOnLoad(this);
        }
        else
            Destroy(gameObject);

    }

    public void Adjust()
    {
        int diff = (int)difficulty + 1;
        // Example: from 3, diff becomes 4 and wraps to 0.
        if (diff == 4) diff = 0;   // loop
        difficulty = (Difficulty)diff;
        PlayerPrefs.SetInt("difficulty", diff);
    }

    public void ForceDifficulty(Difficulty dif)
    {
        difficulty = dif;
        PlayerPrefs.SetInt("difficulty", (int)dif);
    }

}
