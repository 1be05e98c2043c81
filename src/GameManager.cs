/*
 * Runs one combat scene. On load it reads purchase and boost flags from PlayerPrefs, then either
 * takes the stat block for the current difficulty on a normal stage or links to the endless
 * fortress. It spawns the chosen hero and an optional pet at the first spawn point. During play it
 * keeps the stage clock, pause, time scale and fury HUD, and it adds up the kills, exp and gold
 * that other scripts report through its public methods. Clears, failure and abandon all lead to
 * StageEndSeq, SetValues or EF_QuitSeq, which show results, save through SaveCombatData and load
 * another scene. The win and lose flags guard each other, so whichever is set first decides the
 * outcome.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// PLAYING is the only state in which the stage clock advances. HOLD makes the pet ult button
/// ignore presses, and it is set by pausing, by interactions and by every scene-leaving coroutine.
/// </summary>
public enum GAME_STATE
{
    HOLD, PLAYING, CLEAR, OVER,
    PLAYING_PET_ULT
}

public enum SUPPORT_BUFF {
    none, move_speed, attack_speed, defense
}

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other objects can reach the manager once this scene object has woken.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// For a normal stage these are copied from the difficulty's BaseStats in StageStart. In the
    /// endless fortress StageStart leaves them untouched.
    /// </summary>
    [HideInInspector]
    public int averageLevel;
    [HideInInspector]
    public int averageDmg;
    [HideInInspector]
    public int averageHp;
    [HideInInspector]
    public int averageDef;
    [HideInInspector]
    public int averageExp;
    [HideInInspector]
    public int averageGold;

    /// <summary>
    /// Set in Awake. premium, doubleLoot and moreExp each add a buff notification next to a HUD bar
    /// in StageStart.
    /// </summary>
    [HideInInspector]
    public bool premium = false;
    [HideInInspector]
    public bool doubleLoot = false;
    [HideInInspector]
    public bool moreExp = false;
    [HideInInspector]
    public bool dailyBoost = false;

    [Header("Character Prefab")]
    public GameObject alaster;
    public GameObject edna;
    public GameObject louisa;
    public GameObject soul;
    public Texture2D face_alaster;
    public Texture2D face_edna;
    public Texture2D face_louisa;
    public Texture2D face_soul;
    private GameObject activeCharacter;
    [HideInInspector]
    public PlayerStatus activeChr;
    [Header("Pets")]
    public GameObject pet_Fox;
    public GameObject pet_Golem;
    public GameObject pet_Fairy;
    public VCButtonBase pet_ult_btn;
    private GameObject activePetGO;
    [HideInInspector]
    public PetStatus activePet;
    private SkillButton sbPet;

    [Header("Combat GUI")]
    
    public UILabel playerLevel;
    public Transform playerHpBar;
    public Transform playerExpBar;
    public Transform playerMpBar;
    public Transform furyBar;
    public UITexture portraitTex;
    public GameObject ednaControlUI;
    public GameObject alasterControlUI;
    public GameObject louisaControlUI;
    public GameObject soulControlUI;
    public GameObject soulBeads;
    public GameObject fixedDpad;
    public GameObject dynamicDpad;
    public GameObject bossHpBar;
    public UILabel waveText;
    public ConsumableGUIButton consumeA;
    public ConsumableGUIButton consumeB;

    [Header("Fury System")]
    public GameObject furyReady;
    public GameObject furyGlow;
    public GameObject furyAura;
    public GameObject furyAuraSoul;
    public TweenColor furyTweenColor;

    [Header("Misc")]
    public Animator hitFx;
    public Animator screenFade;
    public Animator blink;
    public GameObject stageClear;
    public TweenScale clearBg;

    public Material hitMat;
    public Material readyMat;

    public GameObject chest;

    public AudioClip bossTheme;

    [HideInInspector]
    public UILabel bossNameLabel;
    private string selected;
    private string selectedPet;
    private bool fixedPad;

    /// <summary>
    /// Seconds of unscaled time spent in PLAYING since the hero spawned. Snapshots of it become
    /// clearTime.
    /// </summary>
    public float timeLoaded;
    private float expEarned = 0;
    private int goldEarned = 0;
    private int killCount = 0, bossKill = 0;

    [Header("Stage Result")]
    public AudioClip clearSfx;
    public TweenAlpha m_result;
    public GameObject pauseBtn;
    private GameObject result_victory;
    private GameObject result_defeat;
    private UILabel m_kill;
    private UILabel m_exp;
    private UILabel m_gold;
    private UILabel m_time;

    private GameObject m_menu;
    private GameObject m_retry;
    private GameObject m_next;
    private GameObject m_bonus;
    private AudioSource countAudio;
    /// <summary>
    /// The last whole number each result counter displayed. The Update* callbacks compare against
    /// it so the tick sound plays only when the shown number changes.
    /// </summary>
    private int pstage, pkill, pexp, pgold, ptime;
    /// <summary>
    /// win and lose are never cleared in this class. Once either is true, pausing, the boss theme
    /// and a second ending sequence are all blocked.
    /// </summary>
    [HideInInspector]
    public bool win, lose;
    [HideInInspector]
    public string lang;
    [HideInInspector]
    public bool lowPower;
    [HideInInspector]
    public bool disablePhysx;

    public Transform pauseMenu;
    private Transform abandonLabel;
    private Transform confirmLabel;
    private bool abandon;
    private bool isPaused;

    /// <summary>
    /// False while a non-interruptible time scale set through SetTimeScale is in force.
    /// </summary>
    private bool m_interruptible = true;

    /// <summary>
    /// Read once in Start. When it equals the stage index just cleared, that clear was the furthest
    /// stage reached, which affects the epilog key and the result buttons.
    /// </summary>
    private int currentStageProgress;
    [HideInInspector]
    public GAME_STATE state = GAME_STATE.HOLD;
    [HideInInspector]
    public SUPPORT_BUFF supportBuff = SUPPORT_BUFF.none;
    private StageData stage;
    private RoomManager room;
    private EndlessFortress ef;

    /// <summary>
    /// The scale for normal play, so the game runs 1.2 times faster than real time. Resume,
    /// NormalizeTime, Abandon and the first StageStart restore it.
    /// </summary>
    [HideInInspector]
    public float baseTimeScale = 1.2f;

    private GameObject fury;
    private bool isFuryReady;
    private int clearedStageIndex;

    public GameObject dieFx;
    /// <summary>
    /// resultDone marks the result screen as finished or skipped. enableSkip lets a mouse click in
    /// Update skip the result animation.
    /// </summary>
    private bool resultDone;
    private bool enableSkip;
    private bool canPause = true;
    private float clearTime;

    private float EL_conversion;
    /// <summary>
    /// Lets only the first EndInteraction start enemy spawning.
    /// </summary>
    private bool enemySpawned = false;

    /// <summary>
    /// Awake runs before Start, so the boost flags are ready when StageStart reads them.
    /// </summary>
    void Awake()
    {
        instance = this;
        // The fade trigger fires on every scene load, so each level opens with a fade-in.
        screenFade.SetTrigger("fadein");
        abandonLabel = pauseMenu.Find("BtnExit/Label");
        confirmLabel = pauseMenu.Find("BtnExit/confirm");

        bossNameLabel = bossHpBar.transform.FindChild("Label").GetComponent<UILabel>();

        premium = PlayerPrefs.GetInt("premium") == 1 ? true : false;
        // One quota point is used up on each load of a combat scene. Stored 1 becomes 0 and grants
        // the boost; stored 0 becomes -1 and does not. Without the key, dailyBoost stays false.
        if (PlayerPrefs.HasKey("dailyBoosterQuota")) {
            int stock = PlayerPrefs.GetInt("dailyBoosterQuota");
            stock--;
            PlayerPrefs.SetInt("dailyBoosterQuota", stock);
            dailyBoost = stock >= 0;
        }

        lowPower = PlayerPrefs.GetInt("lowpower") == 1;

        // A purchased flag takes priority. Only when it is off does an active timed buff from
        // TimedBuff turn the bonus on.
        doubleLoot = PlayerPrefs.GetInt("double_loot") == 1 ? true : false;
        if (!doubleLoot) {
            doubleLoot = TimedBuff.instance.lootActive;
        }
        moreExp = PlayerPrefs.GetInt("more_exp") == 1 ? true : false;
        if (!moreExp) {
            moreExp = TimedBuff.instance.expActive;
        }
    }
    /// <summary>
    /// Puts the inventory into combat mode; SaveCombatData switches it back. Also records the
    /// current progress before StageStart compares against it.
    /// </summary>
    void Start() {
        InventoryManager.instance.SetCombat(true);
        GameDataManager.instance.conversation.GameScene(true);

        currentStageProgress = GameDataManager.instance.GetStageProgress();
        StageStart();
     }

    void Update()
    {
        // The stage clock counts unscaled time only while the stage is played (PLAYING); it is reset
        // to zero when the hero first spawns and is read as the clear time.
        if (state == GAME_STATE.PLAYING) {
            timeLoaded += Time.unscaledDeltaTime;
        }

        // A click only skips once SetValues has set enableSkip.
        if (Input.GetMouseButtonDown(0) && enableSkip) {
            SkipResult();
        }

        // Escape toggles pause, unless PauseButtonState has disabled pausing.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (!canPause) return;
            if (isPaused) Resume();
            else Pause();
        }
        // F12 sets the game to triple speed. F11 restores the base scale.
        if (Input.GetKeyDown(KeyCode.F12)) {
            Time.timeScale = 3;
        } else if (Input.GetKeyDown(KeyCode.F11)) {
            Time.timeScale = baseTimeScale;
        }
    }

    /// <summary>
    /// Public and re-runnable. If ActivePlayer already exists, it only re-enables movement and
    /// refreshes health instead of spawning again. The buff notifications are created again on
    /// every call.
    /// </summary>
    public void StageStart() {
        room = RoomManager.instance;
        if (!room.isEndlessFortress) {
            stage = StageData.instance;
            // A difficulty outside the four cases keeps this freshly constructed value.
            StageData.BaseStats bs = new StageData.BaseStats();
            switch (DifficultyManager.instance.difficulty) {
                case Difficulty.normal:
                    bs = stage.normal;
                    break;
                case Difficulty.hard:
                    bs = stage.hard;
                    break;
                case Difficulty.hell:
                    bs = stage.hell;
                    break;
                case Difficulty.abyss:
                    bs = stage.abyss;
                    break;
            }

            averageLevel = bs.level;
            averageDmg = bs.dmg;
            averageHp = bs.hp;
            averageDef = bs.def;
            averageExp = bs.exp;
            averageGold = bs.gold;

            if (room.isTutorial) {
                disablePhysx = true;
            }
        } else {
            ef = EndlessFortress.instance;
        }
        
        // No active player means this is the first start, so it resets the clock, reads hero, pet
        // and pad choices, and spawns.
        if (ActivePlayer.instance) {
            ActivePlayer.instance.GetComponent<PlayerStatus>().EnableMove();
            ActivePlayer.instance.GetComponent<PlayerHealth>().Refresh();
        } else {
            Time.timeScale = baseTimeScale;
            if (PlayTimeCounter.instance != null) {
                PlayTimeCounter.instance.isPlaying = true;
            }
            timeLoaded = 0;

            selected = PlayerPrefs.GetString("selected");
            selectedPet = PlayerPrefs.GetString("selectedPet");
            // Players without a saved choice get the fixed d-pad.
            if (!PlayerPrefs.HasKey("fixedpad")) PlayerPrefs.SetInt("fixedpad", 1);
            fixedPad = PlayerPrefs.GetInt("fixedpad") == 1;

            if (!room.isEndlessFortress) {
                // A normal stage spawns at the first room's spawn point; the fortress spawns at
                // its centre.
                Spawn(stage.roomData[0].playerSpawn);
            } else {
                Spawn(ef.center);
            }

            // If a conversation is running, state stays at its HOLD default until something such
            // as EndInteraction sets PLAYING.
            if (!GameDataManager.instance.IsConversationRunning()) {
                state = GAME_STATE.PLAYING;
            }
        }

        if (premium) {
            BuffNotif.instance.CreateNotif(playerHpBar, "buff_vip");
        }
        if (doubleLoot) {
            BuffNotif.instance.CreateNotif(playerExpBar, "buff_loot");
        }
        if (moreExp) {
            BuffNotif.instance.CreateNotif(playerMpBar, "buff_exp");
        }
    }

    /// <summary>
    /// Any name other than edna, louisa or soul, compared case-insensitively, gets Alaster. Each
    /// branch enables one control set and hides the others. soulBeads is only ever switched on
    /// here, never off.
    /// </summary>
    public void Spawn(Transform spawnPoint)
    {
        switch (selected.ToLower())
        {
            case "edna":
                activeCharacter = Instantiate(edna, spawnPoint.position, spawnPoint.rotation);
                alasterControlUI.SetActive(false);
                louisaControlUI.SetActive(false);
                soulControlUI.SetActive(false);
                ednaControlUI.SetActive(true);
                portraitTex.mainTexture = face_edna;
                break;
            case "louisa":
                activeCharacter = Instantiate(louisa, spawnPoint.position, spawnPoint.rotation);
                louisaControlUI.SetActive(true);
                alasterControlUI.SetActive(false);
                ednaControlUI.SetActive(false);
                soulControlUI.SetActive(false);
                portraitTex.mainTexture = face_louisa;
                break;
            case "soul":
                activeCharacter = Instantiate(soul, spawnPoint.position, spawnPoint.rotation);
                soulControlUI.SetActive(true);
                soulBeads.SetActive(true);
                alasterControlUI.SetActive(false);
                ednaControlUI.SetActive(false);
                louisaControlUI.SetActive(false);
                portraitTex.mainTexture = face_soul;
                break;
            default:
                activeCharacter = Instantiate(alaster, spawnPoint.position, spawnPoint.rotation);
                ednaControlUI.SetActive(false);
                louisaControlUI.SetActive(false);
                alasterControlUI.SetActive(true);
                soulControlUI.SetActive(false);
                portraitTex.mainTexture = face_alaster;
                break;
        }

        // activeChr comes from the freshly spawned object, while the fury methods reach the hero
        // through ActivePlayer.instance.
        activeChr = activeCharacter.GetComponent<PlayerStatus>();

        if (!String.IsNullOrEmpty(selectedPet)) {
            // The pet appears 2 units back on both world x and z from the hero. Unlike the hero
            // switch, the pet names below are matched case-sensitively.
            Vector3 spawnPosition = activeChr.transform.position - new Vector3(2, 0, 2);

            pet_ult_btn.gameObject.SetActive(true);
            pet_ult_btn.OnPress = BtnPetUltPressed;
            sbPet = pet_ult_btn.GetComponent<SkillButton>();
            // The pressed and released sprites of the ult button are given the same pet icon.
            UISprite img_up = pet_ult_btn.transform.Find("Attack(up)").GetComponent<UISprite>();
            UISprite img_dn = img_up.transform.Find("Attack(down)").GetComponent<UISprite>();

            switch (selectedPet) {
                case "fox":
                    activePetGO = Instantiate(pet_Fox, spawnPosition, Quaternion.identity);
                    img_dn.spriteName = img_up.spriteName = "Pet_Fox";
                    break;
                case "golem":
                    activePetGO = Instantiate(pet_Golem, spawnPosition, Quaternion.identity);
                    img_dn.spriteName = img_up.spriteName = "Pet_Golem";
                    break;
                case "fairy":
                    activePetGO = Instantiate(pet_Fairy, spawnPosition, Quaternion.identity);
                    img_dn.spriteName = img_up.spriteName = "Pet_Fairy";
                    break;
                // An unknown pet name hides the ult button and spawns no pet, as with no pet.
                default:
                    pet_ult_btn.gameObject.SetActive(false);
                    break;
            }
            // Stays null when the name was unknown, so no pet status or cooldown is set up.
            if (activePetGO) {
                activePet = activePetGO.GetComponent<PetStatus>();
                activePet.InitStatus(activeChr);
                StartCoroutine(InitPreparedUlt());
            }
        } else {
            activePet = null;
            pet_ult_btn.gameObject.SetActive(false);
        }

        // If either path is missing, the lookup throws and the exception is swallowed, leaving
        // whatever the button fields already held. If only B is missing, A is still updated.
        try {
            consumeA = transform.Find("UI Root/GUI mid/Control GUI/BtnConsumeA").GetComponent<ConsumableGUIButton>();
            consumeB = consumeA.transform.parent.Find("BtnConsumeB").GetComponent<ConsumableGUIButton>();
        } catch {
        }

        if (fixedPad) {
            fixedDpad.SetActive(true);
        } else {
            dynamicDpad.SetActive(true);
        }
    }

    /// <summary>
    /// Waits until the end of the frame before touching the button. It then starts a full cooldown
    /// and takes off level/10 of it. With ult_cd 30 at level 4, 12 s come off, leaving 18 s. At
    /// level 10 the reduction equals the whole cooldown.
    /// </summary>
    IEnumerator InitPreparedUlt() {
        yield return new WaitForEndOfFrame();
        sbPet.SetCooldown(activePet.ult_cd);
        sbPet.ReduceCooldown((activePet.level / 10f) * activePet.ult_cd);
    }

    /// <summary>
    /// Presses are ignored in HOLD. If the cooldown is still running, the remaining time pops up
    /// over the pet instead of firing.
    /// </summary>
    private void BtnPetUltPressed(VCButtonBase buttonBase) {
        if (state == GAME_STATE.HOLD) {
            return;
        }
        if (!sbPet.IsReady()) {
            HudManager.instance.PopCooldown(activePet.transform, 3f, sbPet.remainingTime);
            return;
        }
        activePet.CommenceUlt();
    }
    /// <summary>
    /// CommenceUlt doesn't restart the cooldown; this call does it separately.
    /// </summary>
    public void UltSuccess() {
        sbPet.SetCooldown(activePet.ult_cd);
    }
    public void ReloadScene()
    {
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Does nothing once the stage is won or lost. A time scale of 0 freezes scaled waits in
    /// coroutines, and HOLD stops the stage clock.
    /// </summary>
    public void Pause() {
        if (win || lose) return;
        isPaused = true;
        pauseMenu.gameObject.SetActive(true);
        if (RoomManager.instance.isTutorial) {
            pauseMenu.Find("BtnExit").gameObject.SetActive(false);
        }
        Time.timeScale = 0;
        state = GAME_STATE.HOLD;
    }
    /// <summary>
    /// Also puts the exit button back into its unconfirmed state, so a half-confirmed abandon
    /// doesn't carry over to the next pause.
    /// </summary>
    public void Resume() {
        isPaused = false;
        pauseMenu.gameObject.SetActive(false);
        Time.timeScale = baseTimeScale;
        state = GAME_STATE.PLAYING;
        abandon = false;
        abandonLabel.gameObject.SetActive(true);
        confirmLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes two presses: the first swaps the exit label for the confirmation label, the second
    /// acts. On a normal stage it records a failure and sets lose, then shows results unless the
    /// stage was already won. In the fortress it fetches the run's result and quits.
    /// </summary>
    public void Abandon() {
        if (!abandon) {
            abandon = true;
            abandonLabel.gameObject.SetActive(false);
            confirmLabel.gameObject.SetActive(true);
        } else {
            if (!room.isEndlessFortress) {
                GameDataManager.instance.StageFail();

                pauseMenu.gameObject.SetActive(false);
                Time.timeScale = baseTimeScale;

                clearTime = timeLoaded;
                lose = true;
                if (!win) {
                    StartCoroutine(SetValues());
                }
            } else {
                pauseMenu.gameObject.SetActive(false);
                Time.timeScale = baseTimeScale;
                room.fort.GetResult();
                StartCoroutine(EF_QuitSeq());
            }
        }
    }

    public void GoToMapSelect() {
        StartCoroutine(QuitSeq());
    }
    /// <summary>
    /// The ready flag gates TriggerActivation. The glow, the label and the colour tween signal
    /// readiness on the HUD.
    /// </summary>
    public void FuryReady() {
        isFuryReady = true;
        furyGlow.SetActive(true);
        furyReady.SetActive(true);
        furyTweenColor.enabled = true;
    }
    public void TriggerActivation() {
        if (isFuryReady) {
            ActivePlayer.instance.GetComponent<PlayerStatus>().TriggerActivation();
        }
    }
    /// <summary>
    /// The aura prefab depends on the hero: Soul gets its own. The instance follows the hero just
    /// above the ground.
    /// </summary>
    public void ActivateFury() {
        furyReady.SetActive(false);
        ActivePlayer.instance.GetComponent<PlayerStatus>().ActivateFury();
        GameObject go;
        if (ActivePlayer.instance.GetComponent<PlayerStatus>().character == Character.Soul) {
            go = furyAuraSoul;
        } else {
            go = furyAura;
        }
        fury = Instantiate(go, Vector3.zero, go.transform.rotation);
        fury.GetComponent<FollowObject>().SetTarget(ActivePlayer.instance.transform, Vector3.up * 0.01f);
    }
    /// <summary>
    /// Detaches the aura from the hero without destroying it, and returns the fury sprite to red
    /// with its tween stopped.
    /// </summary>
    public void DeactivateFury() {
        furyGlow.SetActive(false);
        furyTweenColor.enabled = false;
        furyTweenColor.GetComponent<UISprite>().color = Color.red;
        fury.GetComponent<FollowObject>().SetTarget(null, Vector3.up * 0.01f);
    }
    public void UnreadyFury() {
        isFuryReady = false;
    }

    public void BerserkStart()
    {
    }

    public void BerserkEnd()
    {
    }


    public void GetHit() {
        CamShaker.instance.HitShake();
        hitFx.SetTrigger("hit");
    }
    /// <summary>
    /// The clear banner only plays if the stage hasn't already been lost.
    /// </summary>
    public void RoomClear() {
        waveText.text = string.Empty;
        if (blink) {
            blink.gameObject.SetActive(true);
            blink.SetTrigger("blink");
        }
        GetComponent<AudioSource>().PlayOneShot(clearSfx);

        RoomManager.instance.RoomCleared();

        if (!lose) {
            StartCoroutine(RoomClearSeq());
        }
    }
    /// <summary>
    /// On a normal stage, a clear after a loss only removes the epilog key, because the loss
    /// already owns the result screen. In the fortress a stage clear is handled as a floor clear.
    /// </summary>
    public void StageClear() {
        if (!RoomManager.instance.isEndlessFortress) {
            win = true;
            
            if (!lose) {
                SendClearData();
                StartCoroutine(StageEndSeq());
            } else {
                PlayerPrefs.DeleteKey("stageEpilog");
            }
        } else {
            blink.gameObject.SetActive(true);
            blink.SetTrigger("blink");
            GetComponent<AudioSource>().PlayOneShot(clearSfx);
            StartCoroutine(RoomClearSeq());
            room.EndlessFortressRoomClear();
        }
    }
    /// <summary>
    /// A failure after a win is recorded in lose but starts no second ending.
    /// </summary>
    public void StageFailed() {
        lose = true;
        if (!win) {
            StartCoroutine(StageEndSeq());
        }
    }
    /// <summary>
    /// Every object tagged Enemy is expected to carry EnemyHealth.
    /// </summary>
    public void KillAllEnemy() {
        GameObject[] enemyList = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject go in enemyList) {
            go.GetComponent<EnemyHealth>().Die();
        }
    }

    /// <summary>
    /// Snapshots the clock as clearTime before reporting. The epilog key is set only when this
    /// clear is the furthest stage and the stage has a clear dialog. Its value is the room's suffix
    /// plus the scene name.
    /// </summary>
    private void SendClearData() {
        clearTime = timeLoaded;
        // SEND MAP Clear DATA
        clearedStageIndex = stage.stageIndex;

        // set into current progress
        if (currentStageProgress == clearedStageIndex && stage.hasClearDialog) {
            PlayerPrefs.SetString("stageEpilog", room.clearDialogSuffix + Application.loadedLevelName);
        } else {
            PlayerPrefs.DeleteKey("stageEpilog");
        }
        
        GameDataManager.instance.StageClear(clearedStageIndex, DifficultyManager.instance.difficulty, clearTime, RoomManager.instance.isTutorial, RoomManager.instance.isBossRush);
    }

    /// <summary>
    /// stageClear needs at least two TweenPosition components: the first slides the banner in and
    /// the second slides it out. The start position and both tweens are reset at the end so the
    /// banner can run again, about 2.7 s of scaled time later.
    /// </summary>
    IEnumerator RoomClearSeq() {
        TweenPosition[] tweens = stageClear.GetComponents<TweenPosition>();
        TweenPosition tw1 = tweens[0];
        TweenPosition tw2 = tweens[1];

        Vector3 clearOriginalPos = stageClear.transform.position;
        stageClear.SetActive(true);
        tw1.PlayForward();
        clearBg.PlayForward();
        yield return new WaitForSeconds(0.2f);
        blink.gameObject.SetActive(false);
        yield return new WaitForSeconds(2f);
        tw2.PlayForward();
        clearBg.PlayReverse();
        yield return new WaitForSeconds(0.5f);
        stageClear.transform.position = clearOriginalPos;
        tw2.ResetToBeginning();
        tw1.ResetToBeginning();
    }
    /// <summary>
    /// Sends the kill and boss counts first, so kills reported later go through Kill one at a time.
    /// With neither flag set, as when called through ReturnMenu before an outcome, only the counts
    /// are sent.
    /// </summary>
    IEnumerator StageEndSeq() {
        GameDataManager.instance.DemonSlain(killCount);
        GameDataManager.instance.BossSlain(bossKill);

        if (win) {
            yield return new WaitForSeconds(4f);
            StartCoroutine(RoomClearSeq());
            yield return new WaitForSeconds(1.5f);
            // If the clear conversation starts, the sequence waits for state to leave HOLD before
            // the clear is reported and results are shown.
            if (GameConversationListener.instance.end) {
                yield return new WaitForSeconds(1f);
                GameConversationListener.instance.StageCleared();

                while (state == GAME_STATE.HOLD) {
                    yield return null;
                }
            }

            GameDataManager.instance.StageClear();
            StartCoroutine(SetValues());
        } else {
            if (lose) {
                if (!room.isEndlessFortress) {
                    clearTime = timeLoaded;

                    yield return new WaitForSeconds(4f);
                    GameDataManager.instance.StageFail();
                    StartCoroutine(SetValues());
                } else {
                    room.fort.GetResult();
                    StartCoroutine(EF_QuitSeq());
                }
            }
        }
    }
    /// <summary>
    /// Saves stageId and names menu as the destination in loadLevel before loading the scene named
    /// load.
    /// </summary>
    IEnumerator QuitSeq() {
        activeChr.GetComponent<PlayerHealth>().Refresh();

        state = GAME_STATE.HOLD;
        screenFade.SetTrigger("fadeout");
        GameDataManager.instance.conversation.GameScene(false);
        PlayerPrefs.SetInt("stageId", stage.stageIndex);
        yield return new WaitForSeconds(1f);
        PlayerPrefs.SetString("loadLevel", "menu");
        Application.LoadLevel("load");
    }
    /// <summary>
    /// Marks tutorials done by scene name. Specific progress and scene-name checks then rewrite
    /// progress and stageId before the next stage is named as the destination.
    /// </summary>
    IEnumerator NextStageSeq() {
        if (Application.loadedLevelName == "1-0-2") {
            GameDataManager.instance.LoadEdnaData().SetTutorialDone();
        }
        if (Application.loadedLevelName == "1-0-3") {
            GameDataManager.instance.LoadAlasterData().SetTutorialDone();
        }

        state = GAME_STATE.HOLD;
        screenFade.SetTrigger("fadeout");
        GameDataManager.instance.conversation.GameScene(false);
        PlayerPrefs.SetInt("stageId", stage.stageIndex);
        if (currentStageProgress == 43) {
            PlayerPrefs.SetInt("gameclear", 1);
            GameDataManager.instance.SetStageProgress(44);
        }
        if (Application.loadedLevelName == "3-0") {
            GameDataManager.instance.SetStageProgress(24);
            PlayerPrefs.SetInt("stageId", 22);
        }

        yield return new WaitForSeconds(1f);
        PlayerPrefs.SetString("loadLevel", RoomManager.instance.nextStageId);
        Application.LoadLevel("load");
    }
    /// <summary>
    /// The destination is the current scene, so the stage restarts through the load scene.
    /// </summary>
    IEnumerator RetrySeq() {
        activeChr.GetComponent<PlayerHealth>().Refresh();

        state = GAME_STATE.HOLD;
        screenFade.SetTrigger("fadeout");
        GameDataManager.instance.conversation.GameScene(false);
        yield return new WaitForSeconds(1f);

        PlayerPrefs.SetString("loadLevel", Application.loadedLevelName);
        Application.LoadLevel("load");
    }
    /// <summary>
    /// Loads the next stage directly, without the load scene or the loadLevel key.
    /// </summary>
    IEnumerator NextNoLoading() {
        if (Application.loadedLevelName == "1-0-3") {
            GameDataManager.instance.LoadAlasterData().SetTutorialDone();
        }
        state = GAME_STATE.HOLD;
        screenFade.SetTrigger("fadeout");
        GameDataManager.instance.conversation.GameScene(false);
        PlayerPrefs.SetInt("stageId", stage.stageIndex);
        yield return new WaitForSeconds(1f);
        Application.LoadLevel(RoomManager.instance.nextStageId);
    }
    public void ReturnToMenu() {
        StartCoroutine(StageEndSeq());
    }

    // Change to next room
    public void GoToNextRoom() {
        if (!room.isEndlessFortress) {
            StartCoroutine(NextRoomSeq());
        } else {
            PlayEFFloorTransition();
        }
    }
    /// <summary>
    /// The room index is advanced before the new spawn point is read, so the hero is placed in the
    /// room it is entering. Both waits use scaled time.
    /// </summary>
    IEnumerator NextRoomSeq() {
        screenFade.SetTrigger("fadeout");

        yield return new WaitForSeconds(0.5f);

        room.GoToNextRoom();

        Transform spawnPoint = stage.roomData[room.currentRoom].playerSpawn;
        ActivePlayer.instance.transform.position = spawnPoint.position;
        ActivePlayer.instance.transform.rotation = spawnPoint.rotation;

        yield return new WaitForSeconds(1f);

        screenFade.SetTrigger("fadein");

        SpawnChest();
    }

    void SpawnChest() {

    }

    /// <summary>
    /// The boss music is skipped once the outcome is decided.
    /// </summary>
    public void SetBossTheme() {
        if (!win && !lose) {
            MainCamSound.instance.ChangeBgm(bossTheme);
        }
    }
    /// <summary>
    /// current is zero-based: current 0 and max 3 display "Wave 1/3".
    /// </summary>
    public void SetWaveTxt(int current, int max) {
        if (waveText) {
            waveText.text = "Wave " + (current + 1) + "/" + max;
        }
    }
    public void SetTopTxt(string s) {
        if (waveText) {
            waveText.text = s;
        }
    }

    public void PlayEFFloorTransition() {
        StartCoroutine(EF_NextFloorTransition());
    }
    /// <summary>
    /// The same fade-move-fade as NextRoomSeq, but the hero is always placed at the fortress
    /// centre.
    /// </summary>
    IEnumerator EF_NextFloorTransition() {
        screenFade.SetTrigger("fadeout");
        yield return new WaitForSeconds(0.5f);
        room.GoToNextRoom();  // next floor

        Transform spawnPoint = room.fort.center;
        ActivePlayer.instance.transform.position = spawnPoint.position;
        ActivePlayer.instance.transform.rotation = spawnPoint.rotation;

        yield return new WaitForSeconds(1f);
        screenFade.SetTrigger("fadein");
    }
    /// <summary>
    /// Saves before the 3 s hold, so progress is committed even if the scene changes during the
    /// wait.
    /// </summary>
    IEnumerator EF_QuitSeq() {
        SaveCombatData();

        state = GAME_STATE.HOLD;
        yield return new WaitForSeconds(3f);
        activeChr.GetComponent<PlayerHealth>().Refresh();

        screenFade.SetTrigger("fadeout");
        GameDataManager.instance.conversation.GameScene(false);
        yield return new WaitForSeconds(1f);
        PlayerPrefs.SetString("loadLevel", "menu");
        Application.LoadLevel("load");
    }

    /// <summary>
    /// A non-interruptible scale locks out interruptible requests until ReturnTime or
    /// NormalizeTime. For example, after SetTimeScale(0.3, false), a later SetTimeScale(1, true) is
    /// dropped and 0.3 stays, while another non-interruptible call still overwrites it.
    /// </summary>
    public void SetTimeScale(float scale, bool interruptible) {
        if (m_interruptible) {
            Time.timeScale = scale;
            m_interruptible = interruptible;
        } else {
            if (interruptible) {
                return;
            } else {
                Time.timeScale = scale;
                m_interruptible = false;
            }
        }
    }
    /// <summary>
    /// Only lifts the lock; the current scale stays until someone sets it.
    /// </summary>
    public void ReturnTime() {
        m_interruptible = true;
    }
    public void NormalizeTime() {
        m_interruptible = true;
        Time.timeScale = baseTimeScale;
    }

    /// <summary>
    /// Also decides whether Escape can pause, through canPause.
    /// </summary>
    public void PauseButtonState(bool state) {
        pauseBtn.SetActive(state);
        canPause = state;
    }

    /// <summary>
    /// Exp builds up as a float and is cut to an int for display.
    /// </summary>
    public void GetExp(float amount) {
        expEarned += amount;
    }
    public void GetGold(int amount) {
        goldEarned += amount;
    }
    public void Kill(Transform src) {
        ++killCount;
        // A kill counts as its body goes, 2 s after the death; one after StageEndSeq sent the kills is sent alone.
        if (win || lose) GameDataManager.instance.DemonSlain(1);
        if (dieFx) {
            Instantiate(dieFx, src.position + Vector3.up * 1.5f, dieFx.transform.rotation);
        }
    }
    public void BossKill() {
        ++bossKill;
    }

    // --------------------------- RESULT
    IEnumerator SetValues() {
        m_result.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        m_result.PlayForward();
        countAudio = m_result.GetComponent<AudioSource>();

        result_victory = m_result.transform.Find("win").gameObject;
        result_defeat = m_result.transform.Find("lose").gameObject;
        m_kill = m_result.transform.Find("kill/val").GetComponent<UILabel>();
        m_exp = m_result.transform.Find("exp/val").GetComponent<UILabel>();
        m_gold = m_result.transform.Find("gold/val").GetComponent<UILabel>();
        m_time = m_result.transform.Find("time/val").GetComponent<UILabel>();

        m_menu = m_result.transform.Find("menu").gameObject;
        m_retry = m_menu.transform.Find("double").gameObject;
        m_next = m_result.transform.Find("next").gameObject;
        m_bonus = m_result.transform.Find("bonus").gameObject;

        if (lose)
        {
            result_victory.SetActive(false);
        }
        if (win) {
            result_defeat.SetActive(false);
        }

        enableSkip = true;
        if (!resultDone) m_time.gameObject.SetActive(true);
        iTween.ValueTo(gameObject,
            iTween.Hash("from", 0, "to", clearTime, "time", 1.5f, "onupdate", "UpdateTime"));
        yield return new WaitForSeconds(2f);
        if (killCount > 0 && !resultDone) {
            m_kill.gameObject.SetActive(true);
            iTween.ValueTo(gameObject,
            iTween.Hash("from", 0, "to", killCount, "time", 1, "onupdate", "UpdateKill"));
            yield return new WaitForSeconds(1);
        }
        if (Mathf.FloorToInt(expEarned) > 0 && !resultDone) {
            m_exp.gameObject.SetActive(true);
            iTween.ValueTo(gameObject,
            iTween.Hash("from", 0, "to", (int)expEarned, "time", 1, "onupdate", "UpdateExp"));
            yield return new WaitForSeconds(1);
        }
        if (goldEarned > 0 && !resultDone) {
            m_gold.gameObject.SetActive(true);
            iTween.ValueTo(gameObject,
            iTween.Hash("from", 0, "to", goldEarned, "time", 1, "onupdate", "UpdateGold"));
            yield return new WaitForSeconds(1);
        }

        if (!resultDone) ShowBonusGold();

        if (!resultDone) {
            SaveCombatData();

            // A tutorial offers only next. Otherwise next replaces menu only for a win on the
            // furthest stage with a next stage set. The overrides below are applied afterwards, so
            // they win.
            if (RoomManager.instance.isTutorial) {
                m_menu.SetActive(false);
                m_next.SetActive(true);
            } else {
                if (!string.IsNullOrEmpty(RoomManager.instance.nextStageId) && win) {
                    if (currentStageProgress == clearedStageIndex) {
                        m_menu.SetActive(false);
                        m_next.SetActive(true);
                        m_retry.SetActive(false);
                    } else {
                        m_menu.SetActive(true);
                        m_next.SetActive(false);
                    }
                } else {
                    m_menu.SetActive(true);
                    m_next.SetActive(false);
                }
            }
            // m_retry is the double child of menu, so hiding menu hides retry as well.
            if (currentStageProgress == clearedStageIndex && win)
                m_retry.SetActive(false);
            if (PlayerPrefs.GetInt("gameclear") == 1) {
                m_menu.SetActive(true);
                m_retry.SetActive(true);
                m_next.SetActive(false);
            }
            if (Application.loadedLevelName == "3-0") {
                m_menu.SetActive(false);
                m_next.SetActive(true);
                m_retry.SetActive(false);
            }
            if (room.isDailyDungeon) {
                m_retry.SetActive(false);
            }
            resultDone = true;
        }
    }
    /// <summary>
    /// Only the minutes and seconds parts are shown, so hours are dropped: 75.6 shows 01:15, and
    /// 3725 shows 02:05.
    /// </summary>
    void UpdateTime(float f) { int val = (int)f;
        if (val == ptime) return;
        ptime = val;
        TimeSpan ts = TimeSpan.FromSeconds((double)val);
        m_time.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
        countAudio.Play();
    }
    void UpdateKill(float f) { int val = (int)f; if (val == pkill) return; pkill = val;
        m_kill.text = val.ToString();
        countAudio.Play();
    }
    /// <summary>
    /// The "0,0" format groups thousands and pads to two digits: 1234 shows 1,234, and 5 shows 05.
    /// </summary>
    void UpdateExp(float f) { int val = (int)f; if (val == pexp) return; pexp = val;
        m_exp.text = string.Format("{0:0,0}", val);
        countAudio.Play();
    }
    void UpdateGold(float f) { int val = (int)f; if (val == pgold) return; pgold = val;
        m_gold.text = string.Format("{0:0,0}", val);
        countAudio.Play();
    }
    /// <summary>
    /// Runs only once. It puts every final value in place at once, then repeats the save and the
    /// button logic from the end of SetValues, so a change to one should be matched in the other.
    /// </summary>
    public void SkipResult() {
        if (resultDone) return;
        resultDone = true;

        StopCoroutine(SetValues());

        iTween.Stop(gameObject);

        TimeSpan ts = TimeSpan.FromSeconds(clearTime);
        m_time.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
        m_kill.text = killCount.ToString();
        m_exp.text = string.Format("{0:0,0}", (int)expEarned);
        m_gold.text = string.Format("{0:0,0}", goldEarned);

        ShowBonusGold();

        SaveCombatData();

        if (RoomManager.instance.isTutorial) {
            m_menu.SetActive(false);
            m_next.SetActive(true);
        } else {
            if (!string.IsNullOrEmpty(RoomManager.instance.nextStageId) && win) {
                if (currentStageProgress == clearedStageIndex) {
                    m_menu.SetActive(false);
                    m_next.SetActive(true);
                    m_retry.SetActive(false);
                } else {
                    m_menu.SetActive(true);
                    m_next.SetActive(false);
                }
            } else {
                m_menu.SetActive(true);
                m_next.SetActive(false);
            }
        }

        if (currentStageProgress == clearedStageIndex && win)
            m_retry.SetActive(false);
        if (PlayerPrefs.GetInt("gameclear") == 1) {
            m_menu.SetActive(true);
            m_retry.SetActive(true);
            m_next.SetActive(false);
        }
        if (Application.loadedLevelName == "3-0") {
            m_menu.SetActive(false);
            m_next.SetActive(true);
            m_retry.SetActive(false);
        }
        if (room.isDailyDungeon) {
            m_retry.SetActive(false);
        }

        
    }
    /// <summary>
    /// Despite its name, this restarts the current stage through RetrySeq.
    /// </summary>
    public void DoubleGold() {
        StartCoroutine(RetrySeq());
    }
    public void BonusGold() {
        m_bonus.SetActive(false);
        AdManager.instance.BonusGold();
    }
    /// <summary>
    /// Adds half of the earned gold to the saved total, while the label counts up to 1.5 times the
    /// earned amount. For 101 earned, 50 is added and the label goes from 101 to 151.
    /// </summary>
    public void ApplyBonusGold() {
        GameDataManager.instance.AddGold(Mathf.FloorToInt(goldEarned * 0.5f));
        int bonus = Mathf.FloorToInt(goldEarned * 1.5f);
        iTween.ValueTo(gameObject,
                iTween.Hash("from", goldEarned, "to", bonus, "time", 1, "onupdate", "UpdateGold"));
    }

    public void GoToNextStage() {
        StartCoroutine(NextStageSeq());
    }
    public void GoToNextNoLoading() {
        StartCoroutine(NextNoLoading());
    }

    // this will commit all data. THIS SHOULD BE CALLED WHENEVER YOU FINISH COMBAT.
    private void SaveCombatData() {
        if (consumeA) consumeA.AfterClearRestock();
        if (consumeB) consumeB.AfterClearRestock();

        TimedBuff.instance.CheckBuff();

        InventoryManager.instance.SetCombat(false);
        GameDataManager.instance.SaveData();
        InventoryManager.instance.SaveInventoryData();
    }

    /// <summary>
    /// adBoxReady is set every time. The bonus offer appears only for earned gold outside tutorials
    /// and daily dungeons, and only when an ad is ready.
    /// </summary>
    private void ShowBonusGold() {
        PlayerPrefs.SetInt("adBoxReady", 1);
        if (goldEarned > 0 && !room.isTutorial && !room.isDailyDungeon && AdManager.instance.IsReady()) {
            m_bonus.SetActive(true);
        }
    }

    public void SetEnergyLeechConversion(float val) {
        EL_conversion = val;
    }
    public float GetElConversionValue() {
        return EL_conversion;
    }

    public void StartInteraction() {
        state = GAME_STATE.HOLD;
    }
    /// <summary>
    /// Always returns to PLAYING. Only the first call starts enemy spawning and tells the
    /// conversation listener that spawning began.
    /// </summary>
    public void EndInteraction() {
        state = GAME_STATE.PLAYING;
        if (!enemySpawned) {
            RoomManager.instance.StartSpawning();
            GameConversationListener.instance.SpawnBegin();
            enemySpawned = true;
        }
    }

    public void MaxFury() {
        ActivePlayer.instance.GetComponent<PlayerStatus>().MaxFury();
    }

    /// <summary>
    /// Pausing is always re-enabled, but play resumes only if no conversation is running and the
    /// stage isn't lost.
    /// </summary>
    public void BossReturnState() {
        PauseButtonState(true);
        if (GameDataManager.instance.IsConversationRunning())
            return;

        if (lose) return;

        StartCoroutine(ReturnPlayCheck());
    }
    /// <summary>
    /// Sets PLAYING again at the end of each frame for as long as something puts state back to
    /// HOLD.
    /// </summary>
    IEnumerator ReturnPlayCheck() {
        while (state == GAME_STATE.HOLD) {
            state = GAME_STATE.PLAYING;
            yield return new WaitForEndOfFrame();
        }
    }
}
