using UnityEngine;

/// <summary>
/// The ice that holds an enemy: placed as a child of the enemy, it freezes the enemy's AI for
/// duration seconds. EndFreeze releases the enemy early, e.g. when it dies.
/// </summary>
public class Freeze : MonoBehaviour {

	public float duration = 3f;

	EnemyAI ai;

	void Start ()
	{
		ai = transform.parent.GetComponent<EnemyAI>();
		ai.Freeze(this);
		// An immune enemy is not frozen, and the ice goes at once.
		if (!ai.isFrozen)
		{
			Destroy(gameObject);
			return;
		}
		Invoke("EndFreeze", duration);
	}

	public void EndFreeze ()
	{
		CancelInvoke();
		if (ai.freezer == this)
		{
			ai.EndFreeze();
		}
		Destroy(gameObject);
	}
}
