/// <summary>
/// Four values numbered 0 to 3 in order; normal is the default.
/// </summary>
public enum Difficulty
{
    normal, hard, hell, abyss
}
