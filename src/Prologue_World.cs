/*
 * Plays the world prologue once, before a character has been chosen; if "selected" is already set,
 * it loads the start scene instead. Sequence fades in, then for each TextInfo block optionally
 * swaps the background and types each line, waiting for TypeEnd and then a click. It then shows
 * each middle text with the "go" animator trigger, waiting for AnimationEnd, and finally fades to
 * white and loads "start". Clicks go through Continue, which either finishes the typewriter or
 * releases the wait for the next line. Localized arrays are read in parallel with the English ones
 * according to the "lang" preference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class Prologue_World : MonoBehaviour {
    
    public UITexture background;
    public TweenAlpha black;
    public TweenAlpha white;
    public UILabel bottomText;
    public UILabel middleText;
    public Animator sview;
    public AudioClip[] bgm;
    /// <summary>
    /// The English blocks set every loop count, so each localized array must have at least as many
    /// blocks and lines, or indexing throws.
    /// </summary>
    public TextInfo[] lines;
    public Texture midBg;
    [TextArea]
    public string[] middles;
    public GameObject notifier;
    public GameObject GG;

    private AudioSource m_audio;
    private TypewriterEffect writer;
    private TweenAlpha botTextAlpha;
    private TweenAlpha middleAlpha;
    /// <summary>
    /// Set by a click once typing is done, and cleared at the end of each line's fade-out.
    /// </summary>
    private bool next;

    public AudioSource mainAudio;
    public GameObject skipBtn;
    public GameObject confirmSkip;

    [System.Serializable]
    public struct TextInfo {
        public Texture background;
        [TextArea]
        public string[] lines;
    }

    // Localization
    [Header("Localization -- Spanish")]
    public TextInfo[] spanish;
    [TextArea]
    public string[] sp_middles;
    
    [Header("Localization -- PT-BR")]
    public TextInfo[] ptbr;
    [TextArea]
    public string[] ptbr_middles;

    [Header("Localization -- Indonesia")]
    public TextInfo[] indo;
    [TextArea]
    public string[] indo_middles;

    string lang;
    /// <summary>
    /// Set before each line starts typing and cleared only by TypeEnd.
    /// </summary>
    bool isTyping;
    /// <summary>
    /// Cleared only by AnimationEnd, which the child animator listener forwards.
    /// </summary>
    bool isAnimating;

    /// <summary>
    /// Starts as true so clicks are ignored until the first subtitle block starts, after its
    /// background, if it has one, has finished changing.
    /// </summary>
    private bool isChangingBg = true;

    // Use this for initializations
    private void Start () {
        lang = PlayerPrefs.GetString("lang");
        m_audio = GetComponent<AudioSource>();
        writer = bottomText.GetComponent<TypewriterEffect>();
        botTextAlpha = bottomText.GetComponent<TweenAlpha>();
        middleAlpha = middleText.GetComponent<TweenAlpha>();
        StartCoroutine(Sequence());
    }
    private void Update () {
        if(Input.GetMouseButtonDown(0)) {
            Continue();
        }
    }

    private void Continue () {
        // Clicks are ignored during a background change, and before the first block starts.
        if(isChangingBg) return;
        if(isTyping) {
            writer.Finish();
        } else {
            next = true;
            notifier.SetActive(false);
        }
    }

    IEnumerator Sequence () {

        yield return new WaitForSeconds(1);
        black.PlayReverse();
        yield return new WaitForSeconds(1);
        GG.SetActive(false);

        // A non-empty "selected" means a character was already chosen, so the prologue is skipped.
        bool alreadyPlay = !String.IsNullOrEmpty(PlayerPrefs.GetString("selected"));
        if(alreadyPlay) {
            SceneManager.LoadScene("start");
        } else {

            yield return new WaitForSeconds(3);
            skipBtn.SetActive(true);

            black.PlayForward();
            mainAudio.Play();

            // Show subtitle first
            for(int i = 0; i < lines.Length; i++) {

                // Fade back only if image is set for the current block
                if(lines[i].background != null) {
                    // Clicks are blocked for the 0.5 second swap. Blocks without a background keep
                    // the current image.
                    isChangingBg = true;
                    black.PlayReverse();
                    yield return new WaitForSeconds(0.5f);
                    background.mainTexture = lines[i].background;
                    black.PlayForward();
                }
                isChangingBg = false;
                for(int j = 0; j < lines[i].lines.Length; j++) {

                    isTyping = true;
                    botTextAlpha.PlayReverse();
                    bottomText.text = GetBottomTextLine(i,j);
                    writer.ResetToBeginning();
                    // Waits until TypeEnd reports the typewriter is finished, whether it ran out
                    // or a click forced it.
                    while(isTyping) {
                        yield return null;
                    }
                    notifier.SetActive(true);
                    // Waits for a click after the notifier shows.
                    while(!next) {
                        yield return null;
                    }
                    
                    botTextAlpha.PlayForward();
                    yield return new WaitForSeconds(0.5f);
                    // Clearing next after the 0.5 second fade discards clicks made during the
                    // fade, so they cannot skip the following line.
                    next = false;
                }

            }

            // Show middle screen type below
            for(int i = 0; i < middles.Length; i++) {

                // The background switches to midBg only once, before the first middle text.
                if(i == 0) {
                    black.PlayReverse();
                    yield return new WaitForSeconds(0.5f);
                    background.mainTexture = midBg;
                    black.PlayForward();
                }

                isAnimating = true;
                middleAlpha.PlayReverse();
                middleText.text = GetMiddleTextLine(i);
                // The animation's end calls AnimationEnd through the child listener, ending the
                // wait below.
                sview.SetTrigger("go");
                while(isAnimating) {
                    yield return null;
                }
                yield return new WaitForSeconds(0.5f);
                middleAlpha.PlayForward();
                yield return new WaitForSeconds(0.5f);

            }

            // Go to next scene
            yield return new WaitForSeconds(0.5f);
            white.PlayForward();
            yield return new WaitForSeconds(2);
            SceneManager.LoadScene("start");
        }
    }

    public void TypeEnd () {
        isTyping = false;
    }
    public void AnimationEnd () {
        isAnimating = false;
    }
    public void SkipProlog () {
        confirmSkip.SetActive(true);
    }
    public void ConfirmSkip () {
        // Stops Sequence wherever it is before fading to white and loading "start".
        StopAllCoroutines();
        CancelSkip();
        StartCoroutine(_Skip());
    }
    public void CancelSkip () {
        confirmSkip.SetActive(false);
    }
    IEnumerator _Skip () {
        white.PlayForward();
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene("start");
    }
    public void SkipToMenu () {
        SceneManager.LoadScene("menu");
    }

    string GetBottomTextLine (int i, int j) {
        string s;

        switch(lang) {
            // "sp", "br" and "id" choose the localized text, and any other value falls back to
            // English. For example, "br" with i = 1 and j = 0 reads ptbr[1].lines[0].
            case "sp": s = spanish[i].lines[j]; break;
            case "br": s = ptbr[i].lines[j]; break;
            case "id": s = indo[i].lines[j]; break;
            default: s = lines[i].lines[j]; break;
        }

        return s;
    }
    string GetMiddleTextLine (int i) {
        string s;

        switch(lang) {
            // Uses the same language mapping as GetBottomTextLine, applied to the middle texts.
            case "sp": s = sp_middles[i]; break;
            case "br": s = ptbr_middles[i]; break;
            case "id": s = indo_middles[i]; break;
            default: s = middles[i]; break;
        }

        return s;
    }

}
