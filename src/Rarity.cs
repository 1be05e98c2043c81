/// <summary>
/// Three rarity values: common is 0, rare 1, epic 2.
/// </summary>
public enum Rarity
{
    common, rare, epic
}
