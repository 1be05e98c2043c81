using System.Collections;
using UnityEngine;

/// <summary>
/// The dragon summoned by the wyvern costumes: it appears behind the hero and strikes the
/// enemies around the hero with a share of the hero's damage, then leaves.
/// </summary>
public class Player_WyvernLord : MonoBehaviour {

	public LayerMask layerMask;
	public float damagePct = 300f; //of the hero's damage
	public float radius = 8f;
	public float strikeDelay = 1f;
	public float lifetime = 3f;

	public void CommenceAttack (PlayerStatus source)
	{
		StartCoroutine(Strike(source));
		Destroy(gameObject, lifetime);
	}

	IEnumerator Strike (PlayerStatus source)
	{
		yield return new WaitForSeconds(strikeDelay);

		// The dragon spawns 5 units behind the hero, facing the same way, so the blow lands on
		// the hero's spot.
		Vector3 center = transform.position + transform.forward * 5f;
		float damage = source.damage * damagePct / 100f;
		Collider[] victims = Physics.OverlapSphere(center, radius, layerMask);
		foreach (Collider item in victims)
		{
			if (item.CompareTag("Enemy"))
			{
				// Integer Range gives 0..99, as in the hero's own attacks.
				bool critHit = Random.Range(0, 100) <= source.critical;
				bool dead;
				item.GetComponent<EnemyHealth>().TakeDamage(source.transform, Random.Range(0.95f * damage, 1.05f * damage), critHit, 0.5f, false, out dead);
			}
		}
	}
}
