/// <summary>
/// Three values numbered 0 to 2 in order; login is the default.
/// </summary>
public enum ButtonEvent
{
    login, openAchivment, openLeaderboard
}
