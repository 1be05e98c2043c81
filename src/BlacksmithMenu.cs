/*
 * Runs the blacksmith window as one MonoBehaviour that switches between upgrade, appraisal,
 * transcendence, dismantle, crafting and socketing modes kept in selectedMenu. The Open* button
 * handlers open the window when it is closed, find every child widget by path once, then reset all
 * inspectors and show the one for the chosen mode. Tapping a worn or carried piece calls Inspect,
 * which stores it in selected and routes it to that mode's inspector. Each action method checks
 * gold through the shared cost field, rolls the outcome and plays effects, and a delayed Done
 * method writes the result back and redraws.
 */
#region Header

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Describes all behaviors in Blacksmith Menu activities like Upgrading, Appraising, Dismantling, Crafting.
/// </summary>
public class BlacksmithMenu : MonoBehaviour
{
  #region Attributes

  #region Properties

  /// <summary>
  /// Source of the four worn pieces and of the label, save, reroll and socket helpers used for
  /// them; inventoryReference plays the same role for carried gear and materials.
  /// </summary>
  public PlayerEquip playerEquipReference;
  public InventoryGUI inventoryReference;
  /// <summary>
  /// Plays the forging sequence for upgrades, crafting and transcendence; every start call passes
  /// this menu along with the data to display.
  /// </summary>
  public Anvil       anvil;

  /// <summary>
  /// Reset to its start position on every mode switch and after a transcendence finishes.
  /// </summary>
  public UIScrollView scrollView;

  /// <summary>
  /// Confirmation prompt shown by Dismantle for epic or +5 and higher gear; ProceedDismantle and
  /// CancelDismantle hide it.
  /// </summary>
  public GameObject dismantleNotif;
  /// <summary>
  /// Confirmation prompt for dismantling every common piece; DismantleAllCommon writes the total
  /// fee into its label before showing it.
  /// </summary>
  public GameObject bulkDismantleNotif;

  /// <summary>
  /// Created by InitUniversal on the first open and used for every one-shot clip the menu plays.
  /// </summary>
  private AudioSource m_audio;
  private UILabel     windowTitle;
  /// <summary>
  /// Gold price of the pending action, written by the last upgrade, appraisal or dismantle
  /// inspection or by BlueprintSelect, and read by Upgrade, Appraise, ProceedDismantle and Craft.
  /// </summary>
  private float       cost;
  /// <summary>
  /// Unlocked appraisal price; GetAppraisalCost always applies lock surcharges to this base, so
  /// toggling locks on and off never compounds the price.
  /// </summary>
  private float       tempCost;

  #endregion

  #region Player

  /// <summary>
  /// InventoryManager singleton cached on the first open; used for material counts, databases,
  /// rerolls and removals.
  /// </summary>
  InventoryManager im;

  /// <summary>
  /// Buttons for the four worn slots, filled once from the "equip" children of this window.
  /// </summary>
  BlacksmithItemButton t_armor, t_glove, t_shoes, t_weapon;
  /// <summary>
  /// Worn pieces read by RefreshEquip; Inspect can point selected at one of these, so changes made
  /// through selected show on these objects and their slot labels.
  /// </summary>
  Equipment            armor, glove, shoes, weapon;

  public Transform inventoryTable;

  /// <summary>
  /// One button per child of inventoryTable, in child order; button i shows eq[i], so the index
  /// passed to Inspect addresses both lists.
  /// </summary>
  BlacksmithItemButton[] blacksmithItems;

  /// <summary>
  /// Carried equipment from inventoryReference.GetEquipList, reloaded by RefreshInventory;
  /// AppraiseDone and SocketingDone replace single entries with freshly read copies.
  /// </summary>
  private List<Equipment> eq;

  /// <summary>
  /// Piece last tapped, worn or carried; the target of upgrade, appraisal and socketing.
  /// </summary>
  private Equipment selected;

  /// <summary>
  /// Index into eq and blacksmithItems; only inventory taps change it, so after tapping worn gear
  /// it still holds the previous inventory index.
  /// </summary>
  private int selectedIndex;

  #endregion

  #region Upgrade

  [Header("inspector")]
  public Transform upgradeInspector;

  /// <summary>
  /// Inspector panels for the other modes; the upgrade inspector also serves appraisal and
  /// transcendence.
  /// </summary>
  public Transform dismantleInspector, craftingInspector, socketingInspector;

  /// <summary>
  /// Item lists; SetItemViewer shows the blueprint list in craft mode and the worn and carried
  /// lists in every other mode.
  /// </summary>
  public GameObject equip;
  public GameObject invetory;
  public GameObject blueprint;

  private GameObject btnUpgrade;
  private GameObject btnAppraise;
  private GameObject maxUpgrade;
  private GameObject btnDismantle;
  private GameObject btnCraft;
  private GameObject btnSocket;
  private GameObject btnProceed;
  /// <summary>
  /// Label shown in transcend mode when the inspected piece is not an eligible relic.
  /// </summary>
  private GameObject notRelic;
  private GameObject btnTranscend;

  /// <summary>
  /// Upgrade details and transcendence details share one panel; the catalyst view hides upgradeInfo
  /// and the large icon and shows transcendInfo instead.
  /// </summary>
  private GameObject upgradeInfo;
  private GameObject transcendInfo;
  private GameObject upgradeIcon;
  private UILabel    tr_tier;
  private UILabel    tr_rarity;
  private UILabel    tr_upgrade;
  private UILabel    tr_successRate;
  private UILabel    tr_nameL;
  private GameObject tr_warning;
  private GameObject maxTranscend;

  private UISprite tr_iconbase;
  private UISprite tr_iconCats;

  /// <summary>
  /// Particle effects and flash tween found under the catalyst icon's parent and played by
  /// TranscendSeq.
  /// </summary>
  private ParticleSystem tr_vfx_start, tr_vfx_scatter;

  private TweenAlpha tr_flash;

  [Header("transcend")]
  public AudioClip transcendScatter;

  [Header("appraisal")]
  public UISprite appraiseFlash;

  /// <summary>
  /// Appraisal clips and effects; each is null-checked before use, so any can be left unassigned.
  /// appraiseStart also plays when a transcendence starts.
  /// </summary>
  public AudioClip     appraiseStart;
  public AudioClip     appraiseDone;
  public ParticleSystem appraiseStartFx;
  public ParticleSystem appraiseDoneFx;

  /// <summary>
  /// Captions of the three lock buttons; each caption's parent is the button itself, which is what
  /// the show and hide code toggles.
  /// </summary>
  public UILabel btnLock_subA;
  public UILabel btnLock_subB;
  public UILabel btnLock_subC;

  /// <summary>
  /// Lock state of the three sub-options, toggled by LockA/B/C, counted by GetAppraisalCost and
  /// passed in order A, B, C to the reroll calls.
  /// </summary>
  public bool locked_subA;
  public bool locked_subB;
  public bool locked_subC;

  /// <summary>
  /// Lock icons for sub-options A, B and C at indexes 0, 1 and 2.
  /// </summary>
  public UISprite[] lockIcons;

  /// <summary>
  /// maxLock is the most locks allowed, set by SetLockableStats to 1 for rare and 2 for epic;
  /// lockCount is recounted by GetAppraisalCost on every lock change.
  /// </summary>
  private int maxLock;
  private int lockCount;

  [Header("disassembling")]
  public AudioClip     dismantleClip;
  public AudioClip     dismantleDoneClip;
  public ParticleSystem dismantleFx;

  /// <summary>
  /// Booster picker: a button showing either a prompt label or the chosen gem's sprite with its
  /// owned count.
  /// </summary>
  UIButton     boosterBtn;
  UISprite     icon;
  UISprite     boosterImg;
  UILabel      nameL, mainA, mainB, subA, subB, subC, rate, price, price_appraise, boosterAmount;
  GameObject   selectBooster;
  /// <summary>
  /// Busy flags; while either is set, Inspect and every Open* handler return at once. isAppraising
  /// also covers transcendence and socketing animations.
  /// </summary>
  private bool isAppraising, isDismantling;

  #endregion

  #region Dismantle

  UISprite d_icon;
  UISprite res_1, res_2;
  UILabel  d_nameL, d_price, amt_1, amt_2;
  UISprite c_icon;
  /// <summary>
  /// Dismantle outcome rolled when a piece is inspected and granted by DismantleDone; inspecting
  /// the piece again rolls a new outcome.
  /// </summary>
  private CraftMaterials material_1, material_2;
  int                    mat_amt_1, mat_amt_2;
  /// <summary>
  /// Four material slots of the crafting panel with their have/need counters.
  /// </summary>
  private UISprite[]     c_mat;
  private UILabel        c_nameL, c_price, c_mainA, c_mainB, c_setA, c_setB;
  private UILabel[]      c_amount;
  /// <summary>
  /// Count of the four slots that are empty or satisfied; the craft button appears only when it
  /// reaches the length of c_materials.
  /// </summary>
  private int            passedMaterial;
  /// <summary>
  /// Id of the blueprint's output, passed to InventoryManager.AddItem by Craft.
  /// </summary>
  private string         inspectCraftId;

  #endregion

  #region Crafting

  private string                        matId;
  /// <summary>
  /// Per-slot requirements from the selected blueprint; the crafting code reads exactly four
  /// entries.
  /// </summary>
  private CraftingGUIButton.MaterialNeed[] c_materials;
  private Equipment                     inspectedBlueprint;
  private Item                          inspectedBlueprintItem;
  /// <summary>
  /// Button currently highlighted; every new selection and every reset deselects it first.
  /// </summary>
  private BlacksmithItemButton          currentBtn;

  #endregion

  #region Socket

  //UI
  [Header("Socketing")]
  public Transform socketingWindow;

  public GameObject socketBtn;
  public AudioClip  socketStart;
  public AudioClip  socketDone;

  UISprite     s_icon, s_iconA, s_iconB;
  UILabel      s_nameL, s_slotA, s_slotB, s_jewelInfo, s_jewelName;
  /// <summary>
  /// Info panels for the three jewel kinds, indexed by jewelType.
  /// </summary>
  GameObject[] jewelOptionsInfo = new GameObject[3];

  Transform jewelHighlight;
  /// <summary>
  /// Buttons "Jewel 1" to "Jewel 9" in the selector window, initialised once by InitSocketViewer.
  /// </summary>
  BsJewels[] jewels = new BsJewels[9];
  UISprite   flash1, flash2;
  TweenPosition trail1, trail2;

  #endregion

  #region Logic

  /// <summary>
  /// Current mode; the closed value tells the Open* handlers to open the window, and choosing the
  /// current mode again closes it.
  /// </summary>
  private Blacksmith  selectedMenu = Blacksmith.closed;
  /// <summary>
  /// Character chosen from the saved selection on the first open.
  /// </summary>
  private Character   chr;
  /// <summary>
  /// Raised after the first full initialisation; every Init* method checks it so widget lookups
  /// happen only once.
  /// </summary>
  private bool        isInited;
  /// <summary>
  /// True when selected came from a worn slot; the Done methods then write results through
  /// playerEquipReference instead of the InventoryManager.
  /// </summary>
  private bool        inspectingEquipped;
  public  GameObject  bsButtons;
  /// <summary>
  /// Upgrade roll kept between Upgrade and UpgradeDone.
  /// </summary>
  private bool        succeed;
  /// <summary>
  /// Upgrade success chance in percent from GetUpgradeChance, before the booster's rateBoost is
  /// added.
  /// </summary>
  private float       baseRate;
  /// <summary>
  /// Last inspected piece; comparing the next piece with it decides whether the booster choice and
  /// the appraisal locks are reset.
  /// </summary>
  private Equipment   prevSelected;
  /// <summary>
  /// isSelectingCatalyst marks the second transcendence step, where taps choose the catalyst;
  /// transcendEquip records whether the base piece was worn.
  /// </summary>
  private bool        isSelectingCatalyst, transcendEquip;
  /// <summary>
  /// Base piece and catalyst of the current transcendence, with the base's inventory index saved
  /// before selectedIndex moves to the catalyst.
  /// </summary>
  private Equipment   transBase, transCatalyst;
  private int         transBaseIndex;
  /// <summary>
  /// Outcome rolled by Transcend and read by StartTranscending and TranscendDone.
  /// </summary>
  private Anvil.TranscendResult transResult;

  #endregion

  #region Bulk Dismantle

  /// <summary>
  /// Inventory indexes of the common pieces to dismantle and the material totals keyed by material
  /// name.
  /// </summary>
  private List<int>            gearIndexes = new List<int>();
  private Dictionary<string, int> bulkResult  = new Dictionary<string, int>();

  #endregion

  #region Appraisal

  /// <summary>
  /// Last value applied by the appraisal or socket flash tweens; both update methods skip repeated
  /// values.
  /// </summary>
  private float transparency;

  #endregion

  #region Misc

  /// <summary>
  /// Total fee for dismantling all common pieces, computed by DismantleAllCommon and charged by
  /// ProceedBulkDismantle.
  /// </summary>
  int PriceSum;

  #endregion

  #region Socketing

  /// <summary>
  /// Socketing choice: target slot, chosen jewel id, its kind (0, 1 or 2), its rarity from the id
  /// suffix and its 0-based button index.
  /// </summary>
  private bool   isSlotA;
  private string jewelId;
  private int    jewelType;
  private Rarity jewelR;
  private int    jewelIndex;

