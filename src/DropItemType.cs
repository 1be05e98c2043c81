/// <summary>
/// Six values numbered 0 to 5 in order; gold is the default.
/// </summary>
public enum DropItemType
{
    gold, ruby, item, lifeorb, redpot, blupot
}
