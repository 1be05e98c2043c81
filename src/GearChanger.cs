/*
 * Dresses a player character's 3D model with its weapon and costume. Start finds the character
 * from PlayerStatus, loads that character's saved attributes and resets the wing materials to
 * white. It then calls SetWeapon and ChangeCostume, which route by character to per-character
 * methods that pull prefabs, meshes and materials from the GearChangeManager singleton. The weapon
 * comes from a saved transmog string or else the equipped weapon, and the costume from saved
 * PlayerPrefs keys. The spawned sword and shield are kept in fields so the next change can destroy
 * them and the aura methods can reach their WeaponAura.
 */
using UnityEngine;

public class GearChanger : MonoBehaviour
{
  public Transform swordHolder;
  public Transform shieldHolder;
  /// <summary>
  /// Used only for Louisa, whose weapon is changed by replacing this renderer's mesh and material
  /// rather than by spawning a prefab.
  /// </summary>
  public SkinnedMeshRenderer weaponMesh;
  [Header("Costume References")]
  public SkinnedMeshRenderer hair;
  public SkinnedMeshRenderer face;
  public SkinnedMeshRenderer body;
  /// <summary>
  /// Its material is switched between darkWing and celesWing by the Edna, Louisa and Soul costume
  /// methods.
  /// </summary>
  public SkinnedMeshRenderer zeravWing;
  [Header("Special Object")]
  public GameObject book;
  public GameObject tail;
  public GameObject alasterCape;
  public GameObject louisaQuiver;
  public GameObject cnyOrnament;
  public GameObject louisaDrill;
  public GameObject ednaScarf;
  public GameObject soulFoxTail;
  public GameObject soulHorn;
  public GameObject soulExt;
  public GameObject alasterCelesCape;
  public GameObject alasterCelesDecor;
  public GameObject ednaHeadWings;
  public GameObject ednaCeleSkirt;
  [Header("Special Material")]
  public TweenScale soulWing;
  public Material darkWing;
  public Material celesWing;
  [Header("Wyvern Wings")]
  public SkinnedMeshRenderer wyvernWing;
  public Material flameWing;
  public Material voidWing;
  /// <summary>
  /// Instances spawned by the last weapon change. ChangeWeapon destroys them before spawning new
  /// ones, and the aura methods skip whichever is null or destroyed.
  /// </summary>
  private GameObject sword;
  private GameObject shield;
  private GameObject swordPrefab;
  private GameObject shieldPrefab;
  private GearChangeManager gc;
  private PlayerAttributes attribute;
  /// <summary>
  /// Scratch copies of a prefab's local transform, overwritten on every spawn and read only within
  /// that spawn.
  /// </summary>
  private Vector3 pos;
  private Vector3 scale;
  private Quaternion rot;
  private PlayerStatus ps;
  private Animator wyvernWingAnim;
  private TweenScale wyvernWingTween;
  /// <summary>
  /// Enhancement level from the last ChangeWeapon call, passed to SetEnhancementAura on each
  /// spawned piece; RefreshAura does not change it.
  /// </summary>
  private int stage;
  /// <summary>
  /// Last costume id read from PlayerPrefs in ChangeCostume; ChangeCostumeById does not update it.
  /// </summary>
  private int cosId;
  /// <summary>
  /// When true, ChangeWeapon, ChangeCostume and ChangeCostumeById return at once and leave the
  /// current gear in place; the public per-character costume methods do not check it.
  /// </summary>
  public bool disableChange;

  void Start()
  {
    gc = GearChangeManager.instance;
    ps = GetComponent<PlayerStatus>();

    // Only these four characters load attributes, and SetWeapon below reads attribute, so one of
    // them has to match.
    if (ps.character == Character.Alaster)
    {
      attribute = GameDataManager.instance.LoadAlasterData();
    }
    else if (ps.character == Character.Edna)
    {
      attribute = GameDataManager.instance.LoadEdnaData();
    }
    else if (ps.character == Character.Louisa)
    {
      attribute = GameDataManager.instance.LoadLouisaData();
    }
    else if (ps.character == Character.Soul)
    {
      attribute = GameDataManager.instance.LoadSoulData();
    }
    // These materials are later assigned as shared materials, so setting their colour changes the
    // asset for every renderer that uses it. The null checks let any of these slots be left empty.
    if (darkWing)
    {
      darkWing.color = Color.white;
    }
    if (celesWing)
    {
      celesWing.color = Color.white;
    }
    if (flameWing)
    {
      flameWing.color = Color.white;
    }
    if (voidWing)
    {
      voidWing.color = Color.white;
    }
    // Both are read from the wing's parent, so wyvernWing must be assigned before Start runs.
    wyvernWingAnim = wyvernWing.transform.parent.GetComponent<Animator>();
    wyvernWingTween = wyvernWing.transform.parent.GetComponent<TweenScale>();
    // The weapon is set first, then the costume; both depend on ps, gc and attribute set above.
    SetWeapon();
    ChangeCostume();
  }

