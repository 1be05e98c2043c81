/// <summary>
/// The three companion combat modes: toNearest, toMaster and free.
/// </summary>
public enum PetCombatType
{
    toNearest, toMaster, free
}
