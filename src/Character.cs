/// <summary>
/// HeroControl indexes its four control GUIs by this, so the order from Alaster to Soul matters.
/// </summary>
public enum Character
{
    Alaster, Edna, Louisa, Soul, Gate
}