  public void SetWeapon()
  {
    // The look may come from a transmog id, but the enhancement level always comes from the
    // equipped weapon.
    string id = Get3DWeapon();
    ChangeWeapon(id, attribute.GetWeapon().enhanceLevel);
  }

  string Get3DWeapon()
  {
    // The key uses the lower-cased character name, so Character.Soul gives transmog_soul.
    // PlayerPrefs.GetString returns an empty string for a missing key, which falls through to the
    // equipped weapon's id.
    string transmog = PlayerPrefs.GetString("transmog_" + ps.character.ToString().ToLower());
    if (string.IsNullOrEmpty(transmog))
    {
      return attribute.GetWeapon().id;
    }
    else
    {
      return transmog;
    }

  }

  public void ChangeWeapon(string id, int enhanceLv)
  {
    if (disableChange)
    {
      return;
    }
    // Stored before spawning because the per-character methods read stage instead of taking it as
    // an argument.
    stage = enhanceLv;
    // Old pieces are destroyed even if the new weapon has no prefab for that slot, so a weapon
    // without a second prefab leaves the shield holder empty.
    if (sword)
    {
      Destroy(sword);
    }
    if (shield)
    {
      Destroy(shield);
    }
    // Any other character value removes the old pieces and spawns nothing.
    if (ps.character == Character.Alaster)
    {
      ChangeWeaponAlaster(id);
    }
    else if (ps.character == Character.Edna)
    {
      ChangeWeaponEdna(id);
    }
    else if (ps.character == Character.Louisa)
    {
      ChangeWeaponLouisa(id);
    }
    else if (ps.character == Character.Soul)
    {
      ChangeWeaponSoul(id);
    }
  }

  void ChangeWeaponAlaster(string id)
  {
    // prefab1 goes to the sword holder and prefab2 to the shield holder; a missing prefab is
    // skipped. Each spawned piece needs a WeaponAura component.
    swordPrefab = gc.GetAlasterWeapon(id).prefab1;
    shieldPrefab = gc.GetAlasterWeapon(id).prefab2;
    if (swordPrefab)
    {
      pos = swordPrefab.transform.localPosition;
      rot = swordPrefab.transform.localRotation;
      scale = swordPrefab.transform.localScale;
      // Parented to the holder, then given the prefab's own local position, rotation and scale, so
      // the prefab's root transform sets its offset within the holder.
      GameObject s = Instantiate(swordPrefab, swordHolder);
      s.transform.localPosition = pos;
      s.transform.localRotation = rot;
      s.transform.localScale = scale;
      sword = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
    }
    if (shieldPrefab)
    {
      pos = shieldPrefab.transform.localPosition;
      rot = shieldPrefab.transform.localRotation;
      scale = shieldPrefab.transform.localScale;
      GameObject s = Instantiate(shieldPrefab, shieldHolder);
      s.transform.localPosition = pos;
      s.transform.localRotation = rot;
      s.transform.localScale = scale;
      shield = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
    }
  }

  void ChangeWeaponEdna(string id)
  {
    swordPrefab = gc.GetEdnaWeapon(id).prefab1;
    // Edna never gets a shield piece.
    shieldPrefab = null;
    if (swordPrefab)
    {
      pos = swordPrefab.transform.localPosition;
      rot = swordPrefab.transform.localRotation;
      scale = swordPrefab.transform.localScale;
      // Spawned without a parent at the holder's world position, using the prefab's local rotation
      // as its world rotation. FollowObject then gets the holder as its target, so this prefab
      // needs both WeaponAura and FollowObject.
      GameObject s = Instantiate(swordPrefab, swordHolder.position, rot);
      sword = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
      s.GetComponent<FollowObject>().SetTarget(swordHolder);
    }
  }

