/*
 * Drives one consumable quick-slot button, bound to slot A or B, whose item and count come from
 * the PlayerConsumable record that GameDataManager loads. In the menu scene a click either assigns
 * the inventory's inspected item to this slot or opens the slot's own item for inspection, and
 * Restock tops the slot up to five from the inventory. In the mission scene a press uses one item
 * on the active player and starts a short cooldown. Init must run before Refresh, because Refresh
 * writes to the icon and label that Init looks up; Restock calls both itself, so it also works
 * before Start has run.
 */
using UnityEngine;

public class ConsumableGUIButton : MonoBehaviour
{

    public SceneState scene;
    public ConsumeSlot slot;

    /// <summary>
    /// The item in the slot and its count; each Refresh reloads both from the saved consumable
    /// record.
    /// </summary>
    Item item = null;
    /// <summary>
    /// The inventory item picked by AssignToSlot; it is only read and written inside that method.
    /// </summary>
    Item assign = null;
    int amt = 0;
    GameDataManager gdm;
    PlayerConsumable con;
    UISprite icon;
    UILabel amount;
    GameObject fx;
    Collider col;
    MainMenu menu;
    InventoryManager im;
    /// <summary>
    /// Guards Init so the component lookups run once, whichever of Start or an early Restock gets
    /// there first.
    /// </summary>
    bool isInit = false;

    /// <summary>
    /// timer counts seconds while onCooldown is set; Update clears both after 0.4 seconds, and
    /// UseItem ignores presses until then.
    /// </summary>
    float timer = 0;
    bool onCooldown = false;

    // Use this for initialization
    void Start()
    {
        Init();
        Refresh();
    }

    void Init()
    {
        if (isInit) return;

        col = GetComponent<Collider>();
        menu = MainMenu.instance;
        im = InventoryManager.instance;
        gdm = GameDataManager.instance;
        icon = transform.Find("icon").GetComponent<UISprite>();
        amount = transform.Find("Label").GetComponent<UILabel>();

        // Only the menu button has an fx child; in other scenes fx stays null and SetTouch skips
        // it.
        if (scene == SceneState.menu)
        {
            fx = transform.Find("fx").gameObject;
        }

        isInit = true;
    }

    void Refresh()
    {
        // The record is reloaded on every call, so the slot shows whatever AddItem, ChangeItem or
        // Consume last wrote.
        con = gdm.LoadConsumableData();

        if (slot == ConsumeSlot.A)
        {
            item = con.slotA;
            amt = con.amountA;
        }
        else
        {
            item = con.slotB;
            amt = con.amountB;
        }

        // An empty slot gets a blank icon and label, and its stored count is written back as zero.
        if (item == null)
        {
            item = null;
            icon.spriteName = string.Empty;
            amount.text = string.Empty;

            con.ChangeItem(slot, item, 0);
        }
        else
        {
            icon.spriteName = item.id;
            amount.text = amt.ToString();
        }
    }

    /// <summary>
    /// Fills the slot up to five from the menu inventory's stack with the same id. Example: the
    /// slot holds 2, so sel is 3; with 10 in the inventory, the inventory drops to 7 and the slot
    /// rises to 5; with only 2 in the inventory, both move, the slot reaches 4 and the inventory
    /// reaches 0.
    /// </summary>
    public void Restock()
    {
        Init();
        Refresh();

        // Empty slots, items without an id and slots already at five or more are left as they are.
        if (item == null) return;
        if (string.IsNullOrEmpty(item.id)) return;
        if (amt >= 5) return;
        
        Item itm = menu.inventory.returnItemById(item.id);
        int sel = 5 - amt;
        int res = 0;

        // With no matching inventory stack, res stays 0 and only the zero-count check below can
        // change the record.
        if (itm != null)
        {
            if ((itm.amount - sel) <= 0)
            {
                amt += itm.amount;
                res = itm.amount;
                itm.amount = 0;
            }
            else
            {
                itm.amount -= sel;
                amt += sel;
                res = sel;
            }
        }

        // A slot still at zero after the transfer is cleared rather than kept with a zero count.
        if (amt == 0)
        {
            con.ChangeItem(slot, null, 0);
        }
        else
        {
            con.AddItem(slot, res);
        }

        // An emptied inventory stack is deleted; otherwise its reduced amount is saved back.
        if (itm != null)
        {
            if (itm.amount <= 0)
            {
                menu.inventory.DeleteByFoundId(ItemCategory.consume);
            }
            else
            {
                menu.inventory.ChangeFoundConsumableData(itm.GetJsonData());
            }
        }

        // Redrawing the inventory first and then this button keeps both in step with the saved
        // data.
        menu.inventory.RefreshConsume();
        Refresh();
    }

