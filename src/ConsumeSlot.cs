/// <summary>
/// Two values: A is 0 and the default, and B is 1.
/// </summary>
public enum ConsumeSlot
{
    A, B
}
