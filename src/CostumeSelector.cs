/*
 * Runs the costume viewer for the currently selected character, tracking an index into that
 * character's costume array held by GearChangeManager. OpenViewer reads the character key and the
 * saved costume id from PlayerPrefs and converts the id into an array index. Previous and Next
 * step that index with wrap-around, and ChangeCostume shows the result, running a timed effect
 * sequence for indices 6 and 7. Unlock flags are stored in PlayerPrefs per character and index,
 * and are bought with ruby below index 6 or through IAPManager at 6 and 7. Select saves the shown
 * costume, and CloseViewer puts the saved one back on the character.
 */
using UnityEngine;
using System.Collections;

public class CostumeSelector : MonoBehaviour
{

    public static CostumeSelector instance;

    public UILabel cosuName;
    public UILabel priceRuby;
    public GameObject unlocked;
    public GameObject locked;

    [Header("wyvern set")]
    public GameObject cams;
    /// <summary>
    /// Entrance effects for indices 6 and 7; ChangeCostume stops both whenever a lower index is
    /// shown.
    /// </summary>
    public ParticleSystem flameWyvernEntrance;
    public ParticleSystem voidwyvernEntrance;
    public TweenColor screenDim;
    /// <summary>
    /// The sequences play clips 0 and 1 for the flame set and 2 and 3 for the void set, so at least
    /// four clips must be assigned.
    /// </summary>
    public AudioClip[] clips;

    /// <summary>
    /// id is the array index on show, and max is the length of the selected character's costume
    /// array; Previous and Next wrap id within 0 to max - 1.
    /// </summary>
    int id = 0;
    int max = 0;
    /// <summary>
    /// The costume id saved for the character, read when the viewer opens and converted to id.
    /// </summary>
    int cosId = 0;
    /// <summary>
    /// The character key read from PlayerPrefs; it chooses the arrays, the names and the prefs
    /// keys.
    /// </summary>
    string selected = string.Empty;
    /// <summary>
    /// Set while a wyvern sequence runs so Previous and Next do nothing; CloseViewer also clears
    /// it.
    /// </summary>
    bool lockSelection = false;
    AudioSource m_audio;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    public void OpenViewer()
    {
        // selected must be assigned before GetArrayId, because that method switches on this field.
        m_audio = GetComponent<AudioSource>();
        selected = PlayerPrefs.GetString("selected");

        switch (selected)
        {
            case "alaster":
                cosId = PlayerPrefs.GetInt("costume_alaster");
                id = GetArrayId(cosId);
                max = GearChangeManager.instance.alasterCostume.Length;
                break;
            case "edna":
                cosId = PlayerPrefs.GetInt("costume_edna");
                id = GetArrayId(cosId);
                max = GearChangeManager.instance.ednaCostume.Length;
                break;
            case "louisa":
                cosId = PlayerPrefs.GetInt("costume_louisa");
                id = GetArrayId(cosId);
                max = GearChangeManager.instance.louisaCostume.Length;
                break;
            case "soul":
                cosId = PlayerPrefs.GetInt("costume_soul");
                id = GetArrayId(cosId);
                max = GearChangeManager.instance.soulCostume.Length;
                break;
            // An unknown key leaves id and max as they were, and GetCostumeName then returns an
            // empty string.
            default:
                break;
        }

        cosuName.text = GetCostumeName(selected);
        CheckCurrentUnlocked();
    }

    /// <summary>
    /// Linear search for the index whose costume id equals costumeId. The last match wins, and no
    /// match returns 0, the first entry. Example: ids {0, 3, 7} with costumeId 7 give index 2.
    /// </summary>
    public int GetArrayId(int costumeId)
    {
        // These locals hide the fields of the same names, so a lookup never moves the viewer.
        int id = 0;
        int max = 0;

        switch (selected)
        {
            case "alaster":
                max = GearChangeManager.instance.alasterCostume.Length;
                for (int i = 0; i < max; i++)
                {
                    if (GearChangeManager.instance.alasterCostume[i].id == costumeId)
                    {
                        id = i;
                    }
                }
                break;
            case "edna":
                max = GearChangeManager.instance.ednaCostume.Length;
                for (int i = 0; i < max; i++)
                {
                    if (GearChangeManager.instance.ednaCostume[i].id == costumeId)
                    {
                        id = i;
                    }
                }
                break;
            case "louisa":
                max = GearChangeManager.instance.louisaCostume.Length;
                for (int i = 0; i < max; i++)
                {
                    if (GearChangeManager.instance.louisaCostume[i].id == costumeId)
                    {
                        id = i;
                    }
                }
                break;
            case "soul":
                max = GearChangeManager.instance.soulCostume.Length;
                for (int i = 0; i < max; i++)
                {
                    if (GearChangeManager.instance.soulCostume[i].id == costumeId)
                    {
                        id = i;
                    }
                }
                break;
            default:
                break;
        }

        return id;
    }
	
