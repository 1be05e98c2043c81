/// <summary>
/// Twelve quest kinds, alaster to earn, numbered 0 to 11 in order.
/// </summary>
public enum QuestType
{
    alaster, edna, louisa, zerav, demonSlay, bossSlay, clear, purchase, dismantle, upgrade, potion, earn
}
