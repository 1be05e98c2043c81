/// <summary>
/// Four values numbered 0 to 3 in order; Single is the default.
/// </summary>
public enum HunterShootType
{
    Single, TriSpread, FiveSpread, Surround
}
