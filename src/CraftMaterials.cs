/// <summary>
/// Sixteen values numbered 0 to 15 in order; none is 0, the default.
/// </summary>
public enum CraftMaterials
{
    none, ironbar, silverbar, goldbar, titaniumbar, cloth, fabric, hide, leather, voids, wind, water, fire, dull_gem,
    common, rare
}
