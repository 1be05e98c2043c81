public enum Options
{
    None,
    // 1 to 17: the stats that InventoryManager.RandomizeSubOpt rolls
    ATK, CRIT, DEF, ASPD, HP, HP_regen, MP, MP_regen, CooldownReduce,
    StunResist, FlameResist, IceResist, PoisonResist, STR, AGI, INT, VIT,
    // 18 up: the jewel options
    Burst, Conserve, Recharge, Frenzy, Focus, Temper, LifeSteal, ManaSteal, Resistance
}
