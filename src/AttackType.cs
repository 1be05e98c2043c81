/// <summary>
/// CritFx hands one of these to CriticalFX.Crit with each crit effect.
/// </summary>
public enum AttackType
{
    slash, blow
}
