using UnityEngine;

/// <summary>
/// One weapon look in GearChangeManager, by equipment id: the sword and shield (or aura) prefabs,
/// or the mesh and material worn on the hero itself.
/// </summary>
[System.Serializable]
public class WeaponData {
	public string id;
	public GameObject prefab1;
	public GameObject prefab2;
	public Mesh mesh;
	public Material material;
}
