/*
 * Runs a scripted boss timeline that advances only while the game is not held. It plays battle
 * conversation 0 after 10 seconds and conversation 1 after 10 more, then starts the final attack 2
 * seconds later and stops. FinalAtkSeq plays the ultimate effects, holds the game after 2 seconds,
 * plays the Flashx tween forward, and loads the End_09 scene 4 seconds after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyAI_Edna : EnemyAI {
    [Header("Basic Attack")]
    public GameObject magicCircle;
    public GameObject laserPrefab;
    public Transform laserPos;

    [Header("Ultimate")]
    public GameObject ult;
    public AudioClip ultFxStart;
    public AudioClip ultFxEnd;

    float timeCount;

    GameManager gm;
    Animator anim;
    AudioSource m_audio;

    int index;
	void Start () {
        gm = GameManager.instance;
        anim = GetComponent<Animator>();
        m_audio = GetComponent<AudioSource>();
    }
	
	void Update () {
        if (gm.state == GAME_STATE.HOLD) {
            return;
        }

        // index counts timeline steps: 0 and 1 are conversations, 2 is the final attack, and
        // anything above 2 means finished.
        if (index > 2)
            return;

        timeCount += Time.deltaTime;
        if (index <= 1)
        {
            if (timeCount >= 10)
            {
                string speech = "story/ch4/end/Battle/" + index;
                GameDataManager.instance.PlayConversation(speech, 0.5f);
                timeCount = 0;
                index++;
            }
        }
        else if (timeCount >= 2)
        {
            StartFinalAttack();
            index++;
        }
    }

    public void StartFinalAttack()
    {
        StartCoroutine(FinalAtkSeq());
    }

    IEnumerator FinalAtkSeq()
    {
        TweenAlpha tw = GameObject.Find("Flashx").GetComponent<TweenAlpha>();

        m_audio.PlayOneShot(ultFxStart);
        anim.SetTrigger("final");
        ult.SetActive(true);
        yield return new WaitForSeconds(2f);
        gm.state = GAME_STATE.HOLD;
        GameDataManager.instance.conversation.GameScene(false);
        m_audio.PlayOneShot(ultFxEnd);
        tw.PlayForward();

        yield return new WaitForSeconds(4f);
        SceneManager.LoadScene("End_09");
    }
}
