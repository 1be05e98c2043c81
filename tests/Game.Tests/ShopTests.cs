/*
 * Checks in-app purchases in the menu scene against StoreHost, which supplies prices and pays for
 * a product when paysOnce names it. LoadMenu builds the shop with MainMenu, IAPManager, the reward
 * popup and the one-time offer, then sets the played time the offer counts against. Button adds an
 * IAPButton whose price label the store fills. Costumes builds a costume viewer whose locked sets
 * are bought the same way.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static UILabel Label(GameObject parent, string name)
    {
        return MainMenuTests.Panel(name, true, parent).AddComponent<UILabel>();
    }

    // The menu scene's shop: the store front, the reward popup and the starter offer.
    static OneTimeOffer LoadMenu(float played)
    {
        // Prices are keyed by product id.
        StoreHost.prices["premium"] = "$2.99";
        StoreHost.prices["starter"] = "$4.99";
        OneTimeOffer offer = null;
        Host.Scenes["menu"] = () =>
        {
            new GameObject("MainMenu").AddComponent<MainMenu>();
            new GameObject("IAPManager").AddComponent<IAPManager>();
            GetItemNotification note = new GameObject("GetItem").AddComponent<GetItemNotification>();
            note.popup = MainMenuTests.Panel("Popup");
            note.prizeBoxPart = MainMenuTests.Panel("PrizeBoxPart");
            note.itemsLabel = Label(note.popup, "Items");
            GameObject go = MainMenuTests.Panel("Offer", true);
            go.AddComponent<UIPanel>();
            offer = go.AddComponent<OneTimeOffer>();
            offer.offerTime = Label(go, "OfferTime");
            offer.priceLabel = Label(go, "Price");
            offer.buyBtn = MainMenuTests.Panel("Buy", true, go).AddComponent<UIButton>();
            offer.buyBtn.onClick.Add(new EventDelegate(offer, "Buy"));
            offer.offerButton = MainMenuTests.Panel("OfferButton", true);
            offer.buttonOfferTime = Label(offer.offerButton, "Time");
        };
        Host.LoadScene("menu");
        // The played time is set after the load but before the first frame.
        GameDataManager.instance.timeCounter = played;
        return offer;
    }

    /// <summary>
    /// The button is named after its product, and its price label is a child named "price".
    /// </summary>
    static GameObject Button(IAP_Products id)
    {
        GameObject go = new GameObject(id.ToString());
        go.AddComponent<UIButton>();
        Label(go, "price");
        go.AddComponent<IAPButton>().id = id;
        return go;
    }

    static string Price(GameObject button) => button.GetComponentInChildren<UILabel>().text;

    [Fact]
    public void APaidPurchaseGivesItsProductOnceAndARefusedOneNothing()
    {
        Host.Reset();
        GameDataManagerTests.LoadTitle();
        OneTimeOffer offer = LoadMenu(0f);
        GameObject premium = Button(IAP_Products.premium);
        GameObject starter = Button(IAP_Products.starter);
        Host.Frame();
        // Premium shows "Activate" instead of a price; starter and the offer show $4.99; with 0
        // played, the 5000 s left read 1 h 23 min 20 s, that is 01:23:20.
        offer.OpenOffer();
        Assert.Equal("Activate", Price(premium));
        Assert.Equal("$4.99", Price(starter));
        Assert.Equal("$4.99", offer.priceLabel.text);
        Assert.Equal("this offer will end in 01:23:20", offer.offerTime.text);

        // With nothing paid, the premium pref and gold stay 0 and the offer button stays shown.
        UICamera.Tap(premium);
        UICamera.Tap(offer.buyBtn.gameObject);
        GameDataManager gdm = GameDataManager.instance;
        Assert.Equal(0, PlayerPrefs.GetInt("premium"));
        Assert.Equal(0, gdm.gold);
        Assert.True(offer.offerButton.activeSelf);

        // paysOnce is set before each tap, so both the offer's Buy button and the starter button
        // reach a paid starter purchase; afterwards premium is 1, gold 150000, rubies 130 and the
        // offer button is hidden.
        StoreHost.paysOnce = "starter";
        UICamera.Tap(offer.buyBtn.gameObject);
        StoreHost.paysOnce = "starter";
        UICamera.Tap(starter);
        Assert.Equal(1, PlayerPrefs.GetInt("premium"));
        Assert.Equal(150000, gdm.gold);
        Assert.Equal(130, gdm.ruby);
        Assert.False(offer.offerButton.activeSelf);

        // A premium button made after premium is active shows "Activated" and is disabled.
        premium = Button(IAP_Products.premium);
        Host.Frame();
        Assert.Equal("Activated", Price(premium));
        Assert.False(premium.GetComponent<UIButton>().isEnabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheOfferEndsAfter5000SecondsForGoodAndNeverShowsWithPremium()
    {
        Host.Reset();
        GameDataManagerTests.LoadTitle();
        // 4999 s played leaves one second; after two seconds the offer button hides and offerEnd
        // is saved as 1.
        OneTimeOffer offer = LoadMenu(4999f);
        Host.Frame();
        Assert.True(offer.offerButton.activeSelf);
        Host.Run(2f);
        Assert.False(offer.offerButton.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("offerEnd"));

        // With offerEnd saved, a fresh menu hides the whole offer object.
        offer = LoadMenu(0f);
        Host.Frame();
        Assert.False(offer.gameObject.activeSelf);

        // With offerEnd cleared, a paid premium purchase hides the offer button within 1.1 s.
        PlayerPrefs.DeleteKey("offerEnd");
        offer = LoadMenu(0f);
        GameObject premium = Button(IAP_Products.premium);
        Host.Frame();
        StoreHost.paysOnce = "premium";
        UICamera.Tap(premium);
        Host.Run(1.1f);
        Assert.False(offer.offerButton.activeSelf);

        // With the premium pref already set, the offer button is hidden from the start.
        PlayerPrefs.SetInt("premium", 1);
        offer = LoadMenu(0f);
        Host.Frame();
        Assert.False(offer.offerButton.activeSelf);
    }

    // The costume viewer over Alaster's eight costumes (InventoryTests' menu and hero) with the store.
    internal static CostumeSelector Costumes()
    {
        // Eight costume sets with ids 0–7 on top of InventoryTests' menu and hero, plus the store
        // manager.
        InventoryTests.Hero(InventoryTests.Menu());
        CostumeData[] sets = new CostumeData[8];
        for (int i = 0; i < 8; i++)
        {
            sets[i] = new CostumeData { id = i, mesh_body = new Mesh() };
        }
        GearChangeManager.instance.alasterCostume = sets;
        new GameObject("IAPManager").AddComponent<IAPManager>();
        new GameObject("camera").AddComponent<MouseOrbit>().enabled = false;
        CostumeSelector cs = new GameObject("costumes").AddComponent<CostumeSelector>();
        cs.gameObject.AddComponent<AudioSource>();
        cs.cosuName = Label(cs.gameObject, "name");
        cs.priceRuby = Label(cs.gameObject, "price");
        cs.unlocked = MainMenuTests.Panel("unlocked");
        cs.locked = MainMenuTests.Panel("locked");
        cs.cams = cs.cosuName.gameObject;
        cs.flameWyvernEntrance = InventoryTests.Child<ParticleSystem>(cs, "flame");
        cs.voidwyvernEntrance = InventoryTests.Child<ParticleSystem>(cs, "void");
        cs.clips = new AudioClip[4];
        return cs;
    }

    [Fact]
    public void AWyvernSetUnlocksOnlyWhenTheStorePays()
    {
        Host.Reset();
        StoreHost.prices["wf_alaster"] = "$9.99";
        StoreHost.prices["wv_alaster"] = "$9.99";
        CostumeSelector cs = Costumes();
        cs.OpenViewer();
        // Previous from the opening costume reaches the one saved as costume_alaster_7; after 2.5
        // s it shows locked with the store price $9.99.
        cs.Previous();
        Host.Run(2.5f);
        Assert.True(cs.locked.activeSelf);
        Assert.Equal("$9.99", cs.priceRuby.text);
        // Without payment Buy leaves the key at 0 and the costume locked.
        cs.Buy();
        Assert.Equal(0, PlayerPrefs.GetInt("costume_alaster_7"));
        Assert.True(cs.locked.activeSelf);

        // Once the store pays for wv_alaster, Buy saves costume_alaster_7 as 1 and the unlocked
        // panel shows.
        StoreHost.paysOnce = "wv_alaster";
        cs.Buy();
        Assert.Equal(1, PlayerPrefs.GetInt("costume_alaster_7"));
        Assert.True(cs.unlocked.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