  void ChangeWeaponLouisa(string id)
  {
    // The mesh and material are replaced in place and the shared material forced to white. The
    // aura prefabs come from a separate lookup by the same id.
    weaponMesh.sharedMesh = gc.GetLouisaWeapon(id).mesh;
    weaponMesh.sharedMaterial = gc.GetLouisaWeapon(id).material;
    weaponMesh.sharedMaterial.color = Color.white;
    swordPrefab = gc.GetLouisaAura(id).prefab1;
    shieldPrefab = gc.GetLouisaAura(id).prefab2;
    if (swordPrefab)
    {
      pos = swordPrefab.transform.localPosition;
      rot = swordPrefab.transform.localRotation;
      scale = swordPrefab.transform.localScale;
      GameObject s = Instantiate(swordPrefab, swordHolder);
      s.transform.localPosition = pos;
      s.transform.localRotation = rot;
      s.transform.localScale = scale;
      sword = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
    }
    if (shieldPrefab)
    {
      pos = shieldPrefab.transform.localPosition;
      rot = shieldPrefab.transform.localRotation;
      scale = shieldPrefab.transform.localScale;
      GameObject s = Instantiate(shieldPrefab, shieldHolder);
      s.transform.localPosition = pos;
      s.transform.localRotation = rot;
      s.transform.localScale = scale;
      shield = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
    }
  }

  /// <summary>
  /// Only a sword piece is spawned; shieldPrefab is left as it was.
  /// </summary>
  void ChangeWeaponSoul(string id)
  {
    swordPrefab = gc.GetSoulWeapon(id).prefab1;
    if (swordPrefab)
    {
      pos = swordPrefab.transform.localPosition;
      rot = swordPrefab.transform.localRotation;
      scale = swordPrefab.transform.localScale;
      GameObject s = Instantiate(swordPrefab, swordHolder);
      s.transform.localPosition = pos;
      s.transform.localRotation = rot;
      s.transform.localScale = scale;
      sword = s;
      s.GetComponent<WeaponAura>().SetEnhancementAura(stage);
    }
  }

  /// <summary>
  /// Calls SetAura with the given level on whichever pieces exist; unlike a weapon change it
  /// respawns nothing and leaves stage as it was.
  /// </summary>
  public void RefreshAura(int lv)
  {
    if (sword)
    {
      sword.GetComponent<WeaponAura>().SetAura(lv);
    }
    if (shield)
    {
      shield.GetComponent<WeaponAura>().SetAura(lv);
    }
  }

  /// <summary>
  /// Passes the call through to each existing piece's WeaponAura; with no weapon spawned it does
  /// nothing, and the same holds for EnableAura.
  /// </summary>
  public void DisableAura()
  {
    if (sword)
    {
      sword.GetComponent<WeaponAura>().DisableAura();
    }
    if (shield)
    {
      shield.GetComponent<WeaponAura>().DisableAura();
    }
  }

  public void EnableAura()
  {
    if (sword)
    {
      sword.GetComponent<WeaponAura>().EnableAura();
    }
    if (shield)
    {
      shield.GetComponent<WeaponAura>().EnableAura();
    }
  }

  public void ChangeCostume()
  {
    if (disableChange)
    {
      return;
    }
    // PlayerPrefs.GetInt returns 0 for a missing key, so costumes show unless hideCostume is saved
    // as 1. When they are hidden, the first entry in the manager's costume list is applied instead
    // of a saved costume.
    if (PlayerPrefs.GetInt("hideCostume") == 1)
    {
      ChangeCostumeById(0);
      return;
    }
    if (ps.character == Character.Alaster)
    {
      // The saved value is a costume id passed straight through, not a position in the manager's
      // list; a missing key gives id 0.
      cosId = PlayerPrefs.GetInt("costume_alaster");
      ChangeCostumeAlaster(cosId);
    }
    else if (ps.character == Character.Edna)
    {
      cosId = PlayerPrefs.GetInt("costume_edna");
      ChangeCostumeEdna(cosId);
    }
    else if (ps.character == Character.Louisa)
    {
      cosId = PlayerPrefs.GetInt("costume_louisa");
      ChangeCostumeLouisa(cosId);
    }
    else if (ps.character == Character.Soul)
    {
      cosId = PlayerPrefs.GetInt("costume_soul");
      ChangeCostumeSoul(cosId);
    }
  }

