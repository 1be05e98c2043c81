/// <summary>
/// The four languages the game can be set to, in declared order.
/// </summary>
public enum Languages
{
    english, spanish, portuguese, indonesia
}
