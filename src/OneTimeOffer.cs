/*
 * Shows a limited-time starter offer while the game data manager's timeCounter stays at or under
 * 5000 and neither the offerEnd nor the premium PlayerPrefs flag is 1. Start checks this once. It
 * then either hides the offer button and this object, or starts a once-a-second coroutine that
 * refreshes both countdown labels and retires the offer when time runs out or premium turns on.
 * OpenOffer and CloseOffer only change the panel's alpha, so the countdown keeps running while the
 * panel looks closed.
 */
using System.Collections;
using UnityEngine;

public class OneTimeOffer : MonoBehaviour
{
    public static OneTimeOffer instance;
    // message
    public UILabel offerTime;
    public UILabel buttonOfferTime;

    // buttons
    public UIButton buyBtn;
    public GameObject offerButton;

    //label
    public UILabel priceLabel;

    private bool offerAvailable;
    private GameDataManager gdm;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // initialize player data
        gdm = GameDataManager.instance;

        // get timestamp = 0 when fresh load;
        offerAvailable = (gdm.timeCounter > 5000f) ? false : true;

        // check if this is the first offer
        if (PlayerPrefs.GetInt("offerEnd") == 1)
        {
            offerAvailable = false;
        }

        // don't bother if you already bought premium
        if (PlayerPrefs.GetInt("premium") == 1)
        {
            offerAvailable = false;
        }

        // check if should disable
        if (!offerAvailable)
        {
            offerButton.SetActive(false);
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(UpdateTimer());
        }
    }

    public void OpenOffer()
    {
        GetComponent<UIPanel>().alpha = 1f;
        try
        {
            // If the price lookup throws, the exception is swallowed and priceLabel keeps its
            // previous text.
            priceLabel.text = IAPManager.GetPrice(IAP_Products.starter);
        }
        catch { }
    }

    public void CloseOffer()
    {
        GetComponent<UIPanel>().alpha = 0f;
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (PlayerPrefs.GetInt("premium") == 1)
            {
                offerButton.SetActive(false);
                gameObject.SetActive(false);
                yield break;
            }

            float playTime = gdm.timeCounter;

            // Example: a timeCounter of 1400 leaves 3600 seconds, shown as 01:00:00; Hours leaves
            // out whole days, which cannot occur within 5000 seconds.
            float remaining = 5000f - playTime;
            System.TimeSpan timer = System.TimeSpan.FromSeconds(remaining);

            if (timer.TotalSeconds > 0)
            {
                string remainTime = string.Format("{0:D2}:{1:D2}:{2:D2}",
                    timer.Hours, timer.Minutes, timer.Seconds);
                offerTime.text = "this offer will end in " + remainTime;
                offerButton.SetActive(true);
                buttonOfferTime.text = remainTime;
            }
            else
            {
                // Saving offerEnd stops Start from showing the offer on later launches, and
                // deactivating this object also stops the coroutine.
                PlayerPrefs.SetInt("offerEnd", 1);
                offerButton.SetActive(false);
                gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void Buy()
    {
        // load validate if succes
        IAPManager.instance.Buy(IAP_Products.starter);
    }

    public void Bought()
    {
        MainMenu.instance.PremiumActivated();
        // PremiumActivated runs on every call, but the gold and rubies are granted only once,
        // gated by the getOffer key.
        if (!PlayerPrefs.HasKey("getOffer"))
        {
            GetItemNotification.instance.AddItem("gold", "Gold", 150000, ItemCategory.consume);
            GetItemNotification.instance.AddItem("ruby", "Ruby", 130, ItemCategory.consume);
            GetItemNotification.instance.Show(false);
            PlayerPrefs.SetInt("getOffer", 1);
        }

        offerButton.SetActive(false);
        gameObject.SetActive(false);
    }
}
