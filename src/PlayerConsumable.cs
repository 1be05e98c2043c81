/*
 * Holds two consumable slots, each an Item with a count, and keeps them as JSON in the
 * "consumable" PlayerPrefs key. Save first turns each Item into a string field, then serialises
 * the component itself. GetData reverses this: it overwrites the fields and rebuilds each Item as
 * a new ScriptableObject from its string. ChangeItem, Consume and AddItem each end by calling
 * Save, so the stored copy follows every change.
 */
using UnityEngine;

public class PlayerConsumable : MonoBehaviour
{
    public Item slotA;
    public Item slotB;
    public int amountA;
    public int amountB;

    public string stringA;
    public string stringB;

    private string data;

    public void GetData()
    {
        // Slots and strings are reset first, so a missing key or an empty string leaves that slot
        // null. The amounts are not reset and keep their current values when the key is missing.
        slotA = null;
        slotB = null;
        stringA = string.Empty;
        stringB = string.Empty;
        if (PlayerPrefs.HasKey("consumable"))
        {
            data = PlayerPrefs.GetString("consumable");
            JsonUtility.FromJsonOverwrite(data, this);

            if (!string.IsNullOrEmpty(stringA))
            {
                slotA = ScriptableObject.CreateInstance<Item>();
                JsonUtility.FromJsonOverwrite(stringA, slotA);
            }

            if (!string.IsNullOrEmpty(stringB))
            {
                slotB = ScriptableObject.CreateInstance<Item>();
                JsonUtility.FromJsonOverwrite(stringB, slotB);
            }
        }
    }

    public void Save()
    {
        if (slotA != null)
        {
            stringA = slotA.GetJsonData();
        }
        else
        {
            stringA = string.Empty;
        }

        if (slotB != null)
        {
            stringB = slotB.GetJsonData();
        }
        else
        {
            stringB = string.Empty;
        }

        PlayerPrefs.SetString("consumable", JsonUtility.ToJson(this));
    }

    public void ChangeItem(ConsumeSlot slot, Item newItem, int amount)
    {
        if (slot == ConsumeSlot.A)
        {
            slotA = newItem;
            amountA = amount;
            // Clearing a slot with null sets its count to 0 whatever amount was passed. For
            // example, ChangeItem(A, null, 5) leaves amountA at 0.
            if (newItem == null)
            {
                amountA = 0;
                stringA = string.Empty;
            }
        }
        else
        {
            slotB = newItem;
            amountB = amount;
            if (newItem == null)
            {
                amountB = 0;
                stringB = string.Empty;
            }
        }
        Save();
    }

    public void Consume(ConsumeSlot slot)
    {
        if (slot == ConsumeSlot.A)
        {
            amountA--;
            if (amountA == 0)
            {
                stringA = string.Empty;
            }
        }
        else
        {
            amountB--;
            if (amountB == 0)
            {
                stringB = string.Empty;
            }
        }
        Save();

    }

    public void AddItem(ConsumeSlot slot, int amt)
    {
        if (slot == ConsumeSlot.A)
        {
            // Only the count changes and the item stays, so adding to an empty slot gives a count
            // with no item.
            amountA += amt;
        }
        else
        {
            amountB += amt;
        }
        Save();
    }
}
