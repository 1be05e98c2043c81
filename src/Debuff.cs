/// <summary>
/// EdnaPyroWave passes burn, the only value, to DebuffManager.InflictDebuff.
/// </summary>
public enum Debuff
{
    burn
}