    /// <summary>
    /// Steps back with wrap-around: from index 0 it goes to max - 1, which is 7 for an eight-entry
    /// array.
    /// </summary>
    public void Previous()
    {
        if (lockSelection) return;

        id--;
        if (id < 0)
        {
            id = max - 1;
        }
        ChangeCostume();
    }

    public void Next()
    {
        if (lockSelection) return;

        id++;
        // Wraps to 0 once id reaches max.
        if (id == max)
        {
            id = 0;
        }
        ChangeCostume();
    }

    void ChangeCostume()
    {
        // Indices below 6 switch at once and stop any wyvern effect still playing. Indices 6 and 7
        // start the flame or void sequence, which applies the costume only at its end. Indices of
        // 8 or more change nothing here.
        if (id < 6)
        {

            if (flameWyvernEntrance.isPlaying)
                flameWyvernEntrance.Stop();
            if (voidwyvernEntrance.isPlaying)
                voidwyvernEntrance.Stop();
            MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeCostumeById(id);
            cosuName.text = GetCostumeName(selected);
            CheckCurrentUnlocked();
        }
        else if (id == 6)
        {
            StartCoroutine(FlameWyvernSelect());
        }
        else if (id == 7)
        {
            StartCoroutine(VoidWyvernSelect());
        }
    }

    /// <summary>
    /// Asks IAPManager for a store price and shows a connection message if that call throws. The
    /// same product is queried for every character and for both wyvern indices.
    /// </summary>
    void SetWyvernPriceLabel()
    {
        try
        {
            priceRuby.text = IAPManager.GetPrice(IAP_Products.wf_alaster);
        }
        catch
        {
            priceRuby.text = "no internet connection";
        }
    }

    /// <summary>
    /// Timeline: lock navigation and orbit, dim the screen, hide the name and lock icons, and close
    /// the wings. After 0.3 s, play the flame effect and clip 0. After 1.2 s more, play clip 1,
    /// shake cams for 0.6 s, undim and apply the costume. After a final 0.3 s, release the lock,
    /// about 1.8 s in all.
    /// </summary>
    IEnumerator FlameWyvernSelect()
    {
        GearChanger gear = MainMenu.instance.charRef.GetComponent<GearChanger>();
        
        lockSelection = true;
        MouseOrbit.instance.DisableOrbit();

        // screenDim is optional; both sequences and CloseViewer skip the dimming when it is unset.
        if(screenDim)
        {
            screenDim.PlayForward();
        }

        cosuName.text = string.Empty;
        unlocked.SetActive(false);
        locked.SetActive(false);

        gear.WyvernWingClose();

        yield return new WaitForSeconds(0.3f);

        // do FX
        flameWyvernEntrance.Play();
        m_audio.PlayOneShot(clips[0]);

        yield return new WaitForSeconds(1.2f);

        m_audio.PlayOneShot(clips[1]);

        iTween.ShakePosition(cams, Vector3.one * 0.5f, 0.6f);

        if (screenDim)
        {
            screenDim.PlayReverse();
        }

        // The name and lock state are restored only here, after the effect, because they were
        // blanked at the start.
        gear.ChangeCostumeById(id);
        cosuName.text = GetCostumeName(selected);
        CheckCurrentUnlocked();

        yield return new WaitForSeconds(0.3f);

        lockSelection = false;
        MouseOrbit.instance.EnableOrbit();
    }

    /// <summary>
    /// Same steps as the flame sequence, with clips 2 and 3 and a 1.8 s middle wait, about 2.4 s in
    /// all.
    /// </summary>
    IEnumerator VoidWyvernSelect()
    {
        GearChanger gear = MainMenu.instance.charRef.GetComponent<GearChanger>();

        lockSelection = true;
        MouseOrbit.instance.DisableOrbit();

        if (screenDim)
        {
            screenDim.PlayForward();
        }

        cosuName.text = string.Empty;
        unlocked.SetActive(false);
        locked.SetActive(false);

        gear.WyvernWingClose();

        yield return new WaitForSeconds(0.3f);

        // do FX
        voidwyvernEntrance.Play();
        m_audio.PlayOneShot(clips[2]);

        yield return new WaitForSeconds(1.8f);

        m_audio.PlayOneShot(clips[3]);

        iTween.ShakePosition(cams, Vector3.one * 0.5f, 0.6f);

        if (screenDim)
        {
            screenDim.PlayReverse();
        }

        gear.ChangeCostumeById(id);
        cosuName.text = GetCostumeName(selected);
        CheckCurrentUnlocked();

        yield return new WaitForSeconds(0.3f);

        lockSelection = false;
        MouseOrbit.instance.EnableOrbit();
    }

