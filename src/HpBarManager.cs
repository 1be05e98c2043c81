using UnityEngine;

/// <summary>
/// Makes the screen-space bars and markers that follow a target: enemy HP bars and soul curse
/// marks go under the HUD root, custom markers follow the target in the world.
/// </summary>
public class HpBarManager : MonoBehaviour {

	public static HpBarManager instance;

	public GameObject hudRoot;
	public GameObject hpBarPrefab;
	public GameObject cursePrefab;

	void Awake()
	{
		instance = this;
	}

	public void CreateMyHpBar(Transform t)
	{
		NGUITools.AddChild(hudRoot, hpBarPrefab).GetComponent<HpBarFollow>().SetTarget(t);
	}

	/// <summary>
	/// A new curse starts at one stack, so it is drawn at level 1 here.
	/// </summary>
	public SoulCurse CreateCurse(Transform t)
	{
		SoulCurse curse = NGUITools.AddChild(hudRoot, cursePrefab).GetComponent<SoulCurse>();
		curse.DrawCurse(t, 1);
		return curse;
	}

	/// <summary>
	/// The prefab's own position is its offset from the target, which it keeps while following.
	/// </summary>
	public GameObject CreateCustom(Transform t, GameObject prefab)
	{
		Vector3 offset = prefab.transform.position;
		GameObject go = Instantiate(prefab, t.position + offset, prefab.transform.rotation);
		go.AddComponent<FollowObject>().SetTarget(t, offset);
		return go;
	}
}
