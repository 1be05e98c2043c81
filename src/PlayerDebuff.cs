using UnityEngine;

/// <summary>
/// A debuff on the hero, spawned from a debuff prefab. PlayerHealth rolls the resistance; once
/// it holds, burn and poison hurt every second, freeze and poison slow the hero to half speed,
/// paralyze holds the hero and silence blocks skills, until the duration runs out.
/// </summary>
public class PlayerDebuff : MonoBehaviour {

	public DebuffType type;
	public float tickPct = 10f; //share of the inflicting hit dealt each second by burn and poison

	Transform target;
	PlayerHealth health;
	float duration;
	float time;
	float tick;
	bool active;

	void Update ()
	{
		if (!active) return;

		// The hero is gone (scene change or destroyed): the debuff goes with it.
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		transform.position = target.position;
		time += Time.deltaTime;
		if (time >= duration)
		{
			// DebuffEnd restores colour and speed once no other debuff needs them.
			health.DebuffEnd(transform);
			ForceEnd();
		}
	}

	public void InflictDebuff (Transform target, float damage, float duration)
	{
		this.target = target;
		this.duration = duration;
		health = target.GetComponent<PlayerHealth>();

		bool success;
		health.DebuffStart(transform, type, out success);
		if (!success)
		{
			Destroy(gameObject);
			return;
		}
		active = true;
		transform.position = target.position;

		Color tint = Color.white;
		switch (type)
		{
			case DebuffType.burn:
				tint = Color.red;
				break;
			case DebuffType.freeze:
				tint = Color.cyan;
				break;
			case DebuffType.poison:
				tint = Color.green;
				break;
			case DebuffType.paralyze:
				tint = Color.yellow;
				break;
			case DebuffType.silence:
				tint = Color.magenta;
				break;
		}
		foreach (SkinnedMeshRenderer r in target.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			r.material.color = tint;
		}

		if (type == DebuffType.burn || type == DebuffType.poison)
		{
			tick = damage * tickPct / 100f;
			if (tick > 0)
			{
				// Ticks start after half a second and repeat each second, as on enemies.
				InvokeRepeating("Damage", 0.5f, 1f);
			}
		}
		if (type == DebuffType.freeze || type == DebuffType.poison)
		{
			// Same half speed as a sprint ending while frozen (PlayerHealth.SprintEnd).
			PlayerStatus status = target.GetComponent<PlayerStatus>();
			status.moveSpeed = status.normalSpd * 0.5f;
			Animator anim = target.GetComponent<Animator>();
			anim.SetFloat("mspdMod", 0.5f);
			anim.SetFloat("aspdMod", 0.5f);
		}
		if (type == DebuffType.paralyze)
		{
			target.GetComponent<CharacterControl>().Stunned(true);
		}
		if (type == DebuffType.silence)
		{
			target.GetComponent<CharacterControl>().Silence(true);
			BuffNotif.instance.RegisterSilence();
		}
	}

	void Damage ()
	{
		health.TakeSpecialDmg(tick);
	}

	/// <summary>
	/// Ends the debuff at once and destroys it; PlayerHealth.Refresh calls it for every debuff and
	/// restores speed, colour and skills itself.
	/// </summary>
	public void ForceEnd ()
	{
		active = false;
		CancelInvoke();
		if (type == DebuffType.paralyze && target)
		{
			target.GetComponent<CharacterControl>().Stunned(false);
		}
		if (type == DebuffType.silence)
		{
			if (target)
			{
				target.GetComponent<CharacterControl>().Silence(false);
			}
			BuffNotif.instance.DeleteSilence();
		}
		Destroy(gameObject);
	}
}
