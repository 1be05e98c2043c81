/// <summary>
/// Six values numbered 0 to 5; none is 0, the default.
/// </summary>
public enum DebuffType
{
    none, burn, freeze, poison, paralyze, silence
}
