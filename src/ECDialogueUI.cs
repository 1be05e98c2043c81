/*
 * Implements the dialogue system's IDialogueUI on UI label and tween components. Open fades the
 * panel in and sets up the skip buttons from whichever scene singletons exist. ShowSubtitle fills
 * the portrait, name and line, and restarts the typewriter. In Update, a click or Z either
 * finishes the typewriter or, once OnTypeWriterFinished has set isFinished and canContinue allows
 * it, advances the conversation and starts a 0.35 second cooldown. Close and Skip fade the panel
 * out, and EndInteraction clears it 0.5 seconds later and notifies GameDataManager. Further public
 * methods handle skip-all confirmation, yes/no answers, blocker opacity and tutorial highlights.
 */
using System;
using UnityEngine;
using PixelCrushers.DialogueSystem;
using System.Collections;

public class ECDialogueUI : MonoBehaviour, IDialogueUI {

    public static ECDialogueUI instance;

    // This object is farmost parent of all elements
    public GameObject dialoguePanel;

    // Label text displaying main dialogue line of the player/npc/monster
    public UILabel line;

    // Label text displaying the name of the speaker
    public UILabel nameLbl;

    // Object to notify if a dialogue is ended
    public GameObject endLineNotifier;

    // Audio to play for opening and closing
    public AudioClip showClip;
    public AudioClip closeClip;

    // Audio to play for interacting in general
    public AudioClip clickClip;
    public AudioClip completeClip;

    // Displaying character picture
    public UITexture portrait;

    // Button to skip
    public GameObject skipBtn;

    // Button for tutorializtion
    public GameObject[] tutHighlight;

    // Yes/no response panel
    public GameObject response;
    /// <summary>
    /// Found in Awake under the first child of "Yes" and "No". If either name is missing, Find
    /// returns null and GetChild throws.
    /// </summary>
    private UILabel responseYes;
    private UILabel responseNo;

    // Black transparent background, darkening whole screen while dialogue is running
    public GameObject blocker;
    private UISprite blockerAlpha;

    public event EventHandler<SelectedResponseEventArgs> SelectedResponseHandler;

    private AudioSource m_audio;
    private TypewriterEffect writer;
    /// <summary>
    /// Gates both advancing and showing the end-of-line notifier. Hold and DisableContinue clear
    /// it, while EnableContinue, Responded and EndInteraction set it back.
    /// </summary>
    private bool canContinue = true;
    private bool isFinished;
    private string dialogueTxt;

    /// <summary>
    /// After a continue click, input is ignored until more than 0.35 seconds pass, so one tap
    /// cannot advance two lines.
    /// </summary>
    private float cooldownTime;
    private bool isCooldown;

    // Skipping all text timer
    public UILabel skipAll;
    /// <summary>
    /// Counts SkipAll taps. Each tap restarts a 1.5 second window, and the count resets when that
    /// window expires.
    /// </summary>
    private int skipAllPress;
    private float skipTimer;

    private void Awake () {
        instance = this;
        writer = line.GetComponent<TypewriterEffect>();
        m_audio = GetComponent<AudioSource>();

        // Setup UI
        responseYes = response.transform.Find("Yes").GetChild(0).GetComponent<UILabel>();
        responseNo = response.transform.Find("No").GetChild(0).GetComponent<UILabel>();
        blockerAlpha = blocker.GetComponent<UISprite>();
    }

