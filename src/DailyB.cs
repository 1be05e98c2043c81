/// <summary>
/// Four values numbered 0 to 3; infinity is 0, the default.
/// </summary>
public enum DailyB
{
    infinity, chaotic, march, treasure
}
