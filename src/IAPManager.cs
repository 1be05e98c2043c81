using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store front: every product is a one-time purchase; what a paid one gives is handed to the
/// scripts that own it. A failed purchase gives nothing.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance;

    IStoreController m_StoreController;

    void Awake()
    {
        instance = this;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (IAP_Products id in System.Enum.GetValues(typeof(IAP_Products)))
        {
            builder.AddProduct(id.ToString(), ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    // Throws when the store does not sell the product; the offer and the costume viewer catch it.
    public static string GetPrice(IAP_Products id)
    {
        return instance.m_StoreController.products.WithID(id.ToString()).metadata.localizedPriceString;
    }

    public void Buy(IAP_Products id)
    {
        m_StoreController.InitiatePurchase(id.ToString());
    }

    public void BuyWFAlaster() { Buy(IAP_Products.wf_alaster); }
    public void BuyWVAlaster() { Buy(IAP_Products.wv_alaster); }
    public void BuyWFEdna() { Buy(IAP_Products.wf_edna); }
    public void BuyWVEdna() { Buy(IAP_Products.wv_edna); }
    public void BuyWFLouisa() { Buy(IAP_Products.wf_louisa); }
    public void BuyWVLouisa() { Buy(IAP_Products.wv_louisa); }
    public void BuyWFZerav() { Buy(IAP_Products.wf_soul); }
    public void BuyWVZerav() { Buy(IAP_Products.wv_soul); }

    public void OnInitialized(IStoreController controller)
    {
        m_StoreController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        switch (id)
        {
            case nameof(IAP_Products.premium):
                MainMenu.instance.PremiumActivated();
                break;
            case nameof(IAP_Products.starter):
                OneTimeOffer.instance.Bought();
                break;
            default:
                // Wyvern sets: "wf_<hero>" is costume 6, "wv_<hero>" costume 7.
                PlayerPrefs.SetInt("costume_" + id.Substring(3) + (id[1] == 'f' ? "_6" : "_7"), 1);
                CostumeSelector.instance.IAPBuySuccess();
                break;
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("purchase failed: " + reason);
    }
}