    /// <summary>
    /// Does nothing while no conversation is running according to GameDataManager.
    /// </summary>
    private void Update () {

        // No operation in here when dialogue not running
        if(!GameDataManager.instance.IsConversationRunning()) return;

        // Check cooldown
        if(isCooldown) {
            cooldownTime += Time.deltaTime;
            if(cooldownTime > .35f) {
                // Reset cooldown
                cooldownTime = 0; isCooldown = false;
            }
        }

        // Check click command
        if(!isCooldown) {
            if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Z)) {
                // A click during typing only completes the line. isFinished becomes true only
                // through OnTypeWriterFinished, so only the next click advances.
                if(!isFinished) {
                    writer.Finish();
                    if(completeClip) m_audio.PlayOneShot(completeClip, 0.5f);
                } else {
                    if(canContinue) {
                        isCooldown = true;
                        OnContinue();
                        
                        if(clickClip) m_audio.PlayOneShot(clickClip, 0.5f);
                    }
                }
            }
        }

        // Countdown to confirm skipping all.
        if(skipTimer > 0) {
            skipTimer -= Time.deltaTime;
            // With no further tap within 1.5 seconds, the skip-all prompt returns to its first
            // label.
            if(skipTimer <= 0) {
                skipAllPress = 0;
                skipAll.text = "skip all events";
            }
        }

    }

    public void Open () {
        if(showClip) m_audio.PlayOneShot(showClip, 0.5f);
        ShowDialogue();
        EnableContinue();

        // Disable skip behaviour in some scenario
        // PLAYER GETS SURPRISED
        try {
            // A missing singleton throws inside the try and is ignored, leaving skipBtn as it was.
            // The two conditions are complements, so one branch always runs when the instance
            // exists.
            if(GameConversationListener.instance.disableSkip) {
                skipBtn.SetActive(false);
            } else if(!GameConversationListener.instance.disableSkip) {
                skipBtn.SetActive(true);
            }
        } catch { }

        // CHOOSING EVENTS
        try {
            if(DialogueRoom.instance.disableSkip) {
                skipBtn.SetActive(false);
            } else if(!DialogueRoom.instance.disableSkip) {
                skipBtn.SetActive(true);

                // Skip-all is offered only when DialogueRoom names a nextAll target.
                if(String.IsNullOrEmpty(DialogueRoom.instance.nextAll)) {
                    skipAll.gameObject.SetActive(false);
                } else {
                    skipAll.gameObject.SetActive(true);
                }
            }
        } catch {}

        // Cutscene
        if(GameConversationListener.instance) {
            // These checks run last, so a cutscene listener or main menu hides skip-all even if
            // DialogueRoom enabled it.
            skipAll.gameObject.SetActive(false);
        }

        // Final prologue
        if(MainMenu.instance) {
            skipAll.gameObject.SetActive(false);
        }
    }
    public void Close () {
        if(closeClip) m_audio.PlayOneShot(closeClip, 0.5f);
        dialoguePanel.GetComponent<TweenAlpha>().PlayReverse();
        StartCoroutine(EndInteraction());
    }
    public void ShowSubtitle (Subtitle subtitle) {
        isFinished = false;
        endLineNotifier.SetActive(false);

        // Display portrait if separately called
        Texture2D pic = subtitle.GetSpeakerPortrait();
        if(pic == null) {
            portrait.gameObject.SetActive(false);
        } else { 
            portrait.mainTexture = subtitle.GetSpeakerPortrait();
            portrait.gameObject.SetActive(true);
        }
        
        // Charbased system, play written of text like an arcade game
        dialogueTxt = subtitle.formattedText.text;
        // The full text is assigned first, and ResetToBeginning makes the typewriter reveal it
        // from the start.
        line.text = dialogueTxt;
        nameLbl.text = subtitle.speakerInfo.nameInDatabase;
        writer.ResetToBeginning();
    }
    public void HideSubtitle (Subtitle subtitle) {
    }
    public void OnContinue () {
        // The conversation moves to its next entry through this message to DialogueManager.
        DialogueManager.Instance.SendMessage("OnConversationContinue");
        isFinished = false;
        endLineNotifier.SetActive(false);
    }
    public void OnTypeWriterFinished () {
        // Restores the full text after typing. The notifier appears only if continuing is allowed.
        line.text = dialogueTxt;
        isFinished = true;
        if(canContinue) endLineNotifier.SetActive(true);
    }
    public void Skip () {
        // Stops the conversation outright, then fades out the same way as Close.
        DialogueManager.StopConversation();
        if(closeClip) m_audio.PlayOneShot(closeClip, 0.5f);
        dialoguePanel.GetComponent<TweenAlpha>().PlayReverse();
        StartCoroutine(EndInteraction());
    }
    public void SkipAll () {
        skipTimer = 1.5f;
        skipAllPress += 1;
        // Confirmation takes three taps, each within 1.5 seconds of the last: tap 1 and tap 2
        // change the label, and tap 3 confirms. Any tap past 3 does nothing.
        switch(skipAllPress) {
            case 1: skipAll.text = "tap again to proceed"; break;
            case 2: skipAll.text = "once again"; break;
            case 3: ConfirmSkipAll(); break;
            default: break;
        }
    }
    public void ConfirmSkipAll () {
        DialogueRoom.instance.SkipAll(true);
        Skip();
    }
    /// <summary>
    /// The panel stays active for 0.5 seconds after the reverse fade begins, then is cleared and
    /// deactivated.
    /// </summary>
    IEnumerator EndInteraction () {
        yield return new WaitForSeconds(0.5f);
        portrait.mainTexture = null;
        line.text = string.Empty;
        dialoguePanel.gameObject.SetActive(false);
        canContinue = true;
        // Resets canContinue before handing control back, so the next conversation starts able to
        // advance.
        GameDataManager.instance.EndConversation();
    }
    public void DisableSkip () {
        skipBtn.SetActive(false);
    }
    public void EnableSkip () {
        skipBtn.SetActive(true);
    }
    public void DisableContinue () {
        canContinue = false;
    }
    public void EnableContinue () {
        canContinue = true;
    }
    public void ShowDialogue () {
        dialoguePanel.GetComponent<TweenAlpha>().PlayForward();
        dialoguePanel.SetActive(true);
    }
    public void HideDialogue () {
        dialoguePanel.GetComponent<TweenAlpha>().PlayReverse();
    }
    public void Hold (string time) {
        DisableContinue();
        // The string is parsed as whole seconds. "2" blocks continuing for 2 seconds, while "1.5"
        // throws a FormatException.
        Invoke("EnableContinue", int.Parse(time));
    }
    public void StopConversation () {
        DialogueManager.StopConversation();
    }
    public void SetHighlight (int idx) {
        DisableAll();
        // An index at or past the array length leaves every highlight off.
        if(idx < tutHighlight.Length) {
            tutHighlight[idx].SetActive(true);
        } else {
            DisableAll();
        }
    }
    void DisableAll () {
        for(int i = 0; i < tutHighlight.Length; i++) {
            tutHighlight[i].SetActive(false);
        }
    }
    public void EnableBlocker () {
        blocker.SetActive(true);
    }
    public void DisableBlocker () {
        blocker.SetActive(false);
    }
    private float transparency;
    public void SetBlockerOpacity (float targetOpacity, float tweenTime) {
        // Tweens from the blocker's current alpha to the target, calling UpdateTransparency each
        // step.
        iTween.ValueTo(gameObject,
            iTween.Hash("from", blockerAlpha.alpha, "to", targetOpacity, "time", tweenTime, "onupdate", "UpdateTransparency")
        );
    }
    void UpdateTransparency (float val) {
        // Skips repeated values, and otherwise sets the blocker to black at the given alpha.
        if(val == transparency) return;
        transparency = val;
        blockerAlpha.color = new Color(0,0,0, transparency);
    }
    public void SetResponse (string yes, string no) {
        responseYes.text = yes;
        responseNo.text = no;
        response.SetActive(true);
    }
    public void Yes () {
        // Sets the Lua variable "yes" for the conversation to read. Responded then waits 1 second
        // before advancing, re-enabling continue and hiding the choice panel.
        DialogueLua.SetVariable("yes", true);
        StartCoroutine(Responded());
    }
    public void No () {
        DialogueLua.SetVariable("yes", false);
        StartCoroutine(Responded());
    }
    public void DestroyBgm () {
        try {
            CutsceneBGM.instance.Delete();
        } catch { }
    }
    IEnumerator Responded () {
        yield return new WaitForSeconds(1f);
        OnContinue();
        EnableContinue();
        response.SetActive(false);
    }
    public void ShakeH () {
        // Punches the portrait 0.2 units along X over 1 second.
        iTween.PunchPosition(portrait.gameObject, iTween.Hash("x", 0.2f, "time", 1));
    }

    // Unused dialogue UI void
    public void ShowResponses (Subtitle subtitle, Response[] responses, float timeout) { }
    /// <summary>
    /// These interface members are empty. Yes/no choices go through SetResponse, Yes and No.
    /// </summary>
    public void HideResponses () { }
    public void ShowQTEIndicator (int index) { }
    public void HideQTEIndicator (int index) { }
    public void ShowAlert (string message, float duration) { }
    public void HideAlert () { }

}
