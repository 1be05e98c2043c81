using UnityEngine;

/// <summary>
/// One costume of a hero in GearChangeManager: the meshes and materials of hair, face and body.
/// </summary>
[System.Serializable]
public class CostumeData {
	public int id;
	public Mesh mesh_hair;
	public Mesh mesh_face;
	public Mesh mesh_body;
	public Material mat_hair;
	public Material mat_face;
	public Material mat_body;
}
