/// <summary>
/// Seven values numbered 0 to 6; closed is 0, the default.
/// </summary>
public enum Blacksmith
{
    closed, upgrade, appraise, socket, transcend, dismantle, craft
}
