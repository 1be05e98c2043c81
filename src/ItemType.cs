/// <summary>
/// Three item kinds, in declared order: two potion kinds and a cleanser.
/// </summary>
public enum ItemType
{
    hpPotion, mpPotion, cleanser
}