    /// <summary>
    /// Restocks from the InventoryManager consume database instead of the menu inventory, and hands
    /// the reduction to ReduceConsume instead of editing the item directly. It uses item, amt and
    /// con from an earlier Refresh, and does not reload them or redraw the button.
    /// </summary>
    public void AfterClearRestock()
    {
        if (item == null) return;
        if (string.IsNullOrEmpty(item.id)) return;
        if (amt >= 5) return;

        Item itm = im.consumeDatabase.GetItem(item.id);
        int sel = 5 - amt;
        int res = 0;

        // Same top-up-to-five arithmetic as Restock: the smaller of the stack and the missing
        // count is moved.
        if ((itm.amount - sel) <= 0)
        {
            amt += itm.amount;
            res = itm.amount;
        }
        else
        {
            amt += sel;
            res = sel;
        }

        con.AddItem(slot, res);
        im.ReduceConsume(item.id, res);
    }

    // Update is called once per frame
    void Update()
    {
        if (onCooldown)
        {
            timer += Time.deltaTime;
            if (timer >= 0.4f)
            {
                timer = 0;
                onCooldown = false;
            }
        }
    }

    /// <summary>
    /// Menu only: with an item under inspection, the click assigns it to this slot; otherwise a
    /// filled slot opens its own item for inspection.
    /// </summary>
    void OnClick()
    {
        if (scene == SceneState.menu)
        {
            if (menu.inventory.GetInspectedItem())
            {
                AssignToSlot();
            }
            else
            {
                if (item != null)
                {
                    Inspect(item);
                }
            }
        }
    }

    /// <summary>
    /// Mission only: the item is used on press down, not on release.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (scene == SceneState.mission)
            {
                UseItem();
            }
        }
    }

    /// <summary>
    /// Puts the inspected inventory item into this slot. If it has the same id as the current item,
    /// this becomes a Restock; a different item already here is first returned to the inventory
    /// with its full count.
    /// </summary>
    void AssignToSlot()
    {
        assign = im.consumeDatabase.GetItem(menu.inventory.GetInspectedItem().id);

        if (item != null)
        {
            if (assign.id == item.id)
            {
                Restock();
                return;
            }
            else
            {
                im.AddItem(item.id, ItemCategory.consume, amt);
            }
        }

        // At most five are moved. Example: a stack of 8 gives adder 5 and leaves 3; a stack of 3
        // gives adder 3 and leaves 0, which deletes the inventory entry.
        int adder = 0;
        if (assign.amount >= 5)
        {
            adder = 5;
        }
        else
        {
            adder = assign.amount;
        }

        amt = adder;
        assign.amount -= adder;

        if (assign.amount == 0)
        {
            menu.inventory.DeleteItem(ItemCategory.consume);
        }
        else
        {
            menu.inventory.ChangeConsumableData(assign.GetJsonData());
        }

        amount.text = adder.ToString();

        con.ChangeItem(slot, assign, adder);
        menu.inventory.RefreshConsume();
        Refresh();

    }

    /// <summary>
    /// Ignored while the game is on hold, after a win or a loss, when the slot is empty, or during
    /// the cooldown.
    /// </summary>
    void UseItem()
    {
        if (GameManager.instance.state == GAME_STATE.HOLD) return;
        if (GameManager.instance.win) return;
        if (GameManager.instance.lose) return;

        if (amt == 0)
        {
            return;
        }

        if (onCooldown) return;

        // percentValue chooses the percentage heal or MP restore; without it, value is passed to
        // the fixed-amount method.
        if (item.type == ItemType.hpPotion)
        {
            // do useHP
            if (item.percentValue)
            {
                ActivePlayer.instance.GetComponent<PlayerHealth>().Heal(item.value);
            }
            else
            {
                ActivePlayer.instance.GetComponent<PlayerHealth>().HealByAmount(item.value);
            }
        }
        else if (item.type == ItemType.mpPotion)
        {
            // do useMP
            if (item.percentValue)
            {
                ActivePlayer.instance.GetComponent<PlayerStatus>().RecoverMP(item.value);
            }
            else
            {
                ActivePlayer.instance.GetComponent<PlayerStatus>().RecoverMPFixed(item.value, true);
            }
        }
        else if (item.type == ItemType.cleanser)
        {
            // cleanser
            ActivePlayer.instance.GetComponent<PlayerHealth>().Cleanser();
        }

        // The local count, the label and the saved record are all decremented here, so a later
        // Refresh agrees with what is shown.
        amt--;
        amount.text = amt.ToString();
        con.Consume(slot);

        onCooldown = true;

        // Any exception from the daily quest call is swallowed, so item use still completes.
        try
        {
            DailyQuest.instance.UsePotion();
        }
        catch { }
    }

    void Inspect(Item e)
    {
        MainMenu.instance.inventory.InspectBringConsume(e, slot);
    }

    /// <summary>
    /// Empties the slot and returns its count to the inventory; the item and amt fields keep their
    /// old values until Refresh, so they supply the id and count for the return.
    /// </summary>
    public void RemoveSelected()
    {
        con.ChangeItem(slot, null, 0);
        im.AddItem(item.id, ItemCategory.consume, amt);
        menu.inventory.RefreshConsume();
        Refresh();
    }

    /// <summary>
    /// _fx toggles the fx object, which exists only on the menu-scene button.
    /// </summary>
    public void SetTouch(bool on, bool _fx)
    {
        if (col)
        {
            col.enabled = true;
        }

        if (fx)
        {
            fx.SetActive(_fx);
        }
    }
}
