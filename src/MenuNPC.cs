/// <summary>
/// The menu characters and windows: merchant, blacksmith and the prize box.
/// </summary>
public enum MenuNPC
{
    merchant, blacksmith, prizebox
}
