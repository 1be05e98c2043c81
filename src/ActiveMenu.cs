/// <summary>
/// Twenty-five values numbered from 0 in order; none is 0, the default.
/// </summary>
public enum ActiveMenu
{
    none, status, skill, inventory, blacksmith, merchant, costume, companion, message, cloud, boost, coupon,
    achievement, prizebox, settings, worldmap, quit, dailyA, attendance, quest, dailyboost, dailyB, treasure, march, chaos
}
