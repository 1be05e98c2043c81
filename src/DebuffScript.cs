/*
 * A burn on an enemy: StartBurn either stores this object as the enemy's debuff or extends the one
 * already there, tints the body red, and starts Damage every second after half a second. Update
 * counts time and, on expiry, clears the enemy's debuff slot, restores white and destroys this
 * object.
 */
using UnityEngine;

public class DebuffScript : MonoBehaviour {

	float m_duration;
	float m_amount;
	Transform m_target;
	float time;
	bool m_active;

	PlayerStatus player_stat;
	PlayerHealth player_hp;

	EnemyStatus enemy_stat;
	EnemyHealth enemy_hp;
	Renderer targetRenderer;

	float extendedDuration;
	float conversionMod;
	
	void Update () 
	{
		if (m_active) {
			time += Time.deltaTime;
			
			if (time >= m_duration) {
				if (m_target == null) {
					CancelInvoke ();
					Destroy (gameObject);

				} else {
					CancelInvoke ();
					enemy_hp.debuff = null;

					targetRenderer.material.color = Color.white;
					Destroy (gameObject);
				}
			}
		}
	}

	public void StartBurn(Transform target, float duration, float amount) {
		m_target = target;

		enemy_hp = m_target.GetComponent<EnemyHealth>();
		extendedDuration = ActivePlayer.instance.GetComponent<PlayerStatus>().EF_burn_duration;
		conversionMod = GameManager.instance.GetElConversionValue();
		
		if (enemy_hp.debuff) {
			enemy_hp.debuff.Extend(duration, amount);
			Destroy(gameObject);

		} else {
            m_active = true;

			enemy_hp.debuff = this;
			m_amount = amount;
			// EF_burn_duration is a percentage bonus: duration 4 with a bonus of 50 gives 4 + 0.5
			// × 4 = 6 seconds.
			m_duration = duration + ((extendedDuration / 100f) * duration);
        }

        targetRenderer = m_target.FindChild("body").GetComponent<Renderer>();

        targetRenderer.material.color = Color.red;
        InvokeRepeating("Damage", 0.5f, 1f);
	}

	void Damage() {
		if (enemy_hp) {
			bool death;
			enemy_hp.DebuffDamage(m_amount, out death);

			if (conversionMod > 0) {
				float drainHp = m_amount * conversionMod;
				// With conversionMod above 0, each tick drops at least 1 health as a life orb;
				// amount 3 at 0.2 gives 0.6, which is raised to 1.
				if (drainHp < 1) {
					drainHp = 1;
				}
				ItemDropManager.instance.LifeOrbDrop(m_target, drainHp);
			}

			if (enemy_hp.tag == ("Dead")) {
				CancelInvoke();
				Destroy(gameObject);
			}		
		}
	}

	/// <summary>
	/// Keeps the larger duration and the larger amount; time is not reset, so the new duration
	/// counts from the first application.
	/// </summary>
	public void Extend(float duration, float amount) {
		float d = duration + ((extendedDuration / 100f) * duration);
		if (d > m_duration) {
			m_duration = d;
		}
		if (amount > m_amount) {
			m_amount = amount;
		}
	}
}