    /// <summary>
    /// Index 0 counts as always unlocked. Any other index looks up a key such as costume_edna_3,
    /// where 1 means unlocked. When it is locked, the price label shows the ruby price below index
    /// 6 and the store price from 6 on.
    /// </summary>
    void CheckCurrentUnlocked()
    {
        if (id != 0)
        {
            string key = "costume_" + selected + "_" + id;
            if (PlayerPrefs.GetInt(key) == 1)
            {
                // its unlocked
                unlocked.SetActive(true);
                locked.SetActive(false);
            }
            else
            {
                // locked
                unlocked.SetActive(false);
                locked.SetActive(true);

                if (id < 6)
                {
                    priceRuby.text = GetCostumePrice().ToString() + " Ruby";
                }
                else
                {
                    SetWyvernPriceLabel();
                }
            }
        }
        else
        {
            unlocked.SetActive(true);
            locked.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the per-character name table by key; an unknown key gives an empty string.
    /// </summary>
    string GetCostumeName(string chara)
    {
        string name = string.Empty;

        switch (chara)
        {
            case "alaster":
                name = GetAlasterCostumeName();
                break;
            case "edna":
                name = GetEdnaCostumeName();
                break;
            case "louisa":
                name = GetLouisaCostumeName();
                break;
            case "soul":
                name = GetSoulCostumeName();
                break;
            default:
                break;
        }

        return name;
    }

    /// <summary>
    /// Names are keyed by the array index id, not by the saved costume id, and carry bracketed
    /// colour tags for the label. Any index outside 0 to 7 gives an empty name.
    /// </summary>
    string GetAlasterCostumeName()
    {
        string name = string.Empty;

        switch (id)
        {
            case 0:
                name = "No Costume";
                break;
            case 1:
                name = "Rudolph Alaster ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 2:
                name = "Brave Knight Alaster ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
                break;
            case 3:
                name = "LNY Alaster ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 4:
                name = "Casual Wear Alaster ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
                break;
            case 5:
                name = "Elysian Knight Alaster ([00ff00]+300HP[-]/[00aaff]+100MP[-]/[ff5500]+10% Crit[-])";
                break;
            case 6:
                name = "Wyvern Master (Use skill 15 times to summon Flame Wyvern)";
                break;
            case 7:
                name = "Wyvern Master (Use skill 15 times to summon Void Wyvern)";
                break;
            default:
                break;
        }

        return name;
    }

    string GetEdnaCostumeName()
    {
        string name = string.Empty;

        switch (id)
        {
            case 0:
                name = "No Costume";
                break;
            case 1:
                name = "Christmas Cat Edna ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 2:
                name = "Brave Knight Edna ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
                break;
            case 3:
                name = "LNY Edna ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 4:
                name = "Casual Wear Edna ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
                break;
            case 5:
                name = "Elysian Knight Edna ([00ff00]+300HP[-]/[00aaff]+100MP[-]/[ff5500]+10% Crit[-])";
                break;
            case 6:
                name = "Wyvern Master (Use skill 15 times to summon Flame Wyvern)";
                break;
            case 7:
                name = "Wyvern Master (Use skill 15 times to summon Void Wyvern)";
                break;
            default:
                break;
        }

        return name;
    }

    string GetLouisaCostumeName()
    {
        string name = string.Empty;

        switch (id)
        {
            case 0:
                name = "No Costume";
                break;
            case 1:
                name = "Christmas Bunny Louisa ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 2:
                name = "Brave Knight Louisa ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
                break;
            case 3:
                name = "LNY Louisa ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 4:
                name = "Casual Wear Louisa ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
                break;
            case 5:
                name = "Elysian Knight Louisa ([00ff00]+300HP[-]/[00aaff]+100MP[-]/[ff5500]+10% Crit[-])";
                break;
            case 6:
                name = "Wyvern Master (Use skill 15 times to summon Flame Wyvern)";
                break;
            case 7:
                name = "Wyvern Master (Use skill 15 times to summon Void Wyvern)";
                break;
            default:
                break;
        }

        return name;
    }

    /// <summary>
    /// This table lists its costumes in a different order from the other three characters, matching
    /// by index only.
    /// </summary>
    string GetSoulCostumeName()
    {
        string name = string.Empty;

        switch (id)
        {
            case 0:
                name = "No Costume";
                break;
            case 1:
                name = "Casual Wear Zerav ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])";
                break;
            case 2:
                name = "Christmas Wolf Zerav ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 3:
                name = "Brave Knight Zerav ([00ff00]+300HP[-]/[00aaff]+150MP[-]/[ff5500]+5% Crit[-])";
                break;
            case 4:
                name = "LNY Zerav ([00ff00]+400HP[-]/[00aaff]+250MP[-])";
                break;
            case 5:
                name = "Elysian Knight Zerav ([00ff00]+300HP[-]/[00aaff]+100MP[-]/[ff5500]+10% Crit[-])";
                break;
            case 6:
                name = "Wyvern Master (Use skill 15 times to summon Flame Wyvern)";
                break;
            case 7:
                name = "Wyvern Master (Use skill 15 times to summon Void Wyvern)";
                break;
            default:
                break;
        }

        return name;
    }

    /// <summary>
    /// Ruby price for indices 1 to 5, with a separate table for Soul; every other index costs 0.
    /// The table is chosen from charRef.character, not from the selected key. Example: index 4
    /// costs 75 for Soul and 120 for the others.
    /// </summary>
    int GetCostumePrice()
    {
        int price = 0;

        if (MainMenu.instance.charRef.character == Character.Soul)
        {
            switch (id)
            {
                case 1:
                    price = 120;
                    break;
                case 2:
                    price = 75;
                    break;
                case 3:
                    price = 100;
                    break;
                case 4:
                    price = 75;
                    break;
                case 5:
                    price = 125;
                    break;
                default:
                    price = 0;
                    break;
            }
        }
        else
        {
            switch (id)
            {
                case 1:
                    price = 75;
                    break;
                case 2:
                    price = 100;
                    break;
                case 3:
                    price = 75;
                    break;
                case 4:
                    price = 120;
                    break;
                case 5:
                    price = 125;
                    break;
                default:
                    price = 0;
                    break;
            }
        }

        return price;
    }

    /// <summary>
    /// Converts the shown index back to a costume id through the character's array and saves it
    /// under costume_ plus the key, then closes. The array is chosen from charRef.character, while
    /// the prefs key uses selected.
    /// </summary>
    public void Select()
    {
        int selCosId = 0;
        GearChangeManager gear = GearChangeManager.instance;

        switch (MainMenu.instance.charRef.character)
        {
            case Character.Alaster:
                selCosId = gear.alasterCostume[id].id;
                break;
            case Character.Edna:
                selCosId = gear.ednaCostume[id].id;
                break;
            case Character.Louisa:
                selCosId = gear.louisaCostume[id].id;
                break;
            case Character.Soul:
                selCosId = gear.soulCostume[id].id;
                break;
        }

        PlayerPrefs.SetInt("costume_" + selected, selCosId);
        CloseViewer();
    }

    /// <summary>
    /// Below index 6, the costume is unlocked when CanSpendRuby allows the price, writing the same
    /// key that CheckCurrentUnlocked reads; a shortfall does nothing here. Indices 6 and 7 start
    /// the matching store purchase for each of the four character keys.
    /// </summary>
    public void Buy()
    {
        if (id < 6)
        {
            if (MainMenu.instance.CanSpendRuby(GetCostumePrice()))
            {

                // enough, unlock it!
                string pref = "costume_" + selected + "_" + id;
                PlayerPrefs.SetInt(pref, 1);
                CheckCurrentUnlocked();
            }
            else
            {
                // not enough
            }
        }
        else
        {
            // use IAP
            IAPManager iap = IAPManager.instance;
            switch(selected)
            {
                case "alaster":
                    if (id == 6)
                    {
                        iap.BuyWFAlaster();
                    }
                    else if (id == 7)
                    {
                        iap.BuyWVAlaster();
                    }
                    break;
                case "edna":
                    if (id == 6)
                    {
                        iap.BuyWFEdna();
                    }
                    else if (id == 7)
                    {
                        iap.BuyWVEdna();
                    }
                    break;
                case "louisa":
                    if (id == 6)
                    {
                        iap.BuyWFLouisa();
                    }
                    else if (id == 7)
                    {
                        iap.BuyWVLouisa();
                    }
                    break;
                case "soul":
                    if (id == 6)
                    {
                        iap.BuyWFZerav();
                    }
                    else if (id == 7)
                    {
                        iap.BuyWVZerav();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Only redraws the lock state for the shown index; it writes no prefs key itself.
    /// </summary>
    public void IAPBuySuccess()
    {
        CheckCurrentUnlocked();
    }
    
    /// <summary>
    /// Ends a preview: undims, releases the lock, turns orbit back on and puts the saved costume
    /// back by converting its stored id to an index, so a costume only previewed is not kept.
    /// </summary>
    public void CloseViewer()
    {
        if (screenDim)
        {
            screenDim.PlayReverse();
        }

        lockSelection = false;
        MouseOrbit.instance.EnableOrbit();
        MainMenu.instance.charRef.GetComponent<GearChanger>().ChangeCostumeById(GetArrayId(PlayerPrefs.GetInt("costume_" + selected)));
        MainMenu.instance.CloseCostumeViewer();
    }

}