  #endregion

  #region Crafting

  /// <summary>
  /// True when the selected blueprint makes a material item instead of equipment.
  /// </summary>
  private bool craftingItem;

  #endregion

  #region Booster

  /// <summary>
  /// boosterId is 0 for no booster and 1 to 3 for dull, shining and radiant gems; gemId is the
  /// matching material key, and rateBoost is the percent added to baseRate.
  /// </summary>
  private int   boosterId;
  private string gemId;
  private float  rateBoost;

  #endregion

  #region Blueprint

  /// <summary>
  /// Blueprint objects per tier, shown or hidden by CheckBlueprints according to stage progress.
  /// </summary>
  public GameObject[] tier2;
  public GameObject[] tier3;
  public GameObject[] tier4;
  public GameObject[] tier5;

  #endregion

  #endregion

  #region Methods

  #region Universal

  /// <summary>
  /// this function is called when player Open the Blacksmith.
  /// </summary>
  public void OpenBlacksmith()
  {
    // The window is activated first; each Init step fills widget references only while isInited is
    // false, and isInited is raised after all of them so the refresh steps can use those
    // references. The refresh steps and CheckBlueprints run on every open, so gear, materials and
    // blueprint tiers pick up changes made while the window was closed.
    gameObject.SetActive(true);
    InitUniversal();
    InitPlayerEquip();
    InitInventory();
    InitUpgradeViewer();
    InitDismantleViewer();
    InitCraftingViewer();
    InitSocketViewer();
    isInited = true;
    RefreshEquip();
    RefreshInventory();
    RefreshMaterial();
    CheckBlueprints();
  }

  /// <summary>
  /// this function is called when player Close the Blacksmith.
  /// </summary>
  public void CloseBlacksmith()
  {
    // Resetting the mode to closed makes the next Open* call run OpenBlacksmith again instead of
    // toggling.
    selectedMenu = Blacksmith.closed;
    gameObject.SetActive(false);
  }

  private void InitUniversal()
  {
    if (!isInited)
    {
      m_audio     = gameObject.AddComponent<AudioSource>();
      // On the first open selectedMenu is still closed, so GetTitle returns an empty string here;
      // ResetAllWindow writes the real title right after.
      windowTitle = transform.Find("Title/Label").GetComponent<UILabel>();
      windowTitle.text = GetTitle();
      im = InventoryManager.instance;
    }
  }

  #endregion

  #region Player Equip

  private void InitPlayerEquip()
  {
    if (!isInited)
    {
      t_armor  = transform.Find("equip/armor").GetComponent<BlacksmithItemButton>();
      t_glove  = transform.Find("equip/glove").GetComponent<BlacksmithItemButton>();
      t_shoes  = transform.Find("equip/shoes").GetComponent<BlacksmithItemButton>();
      t_weapon = transform.Find("equip/weapon").GetComponent<BlacksmithItemButton>();

      // get character type
      string lastTeam = PlayerPrefs.GetString("selected");
      // Compared in lower case; any other value, including the empty string PlayerPrefs returns
      // for a missing key, picks Character.Alaster.
      switch (lastTeam.ToLower())
      {
      case "edna":
        chr = Character.Edna;
        break;
      default:
        chr = Character.Alaster;
        break;
      }
    }
  }

  /// <summary>
  /// this function is called when player opens the blacksmith menu for the first time.
  /// </summary>
  private void InitInventory()
  {
    if (!isInited)
    {
      // Sized from the current child count of inventoryTable, so the capacity of the inventory
      // list is set by the scene, not by code.
      blacksmithItems = new BlacksmithItemButton[inventoryTable.childCount];
      for (int i = 0; i < blacksmithItems.Length; i++)
      {
        blacksmithItems[i] = inventoryTable.GetChild(i).GetComponent<BlacksmithItemButton>();
      }
    }
  }

  #endregion

  #region Upgrade

  private void InitUpgradeViewer()
  {
    if (!isInited)
    {
      upgradeIcon = upgradeInspector.Find("icon").gameObject;
      icon        = upgradeInspector.Find("icon/Sprite").GetComponent<UISprite>();
      nameL       = upgradeInspector.Find("icon/Label").GetComponent<UILabel>();
      mainA       = upgradeInspector.Find("info/mainA").GetComponent<UILabel>();
      mainB       = upgradeInspector.Find("info/mainB").GetComponent<UILabel>();
      subA        = upgradeInspector.Find("info/subA").GetComponent<UILabel>();
      subB        = upgradeInspector.Find("info/subB").GetComponent<UILabel>();
      subC        = upgradeInspector.Find("info/subC").GetComponent<UILabel>();

      upgradeInfo    = upgradeInspector.Find("info").gameObject;
      transcendInfo  = upgradeInspector.Find("transcendInfo").gameObject;
      tr_tier        = transcendInfo.transform.Find("tier").GetComponent<UILabel>();
      tr_rarity      = transcendInfo.transform.Find("rarity").GetComponent<UILabel>();
      tr_upgrade     = transcendInfo.transform.Find("upgrade").GetComponent<UILabel>();
      tr_successRate = transcendInfo.transform.Find("rate").GetComponent<UILabel>();
      tr_warning     = transcendInfo.transform.Find("warning").gameObject;
      tr_iconbase    = transcendInfo.transform.Find("icon_base/Sprite").GetComponent<UISprite>();
      tr_iconCats    = transcendInfo.transform.Find("icon_catalyst/Sprite").GetComponent<UISprite>();
      tr_nameL       = transcendInfo.transform.Find("nameL").GetComponent<UILabel>();

      tr_vfx_start   = tr_iconCats.transform.parent.Find("Transcend_Start").GetComponent<ParticleSystem>();
      tr_vfx_scatter = tr_iconCats.transform.parent.Find("Transcend_Disperse").GetComponent<ParticleSystem>();
      tr_flash       = tr_iconCats.transform.parent.Find("Flash").GetComponent<TweenAlpha>();

      btnAppraise    = upgradeInspector.Find("BtnAppraise").gameObject;
      price_appraise = btnAppraise.transform.Find("price/val").GetComponent<UILabel>();

      btnUpgrade = upgradeInspector.Find("BtnUpgrade").gameObject;
      maxUpgrade = upgradeInspector.Find("MaxUpgrade").gameObject;
      rate       = btnUpgrade.transform.Find("rate/val").GetComponent<UILabel>();
      price      = btnUpgrade.transform.Find("price/val").GetComponent<UILabel>();

      btnProceed = upgradeInspector.Find("BtnProceed").gameObject;
      notRelic   = upgradeInspector.Find("RelicOnly").gameObject;

      maxTranscend = upgradeInspector.Find("MaxTranscend").gameObject;
      btnTranscend = upgradeInspector.Find("BtnTranscend").gameObject;

      boosterBtn    = upgradeInspector.Find("Booster").GetComponent<UIButton>();
      selectBooster = boosterBtn.transform.Find("Label").gameObject;
      boosterImg    = boosterBtn.transform.Find("Sprite").GetComponent<UISprite>();
      boosterAmount = boosterImg.transform.GetChild(0).GetComponent<UILabel>();
    }
    // Outside the guard so the upgrade panel is cleared on every open, not only the first.
    InspectUpgradeNull();
  }

  #endregion

  #region Dismantle

  private void InitDismantleViewer()
  {
    if (!isInited)
    {
      d_icon        = dismantleInspector.Find("icon/Sprite").GetComponent<UISprite>();
      d_nameL       = dismantleInspector.Find("icon/Label").GetComponent<UILabel>();
      res_1         = dismantleInspector.Find("Result/1/icon").GetComponent<UISprite>();
      amt_1         = dismantleInspector.Find("Result/1/amount").GetComponent<UILabel>();
      res_2         = dismantleInspector.Find("Result/2/icon").GetComponent<UISprite>();
      amt_2         = dismantleInspector.Find("Result/2/amount").GetComponent<UILabel>();
      btnDismantle  = dismantleInspector.Find("BtnDismantle").gameObject;
      d_price       = btnDismantle.transform.Find("price/val").GetComponent<UILabel>();
    }
  }

  #endregion

  #region Crafting

  private void InitCraftingViewer()
  {
    if (!isInited)
    {
      c_icon = craftingInspector.Find("info/icon").GetComponent<UISprite>();
      c_nameL = craftingInspector.Find("info/Label").GetComponent<UILabel>();
      c_mainA = craftingInspector.Find("info/mainA").GetComponent<UILabel>();
      c_mainB = craftingInspector.Find("info/mainB").GetComponent<UILabel>();
      c_setA = craftingInspector.Find("info/setA").GetComponent<UILabel>();
      c_setB = craftingInspector.Find("info/setB").GetComponent<UILabel>();

      btnCraft = craftingInspector.Find("BtnCraft").gameObject;
      c_price = btnCraft.transform.Find("price/val").GetComponent<UILabel>();

      c_mat = new UISprite[4];
      c_amount = new UILabel[4];
      for (int i = 0; i < 4; i++)
      {
        // Slots are found under "materials/1" to "materials/4"; each counter label sits next to
        // its icon under the same parent.
        c_mat[i] = craftingInspector.Find("materials/" + (i + 1) + "/icon").GetComponent<UISprite>();
        c_amount[i] = c_mat[i].transform.parent.Find("Label").GetComponent<UILabel>();
      }
    }
  }

  #endregion

  #region Socketing

  private void InitSocketViewer()
  {
    if (!isInited)
    {
      s_icon  = socketingInspector.Find("icon/Sprite").GetComponent<UISprite>();
      s_nameL = socketingInspector.Find("icon/Label").GetComponent<UILabel>();

      s_iconA = socketingInspector.Find("1/slot/icon").GetComponent<UISprite>();
      s_slotA = socketingInspector.Find("1/value").GetComponent<UILabel>();
      flash1  = socketingInspector.Find("1/flash").GetComponent<UISprite>();
      trail1  = socketingInspector.Find("1/trail").GetComponent<TweenPosition>();

      s_iconB = socketingInspector.Find("2/slot/icon").GetComponent<UISprite>();
      s_slotB = socketingInspector.Find("2/value").GetComponent<UILabel>();
      flash2  = socketingInspector.Find("2/flash").GetComponent<UISprite>();
      trail2  = socketingInspector.Find("2/trail").GetComponent<TweenPosition>();

      //socketing window
      s_jewelName = socketingWindow.Find("Info/name").GetComponent<UILabel>();
      s_jewelInfo = socketingWindow.Find("Info/desc").GetComponent<UILabel>();

      jewelOptionsInfo[0] = socketingWindow.Find("Info/RedOpt").gameObject;
      jewelOptionsInfo[1] = socketingWindow.Find("Info/OrangeOpt").gameObject;
      jewelOptionsInfo[2] = socketingWindow.Find("Info/PurpleOpt").gameObject;

      for (int i = 0; i < jewels.Length; i++)
      {
        // Each jewel button is looked up by its 1-based name and initialised once here; later
        // openings only call Refresh on them.
        jewels[i] = socketingWindow.Find("Jewels/Jewel " + (i + 1)).GetComponent<BsJewels>();
        jewels[i].Init();
      }

      jewelHighlight = socketingWindow.Find("Jewels/highlight");
    }
  }

  #endregion

  #region Magic Happens

  /// <summary>
  /// this function load player's equipment from resource to blacksmith.
  /// </summary>
  private void RefreshEquip()
  {
    armor  = playerEquipReference.GetArmor();
    glove  = playerEquipReference.GetGlove();
    shoes  = playerEquipReference.GetShoes();
    weapon = playerEquipReference.GetWeapon();
    string armorLabel, gloveLabel, shoesLabel, weaponLabel;

    // The "+N" label is shown only for pieces with a level requirement above 1; a level 1 piece
    // gets an empty label.
    armorLabel = armor.levelReq > 1 ? "+" + armor.enhanceLevel : string.Empty;
    gloveLabel = glove.levelReq > 1 ? "+" + glove.enhanceLevel : string.Empty;
    shoesLabel = shoes.levelReq > 1 ? "+" + shoes.enhanceLevel : string.Empty;
    weaponLabel = weapon.levelReq > 1 ? "+" + weapon.enhanceLevel : string.Empty;

    t_armor.AssignValue(armor.id, armorLabel);
    t_glove.AssignValue(glove.id, gloveLabel);
    t_shoes.AssignValue(shoes.id, shoesLabel);
    t_weapon.AssignValue(weapon.id, weaponLabel);
  }

  /// <summary>
  /// this function load all equipment from inventory.
  /// </summary>
  private void RefreshInventory()
  {
    // With an empty or null list every button is cleared; otherwise button i gets eq[i], which
    // needs eq.Count to be no larger than the number of buttons.
    eq = inventoryReference.GetEquipList();
    if (eq == null || eq.Count == 0)
    {
      for (int i = 0; i < blacksmithItems.Length; i++)
      {
        blacksmithItems[i].AssignValue(string.Empty, string.Empty);
      }
      return;
    }
    for (int i = 0; i < eq.Count; i++)
    {
      blacksmithItems[i].AssignValue(eq[i].id, "+" + eq[i].enhanceLevel);
    }
    // clear the remainings
    for (int i = eq.Count; i < blacksmithItems.Length; i++)
    {
      blacksmithItems[i].AssignValue(string.Empty, string.Empty);
    }
  }