  /// <summary>
  /// Unlike ChangeCostume, the argument is a position in the manager's costume list, which is
  /// mapped to that entry's id. For example, ChangeCostumeById(2) for Alaster applies
  /// gc.alasterCostume[2].id, which need not be 2.
  /// </summary>
  public void ChangeCostumeById(int id)
  {
    if (disableChange)
    {
      return;
    }
    if (PlayerPrefs.GetInt("hideCostume") == 1)
    {
      id = 0;
    }
    int costumeId = 0;
    if (ps.character == Character.Alaster)
    {
      costumeId = gc.alasterCostume[id].id;
      ChangeCostumeAlaster(costumeId);
    }
    else if (ps.character == Character.Edna)
    {
      costumeId = gc.ednaCostume[id].id;
      ChangeCostumeEdna(costumeId);
    }
    else if (ps.character == Character.Louisa)
    {
      costumeId = gc.louisaCostume[id].id;
      ChangeCostumeLouisa(costumeId);
    }
    else if (ps.character == Character.Soul)
    {
      costumeId = gc.soulCostume[id].id;
      ChangeCostumeSoul(costumeId);
    }
  }

  /// <summary>
  /// Swaps the hair, face and body meshes and materials, then toggles the extras by costume id. The
  /// DynamicBone components on this GameObject are addressed by order: 0 goes with alasterCape at
  /// id 2, 1 with alasterCelesCape at id 5 and 2 with the wyvern wing at ids 6 and 7, so at least
  /// three must exist in that order.
  /// </summary>
  public void ChangeCostumeAlaster(int id)
  {
    hair.sharedMesh = gc.GetCostumeAlaster(id).mesh_hair;
    hair.sharedMaterial = gc.GetCostumeAlaster(id).mat_hair;
    face.sharedMesh = gc.GetCostumeAlaster(id).mesh_face;
    face.sharedMaterial = gc.GetCostumeAlaster(id).mat_face;
    body.sharedMesh = gc.GetCostumeAlaster(id).mesh_body;
    body.sharedMaterial = gc.GetCostumeAlaster(id).mat_body;
    DynamicBone[] dyns = GetComponents<DynamicBone>();
    if (id == 2)
    {
      alasterCape.SetActive(true);
      dyns[0].enabled = true;
    }
    else
    {
      alasterCape.SetActive(false);
      dyns[0].enabled = false;
    }
    if (id == 5)
    {
      alasterCelesCape.SetActive(true);
      alasterCelesDecor.SetActive(true);
      dyns[1].enabled = true;
    }
    else
    {
      alasterCelesCape.SetActive(false);
      alasterCelesDecor.SetActive(false);
      dyns[1].enabled = false;
    }
    // Ids 6 and 7 share the wyvern wing and differ only in material, flameWing or voidWing. Any
    // other id disables the animator and resets the wing's scale tween to its start.
    if (id == 6)
    {
      wyvernWing.sharedMaterial = flameWing;
      wyvernWingTween.PlayForward();
      dyns[2].enabled = true;
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        // The animator is enabled before the trigger is set because the other costume ids leave it
        // disabled.
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else if (id == 7)
    {
      wyvernWing.sharedMaterial = voidWing;
      wyvernWingTween.PlayForward();
      dyns[2].enabled = true;
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else
    {
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = false;
      }
      wyvernWingTween.ResetToBeginning();
      dyns[2].enabled = false;
    }
  }

  /// <summary>
  /// DynamicBone order for Edna: 0 goes with tail at id 1, 1 with ednaScarf at id 4, 2 with the
  /// head wings and skirt at id 5, and 3 to 5 with ids 6 and 7, so six components are needed.
  /// EdnaViewer is optional.
  /// </summary>
  public void ChangeCostumeEdna(int id)
  {
    hair.sharedMesh = gc.GetCostumeEdna(id).mesh_hair;
    hair.sharedMaterial = gc.GetCostumeEdna(id).mat_hair;
    face.sharedMesh = gc.GetCostumeEdna(id).mesh_face;
    face.sharedMaterial = gc.GetCostumeEdna(id).mat_face;
    body.sharedMesh = gc.GetCostumeEdna(id).mesh_body;
    body.sharedMaterial = gc.GetCostumeEdna(id).mat_body;
    DynamicBone[] dyns = GetComponents<DynamicBone>();
    EdnaViewer ednaViewer = GetComponent<EdnaViewer>();
    if (id == 0)
    {
      book.SetActive(true);
    }
    else
    {
      book.SetActive(false);
    }
    if (id == 1)
    {
      tail.SetActive(true);
      dyns[0].enabled = true;
    }
    else
    {
      tail.SetActive(false);
      dyns[0].enabled = false;
    }
    if (id == 3)
    {
      cnyOrnament.SetActive(true);
    }
    else
    {
      cnyOrnament.SetActive(false);
    }
    if (id == 4)
    {
      ednaScarf.SetActive(true);
      dyns[1].enabled = true;
    }
    else
    {
      ednaScarf.SetActive(false);
      dyns[1].enabled = false;
    }
    if (id == 5)
    {
      ednaHeadWings.SetActive(true);
      ednaCeleSkirt.SetActive(true);
      dyns[2].enabled = true;
    }
    else
    {
      ednaHeadWings.SetActive(false);
      ednaCeleSkirt.SetActive(false);
      dyns[2].enabled = false;
    }
    // Ids 6 and 7 also show louisaDrill and set zeravWing to darkWing for 6 or celesWing for 7;
    // any other id leaves zeravWing's material as it was. EdnaViewer, if present, gets OrbToPos2
    // for these ids and OrbToPos1 otherwise.
    if (id == 6)
    {
      louisaDrill.SetActive(true);
      wyvernWing.sharedMaterial = flameWing;
      wyvernWingTween.PlayForward();
      dyns[3].enabled = true;
      dyns[4].enabled = true;
      dyns[5].enabled = true;
      zeravWing.sharedMaterial = darkWing;
      if (ednaViewer)
      {
        ednaViewer.OrbToPos2();
      }
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else if (id == 7)
    {
      louisaDrill.SetActive(true);
      wyvernWing.sharedMaterial = voidWing;
      wyvernWingTween.PlayForward();
      dyns[3].enabled = true;
      dyns[4].enabled = true;
      dyns[5].enabled = true;
      zeravWing.sharedMaterial = celesWing;
      if (ednaViewer)
      {
        ednaViewer.OrbToPos2();
      }
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else
    {
      louisaDrill.SetActive(false);
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = false;
      }
      wyvernWingTween.ResetToBeginning();
      dyns[3].enabled = false;
      dyns[4].enabled = false;
      dyns[5].enabled = false;
      if (ednaViewer)
      {
        ednaViewer.OrbToPos1();
      }
    }
  }

  /// <summary>
  /// DynamicBone order for Louisa: 0 and 1 go with louisaDrill at id 4, 2 with the head wings and
  /// skirt at id 5, and 3 and 4 with tail at ids 6 and 7. These costumes also use extras named for
  /// other characters, such as ednaHeadWings and tail.
  /// </summary>
  public void ChangeCostumeLouisa(int id)
  {
    hair.sharedMesh = gc.GetCostumeLouisa(id).mesh_hair;
    hair.sharedMaterial = gc.GetCostumeLouisa(id).mat_hair;
    face.sharedMesh = gc.GetCostumeLouisa(id).mesh_face;
    face.sharedMaterial = gc.GetCostumeLouisa(id).mat_face;
    body.sharedMesh = gc.GetCostumeLouisa(id).mesh_body;
    body.sharedMaterial = gc.GetCostumeLouisa(id).mat_body;
    DynamicBone[] dyns = GetComponents<DynamicBone>();
    if (id == 0)
    {
      louisaQuiver.SetActive(true);
    }
    else
    {
      louisaQuiver.SetActive(false);
    }
    if (id == 3)
    {
      cnyOrnament.SetActive(true);
    }
    else
    {
      cnyOrnament.SetActive(false);
    }
    if (id == 4)
    {
      louisaDrill.SetActive(true);
      dyns[0].enabled = true;
      dyns[1].enabled = true;
    }
    else
    {
      louisaDrill.SetActive(false);
      dyns[0].enabled = false;
      dyns[1].enabled = false;
    }
    if (id == 5)
    {
      ednaHeadWings.SetActive(true);
      ednaCeleSkirt.SetActive(true);
      dyns[2].enabled = true;
    }
    else
    {
      ednaHeadWings.SetActive(false);
      ednaCeleSkirt.SetActive(false);
      dyns[2].enabled = false;
    }
    if (id == 6)
    {
      tail.SetActive(true);
      wyvernWing.sharedMaterial = flameWing;
      wyvernWingTween.PlayForward();
      dyns[3].enabled = true;
      dyns[4].enabled = true;
      zeravWing.sharedMaterial = darkWing;
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else if (id == 7)
    {
      tail.SetActive(true);
      wyvernWing.sharedMaterial = voidWing;
      wyvernWingTween.PlayForward();
      dyns[3].enabled = true;
      dyns[4].enabled = true;
      zeravWing.sharedMaterial = celesWing;
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else
    {
      tail.SetActive(false);
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = false;
      }
      wyvernWingTween.ResetToBeginning();
      dyns[3].enabled = false;
      dyns[4].enabled = false;
    }
  }

  /// <summary>
  /// DynamicBone order for Soul: 1 goes with soulFoxTail at id 1, 2 with soulExt at id 3 and 3 with
  /// the wyvern wing, while 0 is off for ids 6 and 7 and on for every other id. Unlike the other
  /// characters, zeravWing is set for every id: celesWing for 5 and darkWing otherwise.
  /// </summary>
  public void ChangeCostumeSoul(int id)
  {
    hair.sharedMesh = gc.GetCostumeSoul(id).mesh_hair;
    hair.sharedMaterial = gc.GetCostumeSoul(id).mat_hair;
    face.sharedMesh = gc.GetCostumeSoul(id).mesh_face;
    face.sharedMaterial = gc.GetCostumeSoul(id).mat_face;
    body.sharedMesh = gc.GetCostumeSoul(id).mesh_body;
    body.sharedMaterial = gc.GetCostumeSoul(id).mat_body;
    DynamicBone[] dyns = GetComponents<DynamicBone>();
    if (id == 1)
    {
      soulFoxTail.SetActive(true);
      dyns[1].enabled = true;
    }
    else
    {
      soulFoxTail.SetActive(false);
      dyns[1].enabled = false;
    }
    if (id == 2)
    {
      soulHorn.SetActive(true);
    }
    else
    {
      soulHorn.SetActive(false);
    }
    if (id == 3)
    {
      soulExt.SetActive(true);
      dyns[2].enabled = true;
    }
    else
    {
      soulExt.SetActive(false);
      dyns[2].enabled = false;
    }
    if (id == 5)
    {
      zeravWing.sharedMaterial = celesWing;
    }
    else
    {
      zeravWing.sharedMaterial = darkWing;
    }
    if (id == 6)
    {
      wyvernWing.sharedMaterial = flameWing;
      wyvernWingTween.PlayForward();
      // The soulWing tween plays backward while the wyvern wing plays forward, and ZeravShowcase,
      // if present, is disabled; other ids enable ZeravShowcase again.
      soulWing.PlayReverse();
      dyns[3].enabled = true;
      dyns[0].enabled = false;
      if (GetComponent<ZeravShowcase>())
      {
        GetComponent<ZeravShowcase>().enabled = false;
      }
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else if (id == 7)
    {
      wyvernWing.sharedMaterial = voidWing;
      wyvernWingTween.PlayForward();
      soulWing.PlayReverse();
      dyns[3].enabled = true;
      dyns[0].enabled = false;
      if (GetComponent<ZeravShowcase>())
      {
        GetComponent<ZeravShowcase>().enabled = false;
      }
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = true;
        wyvernWingAnim.SetTrigger("go");
      }
    }
    else
    {
      if (GetComponent<ZeravShowcase>())
      {
        GetComponent<ZeravShowcase>().enabled = true;
      }
      if (wyvernWingAnim)
      {
        wyvernWingAnim.enabled = false;
      }
      wyvernWingTween.ResetToBeginning();
      dyns[3].enabled = false;
      dyns[0].enabled = true;
    }
  }

  /// <summary>
  /// Plays the wyvern wing's scale tween backward without changing materials, DynamicBones or the
  /// animator, which the next costume change sets again.
  /// </summary>
  public void WyvernWingClose()
  {
    wyvernWingTween.PlayReverse();
  }

}
