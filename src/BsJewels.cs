/*
 * Shows one jewel's icon and stock count and hands the jewel to the blacksmith menu on click. Init
 * caches the widgets and singletons and takes the material key from the icon's sprite name, so it
 * must run before OnClick or Refresh.
 */
using UnityEngine;

public class BsJewels : MonoBehaviour
{
    private UISprite icon;
    private UILabel amount;
    private BlacksmithMenu bs;
    private InventoryManager im;

    private string key;
    private int amt;
    private int index;

    public void Init()
    {
        icon = transform.Find("Sprite").GetComponent<UISprite>();
        amount = transform.Find("amount").GetComponent<UILabel>();
        bs = MainMenu.instance.blacksmithMenu;
        im = InventoryManager.instance;

        key = icon.spriteName;
        // Only the last character of the object's name is read, as a digit: "Jewel3" gives 3, and
        // "Jewel12" gives 2.
        index = gameObject.name[gameObject.name.Length - 1] - '0';

        Refresh();
    }

    public void OnClick()
    {
        bs.SelectJewel(key, amt, transform.position, index);
    }

    public void Refresh()
    {
        amt = im.materialDatabase.GetItem(key).amount;
        if(amt <= 0)
        {
            icon.color = Color.gray;
        }else
        {
            icon.color = Color.white;
        }

        amount.text = amt.ToString();
    }
}