  private void RefreshMaterial()
  {
    inventoryReference.RefreshMaterial();
  }

  /// <summary>
  /// get title of blacksmith menu based on current selected state.
  /// </summary>
  /// <returns></returns>
  private string GetTitle()
  {
    // Returns an empty string for the closed mode, which no case matches.
    string retVal = string.Empty;
    switch (selectedMenu)
    {
    case Blacksmith.appraise:
      retVal = "Appraise";
      break;
    case Blacksmith.craft:
      retVal = "Craft";
      break;
    case Blacksmith.dismantle:
      retVal = "Dismantle";
      break;
    case Blacksmith.upgrade:
      retVal = "Upgrade";
      break;
    case Blacksmith.socket:
      retVal = "Socket";
      break;
    case Blacksmith.transcend:
      retVal = "Transcend";
      break;
    }
    return retVal;
  }

  /// <summary>
  /// this function will get called when player clicks on any inventory equipment sprite.
  /// </summary>
  /// <param name="index"></param>
  /// <param name="src">button that clicked.</param>
  public void Inspect(int index, BlacksmithItemButton src)
  {
    // Taps are ignored while a dismantle or an appraisal-style animation is running, so selected
    // and selectedIndex cannot change under a pending result.
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (currentBtn)
    {
      currentBtn.Deselect();
    }
    currentBtn = src;
    currentBtn.Select();
    // selected is the list entry itself, so changes made through selected show in eq.
    selected = eq[index];
    selectedIndex = index;
    // Marks the piece as carried, so the Done methods update the InventoryManager by
    // selectedIndex.
    inspectingEquipped = false;
    switch (selectedMenu)
    {
    // Upgrade and appraisal share InspectUpgrade, which branches on selectedMenu itself.
    case Blacksmith.upgrade:
      InspectUpgrade(selected);
      break;
    case Blacksmith.appraise:
      InspectUpgrade(selected);
      break;
    case Blacksmith.transcend:
      InspectTranscend(selected);
      break;
    case Blacksmith.dismantle:
      InspectDismantle(selected);
      break;
    case Blacksmith.craft:
      InspectCrafting(selected);
      break;
    case Blacksmith.socket:
      InspectSocket(selected);
      break;
    }
  }

