/// <summary>
/// Two radar kinds: enemy is 0 and portal is 1.
/// </summary>
public enum RadarType
{
    enemy, portal
}
