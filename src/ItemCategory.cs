/// <summary>
/// The three inventory tabs; InventoryGUI uses each value as an index into its three sorted flags.
/// </summary>
public enum ItemCategory
{
    equip, material, consume
}