  /// <summary>
  /// this function will get called when player clicks on any equipped gear button.
  /// </summary>
  /// <param name="type"></param>
  /// <param name="src">button that clicked.</param>
  public void Inspect(EquipmentType type, BlacksmithItemButton src)
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    // In dismantle mode worn buttons are not highlighted, and the mode switch below has no
    // dismantle or craft case, so worn gear only changes selected there.
    if (selectedMenu != Blacksmith.dismantle)
    {
      if (currentBtn)
      {
        currentBtn.Deselect();
      }
      currentBtn = src;
      currentBtn.Select();
    }
    switch (type)
    {
    case EquipmentType.armor:
      selected = armor;
      break;
    case EquipmentType.glove:
      selected = glove;
      break;
    case EquipmentType.shoes:
      selected = shoes;
      break;
    case EquipmentType.weapon:
      selected = weapon;
      break;
    }
    inspectingEquipped = true;
    switch (selectedMenu)
    {
    case Blacksmith.upgrade:
      InspectUpgrade(selected);
      break;
    case Blacksmith.appraise:
      InspectUpgrade(selected);
      break;
    case Blacksmith.transcend:
      // While a catalyst is being chosen, a worn piece is refused and the catalyst view is
      // cleared; only carried gear can be a catalyst.
      if (!isSelectingCatalyst) InspectTranscend(selected);
      else InspectCatalystNull();
      break;
    case Blacksmith.socket:
      InspectSocket(selected);
      break;
    default:
      break;
    }
  }

  /// <summary>
  /// this function return color based on rarity.
  /// </summary>
  /// <param name="rar"></param>
  /// <returns></returns>
  private Color GetRarityColor(Rarity rar)
  {
    Color retVal;
    // Rare is cyan, epic is orange, and every other rarity is white; the dismantle, socket and
    // crafting inspectors repeat the same mapping inline.
    if (rar == Rarity.rare)
    {
      retVal = new Color(0f, 1f, 1f);
    }
    else if (rar == Rarity.epic)
    {
      retVal = new Color(1f, .5f, 0f);
    }
    else
    {
      retVal = Color.white;
    }
    return retVal;
  }

  #endregion

  #region Upgrade

  private void InspectUpgradeNull()
  {
    if (!upgradeInspector.gameObject.activeSelf)
    {
      upgradeInspector.gameObject.SetActive(true);
    }
    // Clears the upgrade panel and hides its buttons, booster and locks until a piece is chosen.
    icon.spriteName = string.Empty;
    nameL.text = "select equipment";
    mainA.text = string.Empty;
    mainB.text = string.Empty;
    subA.text  = string.Empty;
    subB.text  = string.Empty;
    subC.text  = string.Empty;

    btnAppraise.gameObject.SetActive(false);
    price_appraise.text = "-";

    btnUpgrade.gameObject.SetActive(false);
    rate.text  = "-";
    price.text = "-";
    boosterBtn.gameObject.SetActive(false);
    ResetAppraisalLock();
    HideLocker();
  }

  private void InspectUpgrade(Equipment e)
  {
    // The max level is looked up before branching, since only upgrade mode uses it to choose
    // between the upgrade button and the max label.
    nameL.color = GetRarityColor(e.rarity);
    int   maxLevel = GetMaxUpgradeLevel(e.rarity);
    switch (selectedMenu)
    {
    case Blacksmith.upgrade:
      HideLocker();
      btnAppraise.gameObject.SetActive(false);
      // The fee is the sell price scaled by a per-level percent; a piece selling for 1000 at +3
      // costs 1000 × 150 / 100 = 1500 gold.
      cost       = e.sellPrice * GetUpgradeCostModifier(e.enhanceLevel) / 100;
      price.text = string.Format("{0:0,0}", cost);
      // Common pieces stop at +5, rare at +10 and epic at +20; any other rarity gets 0, so it
      // always shows the max label.
      if (e.enhanceLevel >= maxLevel)
      {
        btnUpgrade.SetActive(false);
        boosterBtn.gameObject.SetActive(false);
        maxUpgrade.SetActive(true);
      }
      else
      {
        btnUpgrade.SetActive(true);
        maxUpgrade.SetActive(false);
        // Re-inspecting the same piece, as UpgradeDone does, keeps the chosen booster; a different
        // piece resets it to none.
        if (prevSelected == e)
        {
          SetBoosterGui(false);
        }
        else
        {
          SetBoosterGui(true);
        }
      }
      break;
    case Blacksmith.appraise:
      ShowLocker();
      btnUpgrade.SetActive(false);
      maxUpgrade.SetActive(false);
      // tempCost keeps the unlocked price; a rare piece selling for 1000 costs 1000 × 2.5 = 2500
      // before lock surcharges.
      tempCost = cost = e.sellPrice * GetAppraiseCostModifier(e.rarity);
      btnAppraise.gameObject.SetActive(true);
      // Locks survive when the same piece is re-inspected, which AppraiseDone relies on by setting
      // prevSelected before calling back here.
      if (prevSelected != e)
      {
        ResetAppraisalLock();
      }
      GetAppraisalCost();
      break;
    // Other modes leave the panel untouched.
    default:
      return;
    }
    icon.spriteName = e.id;
    nameL.text = e.m_name + " +" + e.enhanceLevel;
    // Main options are shown with the enhancement applied; sub-options below use their raw values.
    mainA.text = playerEquipReference.OptionLabel(e.mainOption1.option, InventoryManager.GetEnhancedValue(e.mainOption1.value, e.enhanceLevel));
    mainB.text = playerEquipReference.OptionLabel(e.mainOption2.option, InventoryManager.GetEnhancedValue(e.mainOption2.value, e.enhanceLevel));

    //substat
    subA.text = string.Empty;
    // A sub-option at its ceiling gets a red "[MAX]" prefix, the rest are green; the ceiling check
    // takes the first main option's value as the base for ATK and DEF.
    if (IsMaxOptionValue(e.subOption1.option, e.subOption1.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subA.text = "[FF5555][MAX] ";
    else subA.text                                                                                                      = "[00ff00]";
    subA.text += playerEquipReference.OptionLabel(e.subOption1.option, e.subOption1.value);

    subB.text = string.Empty;
    if (IsMaxOptionValue(e.subOption2.option, e.subOption2.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subB.text = "[FF5555][MAX] ";
    else subB.text                                                                                                      = "[00ff00]";
    subB.text += playerEquipReference.OptionLabel(e.subOption2.option, e.subOption2.value);

    subC.text = string.Empty;
    if (IsMaxOptionValue(e.subOption3.option, e.subOption3.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subC.text = "[FF5555][MAX] ";
    else subC.text                                                                                                      = "[00ff00]";
    subC.text += playerEquipReference.OptionLabel(e.subOption3.option, e.subOption3.value);

    // In appraisal mode this hides sub-options and lock buttons that the rarity does not have and
    // sets maxLock.
    SetLockableStats(e.rarity);
    baseRate  = GetUpgradeChance(e.enhanceLevel);
    rate.text = baseRate + "%";
    // Rewrites the rate label with the booster bonus and sets rateBoost from the current gem.
    SetSelectedBooster(boosterId);
    prevSelected = e;
    // A guaranteed upgrade (+0 to +2) hides the booster button, since no gem is needed.
    if (baseRate == 100f)
    {
      boosterBtn.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Success chance in percent by current level: 100 up to +2, falling to 5 at +18 to +20; any
  /// level outside 0 to 20 gets 0.
  /// </summary>
  private float GetUpgradeChance(int currentLevel)
  {
    float retVal;
    switch (currentLevel)
    {
    case 0:
      retVal = 100;
      break;
    case 1:
      retVal = 100;
      break;
    case 2:
      retVal = 100;
      break;
    case 3:
      retVal = 75;
      break;
    case 4:
      retVal = 65;
      break;
    case 5:
      retVal = 50;
      break;
    case 6:
      retVal = 40;
      break;
    case 7:
      retVal = 30;
      break;
    case 8:
      retVal = 27;
      break;
    case 9:
      retVal = 23;
      break;
    case 10:
      retVal = 20;
      break;
    case 11:
      retVal = 20;
      break;
    case 12:
      retVal = 18;
      break;
    case 13:
      retVal = 16;
      break;
    case 14:
      retVal = 14;
      break;
    case 15:
      retVal = 12;
      break;
    case 16:
      retVal = 10;
      break;
    case 17:
      retVal = 7;
      break;
    case 18:
      retVal = 5;
      break;
    case 19:
      retVal = 5;
      break;
    case 20:
      retVal = 5;
      break;
    default:
      retVal = 0;
      break;
    }
    return retVal;
  }

  /// <summary>
  /// Percent of the sell price charged for the next upgrade, from 100 at +0 to 500 at +18 and +19;
  /// any other level gives 0, so the fee is 0.
  /// </summary>
  private float GetUpgradeCostModifier(int currentLevel)
  {
    float retVal;
    switch (currentLevel)
    {
    case 0:
      retVal = 100;
      break;
    case 1:
      retVal = 120;
      break;
    case 2:
      retVal = 130;
      break;
    case 3:
      retVal = 150;
      break;
    case 4:
      retVal = 170;
      break;
    case 5:
      retVal = 180;
      break;
    case 6:
      retVal = 200;
      break;
    case 7:
      retVal = 220;
      break;
    case 8:
      retVal = 235;
      break;
    case 9:
      retVal = 245;
      break;
    case 10:
      retVal = 250;
      break;
    case 11:
      retVal = 280;
      break;
    case 12:
      retVal = 290;
      break;
    case 13:
      retVal = 300;
      break;
    case 14:
      retVal = 325;
      break;
    case 15:
      retVal = 350;
      break;
    case 16:
      retVal = 400;
      break;
    case 17:
      retVal = 450;
      break;
    case 18:
      retVal = 500;
      break;
    case 19:
      retVal = 500;
      break;
    default:
      retVal = 0;
      break;
    }
    return retVal;
  }

  private int GetMaxUpgradeLevel(Rarity r)
  {
    int max = 0;
    switch (r)
    {
    case Rarity.common:
      max = 5;
      break;
    case Rarity.rare:
      max = 10;
      break;
    case Rarity.epic:
      max = 20;
      break;
    }
    return max;
  }

  public void Upgrade()
  {
    // Nothing happens unless CanSpendGold accepts the fee floored to whole gold.
    if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
    {
      int oldLevel      = selected.enhanceLevel;

      // The chosen gem is consumed before the roll, whatever the outcome; when the last one is
      // used its inventory entry is removed.
      if(!string.IsNullOrEmpty(gemId))
      {
        im.ReduceMaterial(gemId, 1);
        if (GetGemAmount(gemId) == 0)
        {
          inventoryReference.DeleteMaterialByKey(gemId);
        }
      }

      // Integer Range gives 0 to 99, so the chance is exact: baseRate 50 with a 10 point gem
      // succeeds on 0 to 59, 60 out of 100.
      float random      = UnityEngine.Random.Range(0, 100);

      if(random < (baseRate+rateBoost))
      {
        succeed = true;
        GameDataManager.instance.UpSuccess();
      }
      else
      {
        succeed = false;
        GameDataManager.instance.UpFail();
      }
      // The level passed is the one before the upgrade; the upgrade itself is applied in
      // UpgradeDone.
      anvil.StartAnvil(false, succeed, oldLevel, selected.id, selected.m_name, GetRarityColor(selected.rarity), this);
    }
  }

  public void UpgradeDone()
  {
    // For worn gear selected is the same object as armor, glove, shoes or weapon, so incrementing
    // it updates the field whose label is redrawn below.
    if (inspectingEquipped)
    {
      if (succeed)
      {
        selected.enhanceLevel++;
      }
      switch (selected.type)
      {
      case EquipmentType.armor:
        t_armor.AssignValue(armor.id, "+" + armor.enhanceLevel);
        break;
      case EquipmentType.glove:
        t_glove.AssignValue(glove.id, "+" + glove.enhanceLevel);
        break;
      case EquipmentType.shoes:
        t_shoes.AssignValue(shoes.id, "+" + shoes.enhanceLevel);
        break;
      case EquipmentType.weapon:
        t_weapon.AssignValue(weapon.id, "+" + weapon.enhanceLevel);
        // Weapon upgrades also refresh the character model's aura with the new level.
        MainMenu.instance.charRef.GetComponent<GearChanger>().RefreshAura(selected.enhanceLevel);
        break;
      }
      // Saved whether or not the upgrade succeeded.
      playerEquipReference.Save();
    }
    else
    {
      if (succeed)
      {
        selected.enhanceLevel++;
        // The carried piece is raised locally and the InventoryManager is told to upgrade the
        // stored entry at the same index.
        InventoryManager.instance.UpgradeEquipment(selectedIndex);
      }
      blacksmithItems[selectedIndex].AssignValue(eq[selectedIndex].id, "+" + eq[selectedIndex].enhanceLevel);
    }
    // Redraws the panel with the new level, price and chance; prevSelected equals selected, so the
    // booster choice is kept.
    InspectUpgrade(selected);
  }

  /// <summary>
  /// Scales the value against a per-option ceiling into tenths and rounds; the result counts as max
  /// only when it equals the benchmark exactly. A CRIT value of 6.5 gives 6.5 / 5 × 10 = 13, which
  /// is max below +21.
  /// </summary>
  public bool IsMaxOptionValue(Options opt, float value, int levelReq, float baseVal, int enhanceLv)
  {
    bool retVal = false;
    float max  = 0;
    float current = 0;
    switch (opt)
    {
    case Options.ATK:
      max = .4f * baseVal;
      break;
    case Options.CRIT:
      max = 5;
      break;
    case Options.DEF:
      max = baseVal;
      break;
    case Options.ASPD:
      max = 5;
      break;
    case Options.HP:
      max = 30 * levelReq;
      break;
    case Options.HP_regen:
      max = .5f * levelReq;
      break;
    case Options.MP:
      max = 30 * levelReq;
      break;
    case Options.MP_regen:
      max = .5f * levelReq;
      break;
    case Options.CooldownReduce:
      max = 5;
      break;
    case Options.StunResist:
      max = 15;
      break;
    case Options.FlameResist:
      max = 15;
      break;
    case Options.IceResist:
      max = 15;
      break;
    case Options.PoisonResist:
      max = 15;
      break;
    case Options.STR:
      max = levelReq;
      break;
    case Options.AGI:
      max = levelReq;
      break;
    case Options.INT:
      max = levelReq;
      break;
    case Options.VIT:
      max = levelReq;
      break;
    }
    // HP with a level requirement of 40 has a ceiling of 1200, so a value of 1560 gives 13.
    current = (value / max) * 10;
    current = Mathf.RoundToInt(current);
    float benchmark = 13;
    // Above +20 the benchmark rises by one per level, so at +23 a value must scale to 16 to count
    // as max.
    if(enhanceLv > 20)
    {
      benchmark = 13 + (enhanceLv - 20);
    }
    if (current == benchmark)
    {
      retVal = true;
    }
    return retVal;
  }

  #region Transcendence

  /// <summary>
  /// this function will be called when player tap on the sprite in ultimate equip only.
  /// </summary>
  private void InspectTranscendNull()
  {
    // Clears the shared panel back to its upgrade layout and hides every button until a relic is
    // tapped.
    if (!upgradeInspector.gameObject.activeSelf)
    {
      upgradeInspector.gameObject.SetActive(true);
    }
    icon.spriteName       = string.Empty;
    nameL.text            = "select relic to transcend";
    mainA.text            = string.Empty;
    mainB.text            = string.Empty;
    subA.text             = string.Empty;
    subB.text             = string.Empty;
    subC.text             = string.Empty;

    btnProceed.SetActive(false);
    btnTranscend.SetActive(false);

    upgradeIcon.SetActive(true);
    upgradeInfo.SetActive(true);
    transcendInfo.SetActive(false);

    btnAppraise.gameObject.SetActive(false);
    price_appraise.text = "-";

    btnUpgrade.gameObject.SetActive(false);
    rate.text  = "-";
    price.text = "-";
    boosterBtn.gameObject.SetActive(false);
    ResetAppraisalLock();
    HideLocker();
  }

  private void InspectTranscend(Equipment e)
  {
    // During catalyst selection the tapped piece is treated as the catalyst, not a new base.
    if (isSelectingCatalyst)
    {
      InspectCatalyst(e);
      return;
    }
    // The base and its index are fixed now, since selectedIndex will move to the catalyst's index
    // on the next tap.
    transBase      = e;
    transBaseIndex = selectedIndex;
    nameL.color    = GetRarityColor(e.rarity);
    icon.spriteName = e.id;
    nameL.text = e.m_name + " +" + e.enhanceLevel;
    mainA.text = playerEquipReference.OptionLabel(e.mainOption1.option, InventoryManager.GetEnhancedValue(e.mainOption1.value, e.enhanceLevel));
    mainB.text = playerEquipReference.OptionLabel(e.mainOption2.option, InventoryManager.GetEnhancedValue(e.mainOption2.value, e.enhanceLevel));

    //substat
    subA.text = string.Empty;
    if (IsMaxOptionValue(e.subOption1.option, e.subOption1.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subA.text = "[FF5555][MAX] ";
    else subA.text                                                                                                      = "[00ff00]";
    subA.text += playerEquipReference.OptionLabel(e.subOption1.option, e.subOption1.value);

    subB.text = string.Empty;
    if (IsMaxOptionValue(e.subOption2.option, e.subOption2.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subB.text = "[FF5555][MAX] ";
    else subB.text                                                                                                      = "[00ff00]";
    subB.text += playerEquipReference.OptionLabel(e.subOption2.option, e.subOption2.value);

    subC.text = string.Empty;
    if (IsMaxOptionValue(e.subOption3.option, e.subOption3.value, e.levelReq, e.mainOption1.value, e.enhanceLevel)) subC.text = "[FF5555][MAX] ";
    else subC.text                                                                                                      = "[00ff00]";
    subC.text += playerEquipReference.OptionLabel(e.subOption3.option, e.subOption3.value);
    maxTranscend.SetActive(false);
    // Only pieces requiring level 60 and at +20 or higher are eligible; anything else shows the
    // relic-only notice.
    bool isUltimate = (e.levelReq == 60) && !(e.enhanceLevel < 20);
    if (isUltimate)
    {
      notRelic.SetActive(false);
      btnProceed.SetActive(true);
    }
    else
    {
      notRelic.SetActive(true);
      btnProceed.SetActive(false);
    }
    // From +30 no further transcendence is offered.
    if (e.enhanceLevel >= 30)
    {
      notRelic.SetActive(false);
      btnProceed.SetActive(false);
      maxTranscend.SetActive(true);
    }
  }

  public void SelectCatalyst()
  {
    // Remembers whether the base was worn before the catalyst tap changes inspectingEquipped.
    transcendEquip = inspectingEquipped;
    isSelectingCatalyst = true;
    currentBtn.Deselect();
    // Switches the panel to the catalyst view with the base icon on the left and an empty catalyst
    // slot.
    InspectCatalystNull();
  }

  private void InspectCatalystNull()
  {
    tr_nameL.text = "select catalyst";
    tr_tier.text  = string.Empty;
    tr_rarity.text = string.Empty;
    tr_upgrade.text = string.Empty;
    tr_successRate.text = string.Empty;
    upgradeIcon.SetActive(false);
    // Copies the base's icon, which InspectTranscend left on the upgrade icon sprite.
    tr_iconbase.spriteName = icon.spriteName;
    tr_iconCats.spriteName = string.Empty;
    upgradeInfo.SetActive(false);
    transcendInfo.SetActive(true);
    btnProceed.SetActive(false);
    btnTranscend.SetActive(false);
  }

  private void InspectCatalyst(Equipment e)
  {
    // Tapping the base again clears the catalyst instead of using a piece as its own catalyst.
    if (e == transBase)
    {
      InspectCatalystNull();
      return;
    }
    transCatalyst = e;
    tr_iconCats.spriteName = e.id;
    tr_nameL.color = GetRarityColor(e.rarity);
    tr_nameL.text = e.m_name + " +" + e.enhanceLevel;
    tr_tier.text = "Tier : " + GetTier(e.id);
    tr_rarity.text = "Rarity : " + e.rarity.ToString();
    tr_upgrade.text = "Upgrade : +" + e.enhanceLevel;
    // The warning shows below 100 percent; the label is green from 70, amber strictly between 50
    // and 70, and red at 50 or less.
    float successRate = GetTranscendChance(e);
    if(successRate >= 100)
    {
      tr_warning.SetActive(false);
    }
    else
    {
      tr_warning.SetActive(true);
    }
    if (successRate >= 70)
    {
      tr_successRate.color = new Color(0.3f, 1f, 0.3f);
    }
    else if (successRate < 70 && successRate > 50)
    {
      tr_successRate.color = new Color(1f, 0.8f, 0.3f);
    }
    else
    {
      tr_successRate.color = new Color(1f, 0.3f, 0.3f);
    }
    tr_successRate.text = "Success Rate : " + successRate + "%";
    btnTranscend.SetActive(true);
  }

  private float GetTranscendChance(Equipment catalyst)
  {
    // Tier, tier modifier and rarity modifier are multiplied, then the catalyst's level bonus is
    // added: a tier 3 epic at +7 gives 3 × 7 × 3 + (5 + 2 × 2) = 72.
    int tier = GetTier(catalyst.id);
    int tierMod = GetTierMod(tier);
    return (tier * tierMod * GetRarityMod(catalyst.rarity)) + GetEnhancementSuccessRate(catalyst.enhanceLevel);
  }

  private int GetEnhancementSuccessRate(int lv)
  {
    int retval = 0;
    // One point per level up to +5, then two per level: +3 gives 3, +10 gives 5 + 5 × 2 = 15.
    if (lv <= 5)
    {
      retval = lv;
    }
    else
    {
      retval = 5 + ((lv-5) * 2);
    }
    return retval;
  }

  private int GetTier(string id)
  {
    int retval = 1;
    // Reads the second character of the id as the tier and caps it at 5; a non-digit makes
    // TryParse fail and set retval to 0, so the tier is 0 and GetTierMod returns 0.
    if (Int32.TryParse(id[1].ToString(), out retval))
    {
      if(retval >= 5)
      {
        retval = 5;
      }
    }
    return retval;
  }

  private int GetTierMod(int tier)
  {
    // Higher tiers get smaller modifiers, so tier × modifier is 9, 16, 21, 24 and 25 for tiers 1
    // to 5.
    int retVal = 0;
    switch (tier)
    {
      case 1:
        retVal = 9;
        break;
      case 2:
        retVal = 8;
        break;
      case 3:
        retVal = 7;
        break;
      case 4:
        retVal = 6;
        break;
      case 5:
        retVal = 5;
        break;
    }
    return retVal;
  }

  private int GetRarityMod(Rarity r)
  {
    // Common 1, rare 2, epic 3; any other rarity gives 0, which zeroes the tier part of the
    // chance.
    int retVal = 0;
    switch (r)
    {
      case Rarity.common:
        retVal = 1;
        break;
      case Rarity.rare:
        retVal = 2;
        break;
      case Rarity.epic:
        retVal = 3;
        break;
    }
    return retVal;
  }


  /// <summary>
  /// this function will be called when player taps Transcend button in ultimate equip only.
  /// </summary>
  public void Transcend()
  {
    // The chance is read before the catalyst reference is cleared; a new catalyst must be chosen
    // for each attempt.
    float success = GetTranscendChance(transCatalyst);
    transCatalyst = null;
    float random = UnityEngine.Random.Range(0, 100);
    if(random < success)
    {
      transResult = Anvil.TranscendResult.success;
    }
    else
    {
      // On a failed first roll a second 0 to 99 roll splits evenly: 0 to 49 degrade, 50 to 99
      // plain failure. With a 72 percent chance each ends up at 14 percent.
      random = UnityEngine.Random.Range(0, 100);
      if (random < 50)
      {
        transResult = Anvil.TranscendResult.degrade;
      }
      else
      {
        transResult = Anvil.TranscendResult.fail;
      }
    }
    // Reuses the appraisal start clip as the opening sound.
    if (appraiseStart)
    {
      m_audio.PlayOneShot(appraiseStart);
    }
    StartCoroutine(TranscendSeq());
  }

  private IEnumerator TranscendSeq()
  {
    // isAppraising blocks taps and mode switches and the action buttons are hidden until
    // TranscendDone restores both.
    isAppraising = true;
    bsButtons.SetActive(false);
    tr_vfx_start.Play();
    tr_flash.PlayForward();
    // After 1.2 seconds the catalyst icon is cleared and the flash reverses, then 1.5 seconds pass
    // before the anvil starts.
    yield return new WaitForSeconds(1.2f);
    if (transcendScatter)
    {
      m_audio.PlayOneShot(transcendScatter);
    }
    tr_vfx_scatter.Play();
    tr_iconCats.spriteName = string.Empty;
    tr_flash.PlayReverse();
    yield return new WaitForSeconds(1.5f);
    StartTranscending();
  }

  private void StartTranscending()
  {
    // Holds the level before and after for the anvil: a success on a +20 base passes 20 and 21, a
    // degrade passes 20 and 19, a failure passes 20 twice.
    int[] lv = new int[2];
    lv[0] = transBase.enhanceLevel;
    switch (transResult)
    {
      case Anvil.TranscendResult.success:
        lv[1] = transBase.enhanceLevel + 1;
        break;
      case Anvil.TranscendResult.degrade:
        lv[1] = transBase.enhanceLevel - 1;
        break;
      default:
        lv[1] = transBase.enhanceLevel;
        break;
    }
    anvil.StartTranscend(this, transResult, transBase.id, lv);
  }

  public void TranscendDone()
  {
    // Clears the busy state set by TranscendSeq before handling the outcome.
    isAppraising = false;
    bsButtons.SetActive(true);
    // A plain failure changes nothing and just returns to the empty transcend panel.
    if (transResult == Anvil.TranscendResult.fail)
    {
      CancelTranscend();
      scrollView.ResetPosition();
      return;
    }
    bool success = transResult == Anvil.TranscendResult.success;
    // Success adds one level and degrade removes one; worn pieces are changed through transBase,
    // which is the worn field itself.
    if (transcendEquip)
    {
      if (success)
      {
        transBase.enhanceLevel += 1;
      }
      else
      {
        transBase.enhanceLevel -= 1;
      }
      switch (transBase.type)
      {
        case EquipmentType.armor:
          t_armor.AssignValue(armor.id, "+" + transBase.enhanceLevel);
          // Each worn slot's label is redrawn and its sub-options are transcended with the success
          // flag.
          playerEquipReference.TranscendSubOption(EquipmentType.armor, success);
          break;
        case EquipmentType.glove:
          t_glove.AssignValue(glove.id, "+" + transBase.enhanceLevel);
          playerEquipReference.TranscendSubOption(EquipmentType.glove, success);
          break;
        case EquipmentType.shoes:
          t_shoes.AssignValue(shoes.id, "+" + transBase.enhanceLevel);
          playerEquipReference.TranscendSubOption(EquipmentType.shoes, success);
          break;
        case EquipmentType.weapon:
          t_weapon.AssignValue(weapon.id, "+" + transBase.enhanceLevel);
          playerEquipReference.TranscendSubOption(EquipmentType.weapon, success);
          break;
      }
    }
    else
    {
      if (success)
      {
        transBase.enhanceLevel += 1;
      }
      else
      {
        transBase.enhanceLevel -= 1;
      }
      // Carried pieces are changed locally and in the InventoryManager at the base's saved index.
      InventoryManager.instance.TranscendEquipment(transBaseIndex, success);
      blacksmithItems[transBaseIndex].AssignValue(eq[transBaseIndex].id, "+" + transBase.enhanceLevel);
    }
    // Leaves catalyst mode and clears the panel whatever the outcome.
    CancelTranscend();
    scrollView.ResetPosition();
  }

  public void CancelTranscend()
  {
    // Deselects the highlighted button and returns to choosing a base.
    isSelectingCatalyst = false;
    currentBtn.Deselect();
    InspectTranscendNull();
  }

  public void GetOptionsStrings(out string[] opts)
  {
    opts = new string[3];
    // Fills three sub-option labels of the base: worn bases are read directly, carried ones are
    // read back from the stored JSON at transBaseIndex.
    Equipment transcended = ScriptableObject.CreateInstance<Equipment>();
    if (transcendEquip)
    {
      transcended = transBase;
    }
    else
    {
      JsonUtility.FromJsonOverwrite(im.equipmentData[transBaseIndex], transcended);
    }
    opts[0] = playerEquipReference.OptionLabel(transcended.subOption1.option, transcended.subOption1.value);
    opts[1] = playerEquipReference.OptionLabel(transcended.subOption2.option, transcended.subOption2.value);
    opts[2] = playerEquipReference.OptionLabel(transcended.subOption3.option, transcended.subOption3.value);
  }

  public void TransRemoveMats()
  {
    // Removes the carried piece at selectedIndex, which after catalyst selection is the catalyst's
    // index, then redraws the list.
    inventoryReference.DeleteByIndex(selectedIndex, ItemCategory.equip);
    RefreshInventory();
  }

  #endregion

  #endregion

  #region Appraisal

  private float GetAppraiseCostModifier(Rarity rar)
  {
    // Appraisal costs the sell price times 2 for common, 2.5 for rare and 3 for epic; any other
    // rarity gives 0.
    float retVal = 0;
    switch (rar)
    {
    case Rarity.common:
      retVal = 2;
      break;
    case Rarity.rare:
      retVal = 2.5f;
      break;
    case Rarity.epic:
      retVal = 3;
      break;
    }
    return retVal;
  }

  public void Appraise()
  {
    // Refuses to appraise when more sub-options are locked than the rarity allows.
    if (lockCount > maxLock)
    {
      return;
    }
    if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
    {
      // The button is disabled and isAppraising is raised so nothing can change selected until
      // AppraiseDone.
      btnAppraise.GetComponent<UIButton>().isEnabled = false;
      if (appraiseStart)
      {
        m_audio.PlayOneShot(appraiseStart);
      }
      if (appraiseStartFx)
      {
        appraiseStartFx.Play();
      }
      GameDataManager.instance.Appraise();
      isAppraising = true;
      // iTween drives a 0 to 1 value over one second, calling UpdateTransparency by name on every
      // step and WaitForAppraisal at the end.
      iTween.ValueTo(gameObject,
                     iTween.Hash("from",
                                 0,
                                 "to",
                                 1,
                                 "time",
                                 1.0f,
                                 "onupdate",
                                 "UpdateTransparency",
                                 "oncomplete",
                                 "WaitForAppraisal")
      );
    }
  }

  private void WaitForAppraisal()
  {
    // Adds a 0.4 second pause after the flash before applying the reroll.
    Invoke("AppraiseDone", .4f);
  }

  private void AppraiseDone()
  {
    // Clears the busy state and re-enables the button before showing the result.
    isAppraising = false;
    btnAppraise.GetComponent<UIButton>().isEnabled = true;
    if (appraiseDone)
    {
      m_audio.PlayOneShot(appraiseDone);
    }
    if (appraiseDoneFx)
    {
      appraiseDoneFx.Play();
    }
    if (inspectingEquipped)
    {
      // Rerolls a worn piece's unlocked sub-options in place; prevSelected is set first so
      // InspectUpgrade keeps the locks.
      playerEquipReference.RerollSubOption(selected.type, new[] { locked_subA, locked_subB, locked_subC });
      prevSelected = selected;
      InspectUpgrade(selected);
    }
    else
    {
      InventoryManager im = InventoryManager.instance;
      // Rerolls the stored entry, then reads it back from its JSON into a new object that replaces
      // the list entry, so the panel shows the stored result.
      im.RerollSubOption(selectedIndex, new[] { locked_subA, locked_subB, locked_subC });
      Equipment rerolled = ScriptableObject.CreateInstance<Equipment>();
      JsonUtility.FromJsonOverwrite(im.equipmentData[selectedIndex], rerolled);
      eq[selectedIndex] = rerolled;
      prevSelected      = eq[selectedIndex];
      InspectUpgrade(eq[selectedIndex]);
    }
    // Fades the flash back out over 0.2 seconds.
    iTween.ValueTo(gameObject,
                   iTween.Hash("from",
                               1,
                               "to",
                               0,
                               "time",
                               .2f,
                               "onupdate",
                               "UpdateTransparency")
    );
  }

  private void UpdateTransparency(float val)
  {
    // Skips the colour write when the tween repeats the same value.
    if (val == transparency)
    {
      return;
    }
    transparency             = val;
    appraiseFlash.color = new Color(1, 1, 1, transparency);
  }

  private void ResetAppraisalLock()
  {
    // Clears all three locks and resets their captions and icons.
    locked_subA = locked_subB = locked_subC = false;
    btnLock_subA.text = "Lock A";
    btnLock_subB.text = "Lock B";
    btnLock_subC.text = "Lock C";
    lockIcons[0].spriteName = locked_subA ? "appraise_locked" : "appraise_normal";
    lockIcons[1].spriteName = locked_subB ? "appraise_locked" : "appraise_normal";
    lockIcons[2].spriteName = locked_subC ? "appraise_locked" : "appraise_normal";
  }

  private void ShowLocker()
  {
    // Shows all three lock icons and lock buttons; SetLockableStats then hides those the rarity
    // lacks.
    lockIcons[0].transform.gameObject.SetActive(true);
    lockIcons[1].transform.gameObject.SetActive(true);
    lockIcons[2].transform.gameObject.SetActive(true);
    btnLock_subA.transform.parent.gameObject.SetActive(true);
    btnLock_subB.transform.parent.gameObject.SetActive(true);
    btnLock_subC.transform.parent.gameObject.SetActive(true);
  }

  private void HideLocker()
  {
    lockIcons[0].transform.gameObject.SetActive(false);
    lockIcons[1].transform.gameObject.SetActive(false);
    lockIcons[2].transform.gameObject.SetActive(false);
    btnLock_subA.transform.parent.gameObject.SetActive(false);
    btnLock_subB.transform.parent.gameObject.SetActive(false);
    btnLock_subC.transform.parent.gameObject.SetActive(false);
  }

  public void LockA()
  {
    // Each toggle flips one lock, updates its caption and icon, and recomputes the price.
    locked_subA = !locked_subA;
    btnLock_subA.text = locked_subA ? "Unlock A" : "Lock A";
    lockIcons[0].spriteName = locked_subA ? "appraise_locked" : "appraise_normal";
    GetAppraisalCost();
  }

  public void LockB()
  {
    locked_subB = !locked_subB;
    btnLock_subB.text = locked_subB ? "Unlock B" : "Lock B";
    lockIcons[1].spriteName = locked_subB ? "appraise_locked" : "appraise_normal";
    GetAppraisalCost();
  }

  public void LockC()
  {
    locked_subC = !locked_subC;
    btnLock_subC.text = locked_subC ? "Unlock C" : "Lock C";
    lockIcons[2].spriteName = locked_subC ? "appraise_locked" : "appraise_normal";
    GetAppraisalCost();
  }

  public void GetAppraisalCost()
  {
    // Counts the active locks from the three flags.
    lockCount = 0;
    if (locked_subA)
    {
      lockCount++;
    }
    if (locked_subB)
    {
      lockCount++;
    }
    if (locked_subC)
    {
      lockCount++;
    }
    float prev = tempCost;
    price_appraise.text = string.Empty;
    // One lock adds 10 percent, two or three add 30 percent: a 2500 base becomes 2750 with one
    // lock and 3250 with two.
    if (lockCount == 1)
    {
      prev = tempCost * 1.1f;
    }
    else if (lockCount == 2)
    {
      prev = tempCost * 1.3f;
    }
    else if (lockCount == 3)
    {
      prev = tempCost * 1.3f;
    }
    // Any lock colours the price green.
    if (lockCount > 0)
    {
      price_appraise.text = "[00ff00]";
    }
    price_appraise.text += string.Format("{0:0,0}", prev);
    if (lockCount > 0)
    {
      price_appraise.text += "[-]";
    }
    // Too many locks replace the price with a notice; Appraise refuses in the same case.
    if (lockCount > maxLock)
    {
      price_appraise.text = "[ff5500]All stat locked[-]";
    }
    // The surcharged price becomes the fee Appraise charges.
    cost = prev;
  }

  public void SetLockableStats(Rarity r)
  {
    // In upgrade mode every lock widget is hidden and nothing else changes.
    if (selectedMenu == Blacksmith.upgrade)
    {
      lockIcons[0].transform.gameObject.SetActive(false);
      lockIcons[1].transform.gameObject.SetActive(false);
      lockIcons[2].transform.gameObject.SetActive(false);
      btnLock_subA.transform.parent.gameObject.SetActive(false);
      btnLock_subB.transform.parent.gameObject.SetActive(false);
      btnLock_subC.transform.parent.gameObject.SetActive(false);
      return;
    }
    lockIcons[0].transform.gameObject.SetActive(true);
    lockIcons[1].transform.gameObject.SetActive(true);
    lockIcons[2].transform.gameObject.SetActive(true);
    subA.gameObject.SetActive(true);
    subB.gameObject.SetActive(true);
    subC.gameObject.SetActive(true);
    btnLock_subA.transform.parent.gameObject.SetActive(true);
    btnLock_subB.transform.parent.gameObject.SetActive(true);
    btnLock_subC.transform.parent.gameObject.SetActive(true);
    switch (r)
    {
    // Common pieces show only sub-option A and no lock buttons.
    case Rarity.common:
      lockIcons[0].transform.gameObject.SetActive(false);
      subB.gameObject.SetActive(false);
      subC.gameObject.SetActive(false);
      btnLock_subA.transform.parent.gameObject.SetActive(false);
      btnLock_subB.transform.parent.gameObject.SetActive(false);
      btnLock_subC.transform.parent.gameObject.SetActive(false);
      break;
    // Rare pieces show two sub-options and allow one lock; epic pieces show three and allow two.
    case Rarity.rare:
      subC.gameObject.SetActive(false);
      btnLock_subC.transform.parent.gameObject.SetActive(false);
      maxLock = 1;
      break;
    case Rarity.epic:
      maxLock = 2;
      break;
    }
  }

  #endregion

  #region Dismantle

  private void InspectDismantleNull()
  {
    // Clears the dismantle panel to its empty state.
    if (!dismantleInspector.gameObject.activeSelf)
    {
      dismantleInspector.gameObject.SetActive(true);
    }
    d_icon.spriteName = string.Empty;
    d_nameL.text      = "select equipment";
    d_price.text      = "-";
    res_1.spriteName  = string.Empty;
    res_2.spriteName  = string.Empty;
    amt_1.text        = string.Empty;
    amt_2.text        = string.Empty;
  }

  private void InspectDismantle(Equipment e)
  {
    // Clears first so the previous piece's results do not remain.
    InspectDismantleNull();
    Color rarColor;
    if (e.rarity == Rarity.rare)
    {
      rarColor = new Color(0f, 1f, 1f);
    }
    else if (e.rarity == Rarity.epic)
    {
      rarColor = new Color(1f, .5f, 0f);
    }
    else
    {
      rarColor = Color.white;
    }
    d_nameL.color     = rarColor;
    // Integer halving: a piece selling for 155 costs 77 to dismantle.
    cost              = e.sellPrice / 2;
    d_price.text      = string.Format("{0:0,0}", cost);
    d_icon.spriteName = e.id;
    d_nameL.text      = e.m_name + " +" + e.enhanceLevel;
    // The outcome is rolled now and only granted by DismantleDone.
    GetDismantleResult(e);
    btnDismantle.gameObject.SetActive(true);
  }

  private void GetDismantleResult(Equipment e)
  {
    // Reads the two characters after the first as the tier number; int.Parse throws if they are
    // not digits.
    string tier = e.id[1].ToString() + e.id[2].ToString();
    int level = int.Parse(tier);
    // if unupgraded
    if(e.enhanceLevel == 0)
    {
      material_1 = InventoryManager.GetIngotMaterial(level);
      mat_amt_1  = GetMaterialAmount(true, e.type, material_1);
      if (e.type != EquipmentType.armor)
      {
        material_2 = InventoryManager.GetClothMaterial(level);
        mat_amt_2  = GetMaterialAmount(true, e.type, material_2);
      }
      else
      {
        material_2 = CraftMaterials.none;
        mat_amt_2  = 0;
      }
    }
    else
    {
      // Upgraded armor always gives dull gems plus ingots.
      if (e.type == EquipmentType.armor)
      {
        material_1 = CraftMaterials.dull_gem;
        // Integer division runs before CeilToInt, so +5 gives 5 / 2 = 2 and a gem count of 2 to 5.
        mat_amt_1 = UnityEngine.Random.Range(Mathf.CeilToInt(e.enhanceLevel / 2), e.enhanceLevel + 1);
        material_2 = InventoryManager.GetIngotMaterial(level);
        mat_amt_2  = GetMaterialAmount(true, e.type, material_2);
      }
      else
      {
        // Other upgraded pieces have an even chance of gems plus either ingots or cloth, or ingots
        // plus cloth with no gems.
        bool withGem = UnityEngine.Random.Range(0, 2) == 0;
        if (withGem)
        {
          material_1 = CraftMaterials.dull_gem;
          mat_amt_1 = UnityEngine.Random.Range(Mathf.CeilToInt(e.enhanceLevel / 2), e.enhanceLevel + 1);
          if(UnityEngine.Random.Range(0,2)== 0)
          {
            material_2 = InventoryManager.GetIngotMaterial(level);
            mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
          }
          else
          {
            material_2 = InventoryManager.GetClothMaterial(level);
            mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
          }
        }
        else
        {
          material_1 = InventoryManager.GetIngotMaterial(level);
          mat_amt_1 = GetMaterialAmount(true, e.type, material_1);
          material_2 = InventoryManager.GetClothMaterial(level);
          mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
        }
      }
    }
    // Rare results are doubled and epic results multiplied by five, so a rare piece's 2 to 5 gems
    // become 4 to 10.
    switch (e.rarity)
    {
    case Rarity.rare:
      mat_amt_1 *= 2;
      mat_amt_2 *= 2;
      break;
    case Rarity.epic:
      mat_amt_1 *= 5;
      mat_amt_2 *= 5;
      break;
    }
  }

  private int GetMaterialAmount(bool main, EquipmentType type, CraftMaterials mat)
  {
    // A none material yields 0; otherwise the amount is rolled, with armor at 3 to 6 and other
    // types at 2 to 5 in both branches.
    if (mat == CraftMaterials.none) return 0;
    int retVal = 0;
    int min;
    int max;
    if (main)
    {
      switch (type)
      {
      case EquipmentType.armor:
        min = 3;
        max = 6;
        break;
      default:
        min = 2;
        max = 5;
        break;
      }
    }
    else
    {
      switch (type)
      {
      case EquipmentType.armor:
        min = 3;
        max = 6;
        break;
      default:
        min = 2;
        max = 5;
        break;
      }
    }
    // The integer Range excludes its upper bound, so max + 1 makes max reachable.
    retVal = UnityEngine.Random.Range(min, max + 1);
    return retVal;
  }

  public void Dismantle()
  {
    // Epic gear and gear at +5 or higher ask for confirmation first. Everything else is dismantled
    // at once. The inventory piece at selectedIndex is checked, since tapping worn gear changes
    // selected.
    if(eq[selectedIndex].rarity == Rarity.epic || eq[selectedIndex].enhanceLevel >= 5)
    {
      DismantlePrompt();
    }
    else
    {
      ProceedDismantle();
    }
  }

  public void ProceedDismantle()
  {
    // Nothing happens unless the fee is accepted; the confirmation prompt is then closed if it was
    // open.
    if(MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
    {
      if (dismantleNotif.activeSelf)
      {
        dismantleNotif.SetActive(false);
      }
      // isDismantling blocks taps and mode switches until DismantleDone, and the button is
      // disabled.
      isDismantling                                  = true;
      btnDismantle.GetComponent<UIButton>().isEnabled = false;
      if (dismantleClip)
      {
        m_audio.PlayOneShot(dismantleClip);
      }
      if (dismantleFx)
      {
        dismantleFx.Play();
      }
      GameDataManager.instance.Dismantle();
      // Results are applied after one second by name through Invoke.
      Invoke("DismantleDone", 1.0f);
    }
  }

  public void CancelDismantle()
  {
    dismantleNotif.SetActive(false);
  }

  private void DismantlePrompt()
  {
    dismantleNotif.SetActive(true);
  }

  private void DismantleDone()
  {
    // Clears the busy state and the highlight before granting results.
    isDismantling = false;
    if (currentBtn)
    {
      currentBtn.Deselect();
    }
    btnDismantle.GetComponent<UIButton>().isEnabled = true;
    if (dismantleDoneClip)
    {
      m_audio.PlayOneShot(dismantleDoneClip);
    }
    // Only materials with a positive amount are shown and added, so the empty second slot for
    // plain armor is skipped.
    if (mat_amt_1 > 0)
    {
      res_1.spriteName = material_1.ToString();
      amt_1.text       = mat_amt_1.ToString();
      inventoryReference.AddMaterial(material_1.ToString(), mat_amt_1);
    }
    if (mat_amt_2 > 0)
    {
      res_2.spriteName = material_2.ToString();
      amt_2.text       = mat_amt_2.ToString();
      inventoryReference.AddMaterial(material_2.ToString(), mat_amt_2);
    }
    // Removes the carried piece at selectedIndex, then reloads the list so the buttons shift to
    // match.
    inventoryReference.DeleteByIndex(selectedIndex, ItemCategory.equip);
    inventoryReference.RefreshMaterial();
    d_icon.spriteName = string.Empty;
    d_nameL.text      = "select equipment";
    d_price.text      = "-";
    RefreshInventory();
    btnDismantle.gameObject.SetActive(false);
  }

  public void DismantleAllCommon()
  {
    // Sums half the sell price of each common piece, by integer division; the prompt only opens
    // when the total is positive.
    PriceSum = 0;
    foreach (Equipment e in inventoryReference.eq)
    {
      if(e.rarity == Rarity.common)
      {
        PriceSum += e.sellPrice / 2;
      }
    }
    string priceText = string.Format("{0:0,0}", PriceSum);
    if(PriceSum > 0)
    {
      bulkDismantleNotif.SetActive(true);
      bulkDismantleNotif.transform.Find("Sprite/Label").GetComponent<UILabel>().text = "Dismantle all Common gears?\n([ffff00]" + priceText + " G[-])";
    }
  }

  public void ProceedBulkDismantle()
  {
    // ProceedBulkDismantle returns without changes if the total fee is refused.
    if (!MainMenu.instance.CanSpendGold(PriceSum))
      return;

    bulkResult.Clear();
    bulkResult = new Dictionary<string, int>();

    gearIndexes.Clear();
    gearIndexes = new List<int>();
    // Rolls each common piece's materials into bulkResult and records its index.
    for (int i = inventoryReference.eq.Count, j = 0; j < i; j++)
    {
      Equipment e = inventoryReference.eq[j];
      if(e.rarity == Rarity.common)
      {
        GetBulkDismantleResult(e);
        gearIndexes.Add(j);
      }
    }

    // sort to descending order
    gearIndexes.Sort(new SortIntDescending());
    // Indexes were sorted from high to low, so each removal leaves the lower indexes still to be
    // removed in place: indexes 1, 4 and 7 are removed as 7, 4, 1.
    foreach (int i in gearIndexes)
    {
      im.RemoveAt(i, ItemCategory.equip);
      GameDataManager.instance.Dismantle();
    }

    // Rebuilds the inventory's equipment view after the removals.
    inventoryReference.HardResetEquipBox();

    foreach (KeyValuePair<string, int> pair in bulkResult)
    {
      // The "none" entry from plain armor is left out of the notifications.
      if(pair.Key != "none")
      {
        GetItemNotification.instance.AddItem(pair.Key, string.Empty, pair.Value, ItemCategory.material);
      }
    }

    bulkResult.Clear();
    gearIndexes.Clear();

    // Blanks the first 60 buttons, which needs at least that many in the table, before
    // RefreshInventory fills them again.
    for (int i = 0; i < 60; i++)
    {
      blacksmithItems[i].AssignValue(string.Empty, string.Empty);
    }

    inventoryReference.RefreshMaterial();
    // refresh inventory
    RefreshInventory();

    // hide notification
    bulkDismantleNotif.SetActive(false);
    GetItemNotification.instance.Show(false);
    InspectDismantleNull();
    btnDismantle.gameObject.SetActive(false);
  }

  /// <summary>
  /// Orders integers from largest to smallest for the removal loop above.
  /// </summary>
  private class SortIntDescending : IComparer<int>
  {
    int IComparer<int>.Compare(int a, int b)
    {
      if (a > b)
        return -1;
      if (a < b)
        return 1;
      return 0; // equal
    }
  }

  public void CancelBulkDismantle()
  {
    if(bulkDismantleNotif.activeSelf)
    {
      bulkDismantleNotif.SetActive(false);
    }
  }

  /// <summary>
  /// Same tier and roll rules as a single dismantle, except every upgraded piece gives gems and no
  /// rarity multiplier is applied.
  /// </summary>
  private void GetBulkDismantleResult(Equipment e)
  {
    string tier = e.id[1].ToString() + e.id[2].ToString();
    int level = int.Parse(tier);
    // if unupgraded
    if (e.enhanceLevel == 0)
    {
      material_1 = InventoryManager.GetIngotMaterial(level);
      mat_amt_1 = GetMaterialAmount(true, e.type, material_1);
      if (e.type != EquipmentType.armor)
      {
        material_2 = InventoryManager.GetClothMaterial(level);
        mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
      }
      else
      {
        material_2 = CraftMaterials.none;
        mat_amt_2 = 0;
      }
    }
    else
    {
      material_1 = CraftMaterials.dull_gem;
      mat_amt_1 = UnityEngine.Random.Range(Mathf.CeilToInt(e.enhanceLevel / 2), e.enhanceLevel + 1);
      if (e.type == EquipmentType.armor)
      {
        material_2 = InventoryManager.GetIngotMaterial(level);
        mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
      }
      else
      {
        if(UnityEngine.Random.Range(0, 2) == 0)
        {
          material_2 = InventoryManager.GetIngotMaterial(level);
          mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
        }
        else
        {
          material_2 = InventoryManager.GetClothMaterial(level);
          mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
        }
      }
    }
    // Totals are accumulated per material name, so three pieces giving copper ingots add into one
    // entry.
    if(!bulkResult.ContainsKey(material_1.ToString()))
    {
      bulkResult.Add(material_1.ToString(), mat_amt_1);
    }
    else
    {
      bulkResult[material_1.ToString()] += mat_amt_1;
    }
    if (!bulkResult.ContainsKey(material_2.ToString()))
    {
      bulkResult.Add(material_2.ToString(), mat_amt_2);
    }
    else
    {
      bulkResult[material_2.ToString()] += mat_amt_2;
    }
  }

  #endregion

  #region Socketing

  private void InspectSocketNull()
  {
    // Clears the socket panel to its empty state.
    if (!socketingInspector.gameObject.activeSelf)
    {
      socketingInspector.gameObject.SetActive(true);
    }
    s_icon.spriteName  = string.Empty;
    s_nameL.text       = "select equipment";
    s_iconA.spriteName = string.Empty;
    s_slotA.text       = string.Empty;
    s_iconB.spriteName = string.Empty;
    s_slotB.text       = string.Empty;
  }

  private void InspectSocket(Equipment e)
  {
    InspectSocketNull();
    Color rarColor;
    if (e.rarity == Rarity.rare)
    {
      rarColor = new Color(0f, 1f, 1f);
    }
    else if (e.rarity == Rarity.epic)
    {
      rarColor = new Color(1f, .5f, 0f);
    }
    else
    {
      rarColor = Color.white;
    }
    s_nameL.color = rarColor;
    s_icon.spriteName = e.id;
    s_nameL.text = e.m_name + " +" + e.enhanceLevel;
    // The slot icon comes from the jewel set in that slot; an empty slot shows a grey notice.
    s_iconA.spriteName = playerEquipReference.GetSocketJewelName(e.socket1.option);
    if (e.socket1.option != Options.None)
    {
      s_slotA.text = playerEquipReference.OptionLabel(e.socket1.option, e.socket1.value);
    }
    else
    {
      s_slotA.text = "[888888]empty socket slot";
    }
    s_iconB.spriteName = playerEquipReference.GetSocketJewelName(e.socket2.option);
    if (e.socket2.option != Options.None)
    {
      s_slotB.text = playerEquipReference.OptionLabel(e.socket2.option, e.socket2.value);
    }
    else
    {
      s_slotB.text = "[888888]empty socket slot";
    }
  }

  public void SelectSlotA()
  {
    // Slot A and slot B open the same selector, differing only in the slot flag.
    OpenJewelSelector(true);
  }

  public void SelectSlotB()
  {
    OpenJewelSelector(false);
  }

  private void OpenJewelSelector(bool slotA)
  {
    // Blocked while a socketing animation is running, since isAppraising is raised until SetDone.
    if(isAppraising)
    {
      return;
    }
    for (int i = 0; i < jewels.Length; i++)
    {
      // Refreshes every jewel button so counts reflect materials used since the last opening.
      jewels[i].Refresh();
    }
    isSlotA = slotA;
    socketingWindow.gameObject.SetActive(true);
    // Clicks the jewel at jewelIndex, which starts at 0 and then keeps the last choice.
    jewels[jewelIndex].OnClick();
    trail1.ResetToBeginning();
    trail2.ResetToBeginning();
  }

  public void SelectJewel(string id, int amount, Vector3 pos, int indx)
  {
    // Jewel buttons pass a 1-based index, stored 0-based to address the jewels array.
    jewelIndex = indx - 1;

    if (!jewelHighlight.gameObject.activeSelf)
      jewelHighlight.gameObject.SetActive(true);

    jewelHighlight.position = pos;

    // The socket button appears only when at least one of the jewel is owned.
    if (amount <= 0)
    {
      socketBtn.SetActive(false);
    }
    else
    {
      socketBtn.SetActive(true);
    }
    string jewelName = string.Empty;
    // The last character of the id sets the name colour and the rarity used for the roll: c
    // common, r rare, e epic.
    switch (id[id.Length - 1])
    {
    case 'c':
      jewelName += "[ffffff]";
      jewelR = Rarity.common;
      break;
    case 'r':
      jewelName += "[00ffff]";
      jewelR = Rarity.rare;
      break;
    case 'e':
      jewelName += "[ff7700]";
      jewelR = Rarity.epic;
      break;
    }
    jewelName += im.materialDatabase.GetItem(id).m_name;
    s_jewelName.text = jewelName;
    HideJewelInfo();
    // The kind comes from a substring of the id and selects one of the three info panels as
    // jewelType 0, 1 or 2.
    if (id.Contains("courage"))
    {
      s_jewelInfo.text = "grants the power to enhance skills";
      jewelOptionsInfo[0].SetActive(true);
      jewelType = 0;
    }
    else if (id.Contains("protection"))
    {
      s_jewelInfo.text = "grants the power to enhance fury";
      jewelOptionsInfo[1].SetActive(true);
      jewelType = 1;
    }
    else if (id.Contains("endurance"))
    {
      s_jewelInfo.text = "grants the power to enhance durability";
      jewelOptionsInfo[2].SetActive(true);
      jewelType = 2;
    }
    jewelId = id;
  }

  private void HideJewelInfo()
  {
    jewelOptionsInfo[0].SetActive(false);
    jewelOptionsInfo[1].SetActive(false);
    jewelOptionsInfo[2].SetActive(false);
  }

  public void ConfirmSocket()
  {
    // Closes the selector first, then consumes one jewel and removes its entry when none remain.
    CancelSocket();
    if (socketStart)
    {
      m_audio.PlayOneShot(socketStart);
    }
    im.ReduceMaterial(jewelId, 1);
    if (im.materialDatabase.GetItem(jewelId).amount == 0)
    {
      inventoryReference.DeleteMaterialByKey(jewelId);
    }
    jewels[jewelIndex].Refresh();
    // Keeps the menu busy until the fade-out finishes and SetDone clears the flag.
    isAppraising = true;
    iTween.ValueTo(gameObject,
                   iTween.Hash("from",
                               0,
                               "to",
                               1,
                               "time",
                               .5f,
                               "onupdate",
                               "UpdateFlash",
                               "oncomplete",
                               "WaitForSocketing")
    );
  }

  private void WaitForSocketing()
  {
    // A 0.3 second pause follows the flash before the socket is filled.
    Invoke("SocketingDone", .3f);
  }

  private void SocketingDone()
  {
    if (socketDone)
    {
      m_audio.PlayOneShot(socketDone);
    }
    // Worn pieces are rerolled through playerEquipReference; carried ones through the
    // InventoryManager and read back from JSON into a new list entry.
    if (inspectingEquipped)
    {
      playerEquipReference.RerollSocketOption(selected.type, jewelType, jewelR, isSlotA);
      prevSelected = selected;
      InspectSocket(selected);
    }
    else
    {
      InventoryManager im = InventoryManager.instance;
      im.RerollSocketOption(selectedIndex, jewelType, jewelR, isSlotA);
      Equipment rerolled = ScriptableObject.CreateInstance<Equipment>();
      JsonUtility.FromJsonOverwrite(im.equipmentData[selectedIndex], rerolled);
      eq[selectedIndex] = rerolled;
      prevSelected      = eq[selectedIndex];
      InspectSocket(eq[selectedIndex]);
    }
    // Fades the flash out, and SetDone releases the busy flag when the fade ends.
    iTween.ValueTo(gameObject,
                   iTween.Hash("from",
                               1,
                               "to",
                               0,
                               "time",
                               .3f,
                               "onupdate",
                               "UpdateFlash",
                               "oncomplete",
                               "SetDone")
    );
    // The trail plays on the slot that was filled.
    if (isSlotA)
    {
      trail1.PlayForward();
    }
    else
    {
      trail2.PlayForward();
    }
  }

  private void SetDone()
  {
    // Releases the busy flag set by ConfirmSocket.
    isAppraising = false;
  }

  public void CancelSocket()
  {
    socketingWindow.gameObject.SetActive(false);
    jewelHighlight.gameObject.SetActive(false);
  }

  private void UpdateFlash(float val)
  {
    // Flashes only the slot chosen when the selector opened.
    if (val == transparency)
    {
      return;
    }
    transparency = val;
    if (isSlotA)
    {
      flash1.color = new Color(1, 1, 1, transparency);
    }
    else
    {
      flash2.color = new Color(1, 1, 1, transparency);
    }
  }

  #endregion

  #region Crafting

  /// <summary>
  /// Stores the blueprint's materials and fee and inspects either an equipment or a material
  /// output; cost carries the fee into Craft.
  /// </summary>
  public void BlueprintSelect(string id, CraftingGUIButton.MaterialNeed[] materials, float fee, bool isItem)
  {
    if (!isItem)
    {
      craftingItem = false;
      Equipment temp = ScriptableObject.CreateInstance<Equipment>();
      // The instance created above is replaced by the database entry.
      temp = im.equipDatabase.GetItem(id);
      inspectedBlueprint = temp;
      c_materials = materials;
      cost = fee;
      inspectCraftId = id;
      InspectCrafting(temp);
    }
    else
    {
      craftingItem = true;
      Item temp = ScriptableObject.CreateInstance<Item>();
      temp = im.materialDatabase.GetItem(id);
      inspectedBlueprintItem = temp;
      c_materials = materials;
      cost = fee;
      inspectCraftId = id;
      InspectCraftingItem(temp);
    }
  }

  private void InspectCraftingNull()
  {
    if (!craftingInspector.gameObject.activeSelf)
    {
      craftingInspector.gameObject.SetActive(true);
    }
    c_icon.spriteName = string.Empty;
    c_nameL.text      = "select equipment";
    c_price.text      = "-";
    c_mainA.text      = string.Empty;
    c_mainB.text      = string.Empty;
    c_setA.text      = string.Empty;
    c_setB.text      = string.Empty;
    for (int i = 0; i < 4; i++)
    {
      c_mat[i].spriteName = string.Empty;
      c_amount[i].text    = string.Empty;
    }
  }

  private void InspectCrafting(Equipment e)
  {
    Color rarColor;
    if (e.rarity == Rarity.rare)
    {
      rarColor = new Color(0f, 1f, 1f);
    }
    else if (e.rarity == Rarity.epic)
    {
      rarColor = new Color(1f, .5f, 0f);
    }
    else
    {
      rarColor = Color.white;
    }
    c_nameL.color       = rarColor;
    c_icon.spriteName   = e.id;
    c_nameL.text        = e.m_name;
    c_mainA.text        = playerEquipReference.OptionLabel(e.mainOption1.option, e.mainOption1.value);
    c_mainB.text        = playerEquipReference.OptionLabel(e.mainOption2.option, e.mainOption2.value);
    c_price.text        = string.Format("{0:0,0}", cost);
    c_setA.text         = string.Empty;
    c_setB.text         = string.Empty;
    passedMaterial      = 0;
    for (int i = 0; i < 4; i++)
    {
      // A common or rare slot needs a piece of equipment: the blueprint id with its last character
      // replaced by c or r.
      switch (c_materials[i].material)
      {
      case CraftMaterials.common:
        matId             = ForceToCommon(e.id);
        break;
      case CraftMaterials.rare:
        matId             = ForceToRare(e.id);
        break;
      // An empty slot counts as satisfied.
      case CraftMaterials.none:
        matId = string.Empty;
        c_amount[i].text = string.Empty;
        break;
      default:
        matId             = c_materials[i].material.ToString();
        break;
      }
      c_mat[i].spriteName = matId;
      if (!string.IsNullOrEmpty(matId))
      {
        int invAmt        = 0;
        int needed        = c_materials[i].amount;
        // An equipment ingredient counts as 1 when any matching piece is carried, so a slot
        // needing one piece is met by one.
        if(c_materials[i].material == CraftMaterials.common || c_materials[i].material == CraftMaterials.rare)
        {
          Equipment check = inventoryReference.returnEquipById(matId);
          if(check != null)
          {
            invAmt = 1;
          }
          else
          {
            invAmt = 0;
          }
        }
        else
        {
          // Material ingredients are counted from the inventory by material name.
          Item sample = inventoryReference.returnMaterialById(c_materials[i].material.ToString());
          if (sample != null)
          {
            invAmt = sample.amount;
          }
          else
          {
            invAmt = 0;
          }
        }
        c_amount[i].text = invAmt + "/" + needed;
        // Short slots turn red; met slots turn white and count toward passedMaterial.
        if (invAmt < needed)
          c_amount[i].color = Color.red;
        else
        {
          c_amount[i].color = Color.white;
          passedMaterial++;
        }
      }
      else
      {
        passedMaterial++;
      }
    }
    // The craft button appears only when every slot passed.
    if (passedMaterial == c_materials.Length)
    {
      btnCraft.SetActive(true);
    }
    else
    {
      btnCraft.SetActive(false);
    }
  }

  private void InspectCraftingItem(Item e)
  {
    // Material items show their description instead of main options and have no rarity colour.
    c_nameL.color         = Color.white;
    c_icon.spriteName     = e.id;
    c_nameL.text          = e.m_name;
    c_mainA.text          = string.Empty;
    c_mainB.text          = string.Empty;
    c_price.text          = string.Format("{0:0,0}", cost);
    c_setA.text           = e.description;
    c_setB.text           = string.Empty;
    passedMaterial        = 0;
    for (int i = 0; i < 4; i++)
    {
      switch (c_materials[i].material)
      {
      case CraftMaterials.common:
        matId               = ForceToCommon(e.id);
        break;
      case CraftMaterials.rare:
        matId               = ForceToRare(e.id);
        break;
      case CraftMaterials.none:
        matId = string.Empty;
        c_amount[i].text = string.Empty;
        break;
      default:
        matId               = c_materials[i].material.ToString();
        break;
      }
      c_mat[i].spriteName = matId;
      if (!string.IsNullOrEmpty(matId))
      {
        int invAmt          = 0;
        int needed          = c_materials[i].amount;
        if (c_materials[i].material == CraftMaterials.common || c_materials[i].material == CraftMaterials.rare)
        {
          Equipment check = inventoryReference.returnEquipById(matId);
          if (check != null)
          {
            invAmt = 1;
          }
          else
          {
            invAmt = 0;
          }
        }
        else
        {
          Item sample     = inventoryReference.returnMaterialById(c_materials[i].material.ToString());
          if (sample != null)
          {
            invAmt        = sample.amount;
          }
          else
          {
            invAmt        = 0;
          }
        }
        c_amount[i].text    = invAmt + "/" + needed;
        if (invAmt < needed)
          c_amount[i].color = Color.red;
        else
        {
          c_amount[i].color = Color.white;
          passedMaterial++;
        }
      }
      else
      {
        passedMaterial++;
      }
    }
    if (passedMaterial == c_materials.Length)
    {
      btnCraft.SetActive(true);
    }
    else
    {
      btnCraft.SetActive(false);
    }
  }
  private string ForceToCommon(string src)
  {
    // Replaces the id's last character with c; an id ending in e becomes the same id ending in c.
    return src.Substring(0, src.Length - 1) + "c";
  }

  private string ForceToRare(string src)
  {
    return src.Substring(0, src.Length - 1) + "r";
  }

  public void Craft()
  {
    if (!craftingItem)
    {
      // Equipment crafting stops and shows the inventory-full notice when no equipment space is
      // left.
      if (im.equipmentFull)
      {
        MainMenu.instance.InventoryFull();
        return;
      }
      if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
      {
        // Adds the crafted piece, starts the anvil and then consumes ingredients.
        im.AddItem(inspectCraftId, ItemCategory.equip, -1);
        anvil.StartAnvil(true, false, 0, inspectedBlueprint.id, inspectedBlueprint.m_name, GetRarityColor(inspectedBlueprint.rarity), this);
        GameDataManager.instance.Craft();
        for(int i = 0; i < 4; i++)
        {
          if (c_materials[i].material != CraftMaterials.none)
          {
            if (c_materials[i].material == CraftMaterials.common || c_materials[i].material == CraftMaterials.rare)
            {
              string matID = string.Empty;
              switch (c_materials[i].material)
              {
                case CraftMaterials.common:
                  matID = ForceToCommon(inspectedBlueprint.id);
                  break;
                case CraftMaterials.rare:
                  matID = ForceToRare(inspectedBlueprint.id);
                  break;
              }
              // Equipment ingredients are found by id and removed by index.
              int index = inventoryReference.FindIndexById(matID, ItemCategory.equip);
              inventoryReference.DeleteByIndex(index, ItemCategory.equip);
            }
            else
            {
              // Material ingredients are reduced by the needed amount, and the entry is removed
              // once none remain.
              InventoryManager.instance.ReduceMaterial(c_materials[i].material.ToString(), c_materials[i].amount);
              Item mat = im.materialDatabase.GetItem(c_materials[i].material.ToString());
              if (mat.amount <= 0)
              {
                inventoryReference.DeleteMaterialByKey(c_materials[i].material.ToString());
              }
              RefreshMaterial();
            }
          }
        }
      }
    }
    else
    {
      // Material crafting adds one item without a capacity check and consumes each non-empty slot
      // as a material.
      if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
      {
        im.AddItem(inspectCraftId, ItemCategory.material, 1);
        anvil.StartAnvil(true, false, 0, inspectedBlueprintItem.id, inspectedBlueprintItem.m_name, Color.white, this);
        GameDataManager.instance.Craft();
        for (int i = 0; i < 4; i++)
        {
          if (c_materials[i].material != CraftMaterials.none)
          {
            InventoryManager.instance.ReduceMaterial(c_materials[i].material.ToString(), c_materials[i].amount);
            Item mat = im.materialDatabase.GetItem(c_materials[i].material.ToString());
            if (mat.amount <= 0)
            {
              inventoryReference.DeleteMaterialByKey(c_materials[i].material.ToString());
            }
            RefreshMaterial();
          }
        }
      }
    }
    
  }

  public void CraftingDone()
  {
    // Reloads equipment, materials and the list, then clears the panel and hides the craft button.
    inventoryReference.RefreshEquipment();
    inventoryReference.RefreshMaterial();
    RefreshInventory();
    InspectCraftingNull();
    btnCraft.gameObject.SetActive(false);
  }

  #endregion

  #region Booster

  public void BrowseBooster()
  {
    // Steps through 0 to 3 and wraps to 0; each step maps to no gem or one of three gems.
    boosterId++;
    if(boosterId >= 4)
    {
      boosterId = 0;
    }
    switch (boosterId)
    {
      case 0:
        gemId = string.Empty;
        break;
      case 1:
        gemId = "dull_gem";
        break;
      case 2:
        gemId = "shining_gem";
        break;
      case 3:
        gemId = "radiant_gem";
        break;
    }
    // A gem with no stock is skipped by browsing again; id 0 needs no gem, so the recursion always
    // stops there at the latest.
    if (boosterId != 0)
    {
      int amount = GetGemAmount(gemId);
      if (amount == 0)
      {
        BrowseBooster();
      }
    }
    SetSelectedBooster(boosterId);
  }

  private void SetSelectedBooster(int id)
  {
    // Shows the "select" prompt for id 0 and the gem sprite with its count otherwise; rateBoost
    // follows the choice.
    selectBooster.SetActive(false);
    boosterImg.gameObject.SetActive(true);

    switch (id)
    {
      case 0:
        selectBooster.SetActive(true);
        boosterImg.gameObject.SetActive(false);
        rateBoost = 0f;
        break;
      default:
        boosterImg.spriteName = gemId;
        boosterAmount.text = "x" + GetGemAmount(gemId).ToString();
        rateBoost = GetGemRate(gemId);
        break;
    }
    // The bonus is written next to the base rate in green: 50 with a 10 point gem reads
    // "50(+10)%".
    string bonus = rateBoost > 0 ? "[00ff00](+" + rateBoost.ToString("f0") + ")[-]" : string.Empty;
    rate.text = baseRate + bonus +"%";
  }

  private int GetGemAmount(string key)
  {
    // Owned amount and success bonus are read from the material database entry for the key.
    return im.materialDatabase.GetItem(key).amount;
  }

  private float GetGemRate(string key)
  {
    return im.materialDatabase.GetItem(key).value;
  }

  private void SetBoosterGui(bool resetSelected)
  {
    // The booster button is hidden when no gem of any kind is owned.
    int total = GetGemAmount("dull_gem") + GetGemAmount("shining_gem") + GetGemAmount("radiant_gem");
    if (total == 0)
    {
      boosterBtn.gameObject.SetActive(false);
    }
    else
    {
      boosterBtn.gameObject.SetActive(true);
    }
    if (resetSelected)
    {
      // Setting the id to 4 makes the next browse wrap around to 0, which resets the booster to
      // none.
      boosterId = 4;
      BrowseBooster();
    }
    else if(!string.IsNullOrEmpty(gemId) )
    {
      // A kept choice whose gem has run out is reset to no booster.
      if (GetGemAmount(gemId) == 0)
      {
        boosterId = 4;
        BrowseBooster();
      }
    }
  }

  #endregion

  #region Buttons

  /// <summary>
  /// this function is called when Upgrade menu is selected.
  /// </summary>
  public void OpenUpgrade()
  {
    // Each mode button is ignored while an action is in progress.
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    // A closed window is opened first; pressing the current mode's button again closes it.
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
    }
    else if (selectedMenu == Blacksmith.upgrade)
    {
      CloseBlacksmith();
      return;
    }
    // Switches the mode, resets all panels, then shows the upgrade panel empty with its booster
    // hidden.
    selectedMenu = Blacksmith.upgrade;
    ResetAllWindow();
    InspectUpgradeNull();
    scrollView.ResetPosition();
    selectBooster.SetActive(true);
    boosterImg.gameObject.SetActive(false);
    boosterBtn.gameObject.SetActive(false);
  }

  /// <summary>
  /// this function is called when Appraisal menu is selected.
  /// </summary>
  public void OpenAppraisal()
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
    }
    else if (selectedMenu == Blacksmith.appraise)
    {
      CloseBlacksmith();
      return;
    }
    // Appraisal uses the same panel as upgrade; InspectUpgrade branches on the mode.
    selectedMenu = Blacksmith.appraise;
    ResetAllWindow();
    InspectUpgradeNull();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// this function is called when Transcendence menu is selected.
  /// </summary>
  public void OpenTranscendence()
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
    }
    else if (selectedMenu == Blacksmith.transcend)
    {
      CloseBlacksmith();
      return;
    }
    selectedMenu = Blacksmith.transcend;
    ResetAllWindow();
    InspectTranscendNull();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// this function is called when Dismantle menu is selected.
  /// </summary>
  public void OpenDismantle()
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
    }
    else if (selectedMenu == Blacksmith.dismantle)
    {
      CloseBlacksmith();
      return;
    }
    selectedMenu = Blacksmith.dismantle;
    ResetAllWindow();
    InspectDismantleNull();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// this function is called when Crafting menu is selected.
  /// </summary>
  public void OpenCrafting()
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
    }
    else if (selectedMenu == Blacksmith.craft)
    {
      CloseBlacksmith();
      return;
    }
    selectedMenu = Blacksmith.craft;
    ResetAllWindow();
    InspectCraftingNull();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// this function is called when Socketing menu is selected.
  /// </summary>
  public void OpenSocketing()
  {
    if (isDismantling)
    {
      return;
    }
    if (isAppraising)
    {
      return;
    }
    if (selectedMenu == Blacksmith.closed)
    {
      OpenBlacksmith();
      // ResetAllWindow below hides the socket panel again, and InspectSocketNull shows it.
      socketingInspector.gameObject.SetActive(true);
    }
    else if (selectedMenu == Blacksmith.socket)
    {
      CloseBlacksmith();
      socketingInspector.gameObject.SetActive(true);
      return;
    }
    selectedMenu = Blacksmith.socket;
    ResetAllWindow();
    InspectSocketNull();
    scrollView.ResetPosition();
  }

  /// <summary>
  /// this function will reset all inspector.
  /// </summary>
  private void ResetAllWindow()
  {
    // Hides every panel and action button, restores the upgrade panel's normal layout, writes the
    // title for the new mode, picks the item list and leaves catalyst mode.
    if (currentBtn)
    {
      currentBtn.Deselect();
    }
    equip.SetActive(false);
    invetory.SetActive(false);
    blueprint.SetActive(false);
    btnUpgrade.SetActive(false);
    maxUpgrade.SetActive(false);
    btnProceed.SetActive(false);
    notRelic.SetActive(false);
    maxTranscend.SetActive(false);
    btnAppraise.SetActive(false);
    btnDismantle.SetActive(false);
    btnCraft.SetActive(false);
    upgradeInspector.gameObject.SetActive(false);
    dismantleInspector.gameObject.SetActive(false);
    craftingInspector.gameObject.SetActive(false);
    socketingInspector.gameObject.SetActive(false);
    boosterBtn.gameObject.SetActive(false);
    upgradeIcon.SetActive(true);
    upgradeInfo.SetActive(true);
    transcendInfo.SetActive(false);
    btnTranscend.SetActive(false);
    windowTitle.text = GetTitle();
    SetItemViewer();
    isSelectingCatalyst = false;
  }

  private void SetItemViewer()
  {
    // Craft mode lists blueprints; every other mode lists worn and carried gear.
    if (selectedMenu == Blacksmith.craft)
    {
      blueprint.SetActive(true);
    }
    else
    {
      equip.SetActive(true);
      invetory.SetActive(true);
    }
  }

  #region Blueprint

  /// <summary>
  /// Check player progress, to decide which blueprint to show.
  /// </summary>
  private void CheckBlueprints()
  {
    // Each tier's blueprints appear once stage progress reaches 12, 23, 33 or 43 for tiers 2 to 5.
    GameDataManager gdm = GameDataManager.instance;
    int stageProgress = gdm.GetStageProgress();

    if(stageProgress >= 12)
    {
      SetBlueprint(tier2, true);
    }
    else
    {
      SetBlueprint(tier2, false);
    }

    if (stageProgress >= 23)
    {
      SetBlueprint(tier3, true);
    }
    else
    {
      SetBlueprint(tier3, false);
    }

    if (stageProgress >= 33)
    {
      SetBlueprint(tier4, true);
    }
    else
    {
      SetBlueprint(tier4, false);
    }

    if (stageProgress >= 43)
    {
      SetBlueprint(tier5, true);
    }
    else
    {
      SetBlueprint(tier5, false);
    }
  }

  private void SetBlueprint(GameObject[] tierObjects, bool state)
  {
    // An unassigned or empty tier array is skipped.
    if(tierObjects == null || tierObjects.Length == 0)
    {
      return;
    }

    for (int i = 0; i < tierObjects.Length; i++)
    {
      tierObjects[i].SetActive(state);
    }
  }

  #endregion

  #endregion

  #endregion

}
