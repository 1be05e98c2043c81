using UnityEngine;

/// <summary>
/// Soul's curse marker over an enemy: one mark per curse stack, following the enemy on screen.
/// EnemyHealth destroys it when the curse runs out.
/// </summary>
public class SoulCurse : MonoBehaviour {

	public GameObject[] stacks;
	public Vector3 offset;

	Transform target;

	void LateUpdate ()
	{
		if (target)
		{
			NGUIMath.OverlayPosition(transform, target.position + offset, Camera.main, UICamera.mainCamera);
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void DrawCurse (Transform target, int level)
	{
		this.target = target;
		for (int i = 0; i < stacks.Length; i++)
		{
			stacks[i].SetActive(i < level);
		}
	}
}
