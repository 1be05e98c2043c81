/*
 * Labels a store button for its product and starts a purchase when clicked. The premium product
 * reads "Activated" and is disabled once the saved "premium" flag is 1. Other products show
 * IAPManager's price text in a child named "price".
 */
using UnityEngine;

using UnityEngine.Purchasing;

public class IAPButton : MonoBehaviour {
    public IAP_Products id;
    public float hasValue;
    UILabel price;

    private void Start() {
        if (id == IAP_Products.premium) {
            // The premium button takes its label from its first child instead of a child named
            // "price".
            price = transform.GetChild(0).GetComponent<UILabel>();

            bool bought = (PlayerPrefs.GetInt("premium") == 1) ? true : false;
            if (bought) {
                price.text = "Activated";
                GetComponent<UIButton>().isEnabled = false;
            }
            else {
                price.text = "Activate";
                GetComponent<UIButton>().isEnabled = true;
            }
        }
        else {
            price = transform.Find("price").GetComponent<UILabel>();
            price.text = IAPManager.GetPrice(id);

        }
    }

    private void OnClick() {
        if (id != IAP_Products.premium) {
            int ruby = GameDataManager.instance.GetRuby();
        }
        // Every click passes this button's id to IAPManager.instance.Buy.
        IAPManager.instance.Buy(id);
    }
}
