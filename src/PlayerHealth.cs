/*
 * Tracks the hero's health and combat state: it takes damage after guard, block and defense
 * checks, heals and regenerates, and runs the stun, elemental debuff, counter buff and immunity
 * timers. Start fetches PlayerStatus and the Animator, and SetStatus must run before any damage or
 * healing, since it copies the status stats into baseline fields and gets the HP bar.
 * UpdateHpBarValue rebuilds status.damage and status.block from those baselines plus the counter
 * and low-health bonuses, so other stat changes have to go through the baseline fields or they get
 * overwritten. A Gate character skips Update entirely, takes a flat 1 damage per hit and reports
 * its health to DemonMarch.
 */
using System;
using UnityEngine;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Reads PlayerStatus, Animator, CharacterControl and AudioSource through GetComponent, so all of
/// them must be on the same object.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
	/// <summary>
	/// Seconds a hit keeps TakeDamage from landing another; Update counts it in time.
	/// </summary>
	public float invulnerableTime;
	public AudioClip[] hitclip;
	public AudioClip[] dieclip;
	public GameObject healFx;
	public GameObject stun;
	public GameObject blockFx;
	public GameObject immuneFx;

	private int current = 1;
	private PlayerCombatStatusBar hpBar;
	private GameManager manager;
	private PlayerStatus status;
	private Animator anim;
	/// <summary>
	/// Filled on first use by InvulBlink with child indices 1 to 3.
	/// </summary>
	private Transform[] children;
	/// <summary>
	/// Filled on first use by DebuffEnd; Refresh reads it too.
	/// </summary>
	private Material[] childrenMat;
	private GameObject stunFx;

	float hp;
	float maxHp;
	/// <summary>
	/// Baselines taken in SetStatus and LevelUp; status.damage and status.critical are rebuilt from
	/// these and never trusted as a base.
	/// </summary>
	float normalDmg;
	float normalCrit;
	float levelPoint;
	float normalAspdMod;
	float normalMspdMod;
	float ampedCrit;

	float time;
	float bufftime;
	float buffduration;
	float stuntime;
	float stunduration;
	float regenTime;

	[HideInInspector]public bool invulnerable;
	[HideInInspector]public bool guard;
	[HideInInspector]public bool buff;
	[HideInInspector]public bool stunned;
	[HideInInspector]public bool block;
	[HideInInspector]public bool dead;

	bool superarmor;
	/// <summary>
	/// True while the HP fraction is at or below status.HLS_hp_threshold percent; only
	/// UpdateHpBarValue and the death paths change it.
	/// </summary>
	bool hls;
	/// <summary>
	/// Set when TakeDamage drops hp to zero; after that Stun does nothing.
	/// </summary>
	bool noHp;
	/// <summary>
	/// Transforms of active debuff sources: DebuffStart adds, DebuffEnd removes and purges
	/// destroyed entries.
	/// </summary>
	List<Transform> debuffs;

	#region INSERT FOR PROJECT 0

	int maxDebuffCount = 99;
	/// <summary>
	/// After this many counted hits the next unguarded hit gets +100 block chance; 9999 in practice
	/// never triggers.
	/// </summary>
	int blockThreshold = 9999;
	/// <summary>
	/// Counts hits and blocks alike. Example with threshold 5: it reaches 5, the next hit sets it
	/// to -1 and forces the bonus, and the block's increment brings it back to 0.
	/// </summary>
	int hitCount;

	float stunRes;
	float flameRes;
	float iceRes;
	float poisRes;
	/// <summary>
	/// Added after the level-scaled defense and before the 90 cap; SetFury adds and removes 30.
	/// </summary>
	float extraDef;

	float counterDmgAmp;
	float wotkDmgAmp;
	float normalBlock;
	float normalStunRes;

	public bool immune;
	float immuneTime;
	GameObject immunity;

	/// <summary>
	/// At most three shields. Each one consumed on a hit grants +100 block chance, and while any
	/// remain RegenHp adds the regenMod bonus.
	/// </summary>
	List<GameObject> petShield = new List<GameObject>();

	DemonMarch dmarch;

	bool frozen;
	float regenMod;

	#endregion

	void Start ()
	{
		debuffs = new List<Transform> ();
		manager = GameManager.instance;
		status = GetComponent<PlayerStatus> ();
		levelPoint = GameUtility.GetLevelPoint (status.level);
		anim = GetComponent<Animator> ();

		// Only a Gate character fetches DemonMarch, and UpdateGateHpBar depends on it.
		if (status.character == Character.Gate) {
			dmarch = DemonMarch.instance;
		}
	}

	void Update ()
	{
		if (status.character == Character.Gate) {
			return;
		}

		if (invulnerable) {
			time += Time.deltaTime;
			if (time >= invulnerableTime) {
				// Restores layer 8; the hit paths switch to layer 9 while invulnerable.
				gameObject.layer = 8;
				invulnerable = false;
				time = 0;
				StopCoroutine (InvulBlink ());
			}
		}

		if (buff) {
			bufftime += Time.deltaTime;
			if (bufftime >= buffduration) {
				NormalizeDamage ();
			}
		}

		if (stunned) {
			stuntime += Time.deltaTime;
			if (stuntime >= stunduration) {
				StunEnd ();
			}
		}

		if (immune) {
			immuneTime += Time.deltaTime;
			// Immunity from Cleanser lasts 10 seconds.
			if (immuneTime >= 10) {
				immuneTime = 0;
				immune = false;
				Destroy (immunity);
			}
		}

		if (stunFx) {
			stunFx.transform.position = new Vector3 (transform.position.x, transform.position.y + 4, transform.position.z);
		}

		if (!dead) {
			regenTime += Time.deltaTime;
			// One HP and MP regen tick every 1.2 seconds while alive.
			if (regenTime > 1.2f) {
				RegenHp ();
				status.RegenMp ();
				regenTime = 0;
			}
		}
	}

	public void SetStatus ()
	{
		// HP is floored, so a status.hp of 1234.7 gives 1234.
		hp = maxHp = Mathf.FloorToInt (status.hp);
		normalBlock = status.block;
		normalDmg = status.damage;
		counterDmgAmp = normalDmg * 0.25f;
		wotkDmgAmp = normalDmg * (status.HLS_buff_pct / 100f);
		normalCrit = status.critical;
		ampedCrit = normalCrit + 25;
		normalStunRes = stunRes = status.stunResist;
		flameRes = status.flameResist;
		iceRes = status.iceResist;
		poisRes = status.poisonResist;

		// The cap is written back into status, so aspdMod stays between 0.8 and 1.2; for example
		// 25 gives 1.05.
		if (status.attackSpeed > 40) {
			status.attackSpeed = 40;
		}
		normalAspdMod = 0.8f + (status.attackSpeed / 100);
		normalMspdMod = 0.8f;

		anim.SetFloat ("aspdMod", normalAspdMod);
		anim.SetFloat ("mspdMod", normalMspdMod);
		hpBar = manager.playerHpBar.GetComponent<PlayerCombatStatusBar> ();
		hpBar.SetMaxVal ((int)maxHp);
		buffduration = 3;


		blockThreshold = Mathf.RoundToInt (status.guardian_blockThreshold);
		if (blockThreshold == 0) {
			blockThreshold = 9999;
		}
		// A debuff limit of 0 is replaced by 20, the limit of a hero without the guardian passive,
		// so DebuffStart does not reject every debuff.
		maxDebuffCount = Mathf.RoundToInt (status.guardian_debuffLimit);
		if (maxDebuffCount == 0) {
			maxDebuffCount = 20;
		}

		// Applies the low-health check once at full HP, which also sets status.damage and
		// status.block from the new baselines.
		UpdateHpBarValue ();
	}

	public void TakeDamage (Transform source, float damage)
	{
		if (manager.state == GAME_STATE.HOLD) {
			return;
		}
		if (invulnerable){
			return;
		}	
        if (manager.win)
        {
            return;
        }
        // Reset on every hit. A successful block leaves it true, so the next Stun or DebuffStart
        // is absorbed and clears it.
        block = false;

		// Guard always succeeds, with no roll and no damage, and hands off to BlockSuccess.
		if (guard) {
			anim.SetTrigger ("counter");
			if (blockFx) {
				Instantiate (blockFx, transform.position + (Vector3.up * 3), Quaternion.identity);
			}

			HudManager.instance.PopGuard (transform, 2);

			BlockSuccess ();
		} else {
			float bonus = 0;
			if (hitCount >= blockThreshold) {
				hitCount = -1;
				bonus = 100;
			}

			float petBonus = 0;
			// A shield adds 100 to the roll; the effect plays on the first shield while the
			// last-added one is destroyed.
			if (petShield.Count > 0) {
				petBonus = 100;
				petShield [0].GetComponent<FollowObject> ().SpawnVFX ();
				GameObject shieldToDie = petShield [petShield.Count - 1];
				petShield.RemoveAt (petShield.Count - 1);
				Destroy (shieldToDie);
				if (petShield.Count <= 0) {
					petShield.Clear ();
				}
			}

			// With int arguments Random.Range gives 0 to 99, so a block of 30 blocks on 30 of the
			// 100 values.
			float r = UnityEngine.Random.Range (0, 100);
			if (r < status.block + bonus + petBonus) {
				if (blockFx) {
					Instantiate (blockFx, transform.position + (Vector3.up * 3), Quaternion.identity);
				}
				HudManager.instance.PopGuard (transform, 2);

				block = true;
				GetComponent<CharacterControl> ().StartBuff ();
				// If the damage is already above normal, plus the low-health bonus while that is on,
				// the counter buff is treated as active and only its timer restarts, so
				// counterDmgAmp is not added a second time.
				if (status.damage > normalDmg + (hls ? wotkDmgAmp : 0)) {
					bufftime = 0;
				} else {
					bufftime = 0;
					buff = true;
					status.damage += counterDmgAmp;
					status.critical = ampedCrit;
				}

				// Blocked hits count toward blockThreshold as well.
				hitCount++;

				return;
			}

			// hitung damagenya ama defense
			float lvlPoint;
			// Defense is scaled by the attacker's level point, or the hero's own when there is no
			// source. Example: defense 200, level point 4, extraDef 30 gives 80, so 100 damage
			// becomes 20.
			if (source == null) {
				lvlPoint = GameUtility.GetLevelPoint (status.level);
			} else {
				lvlPoint = GameUtility.GetLevelPoint (source.GetComponent<EnemyStatus> ().level);
			}
			float defense = status.defense / lvlPoint;

			defense = defense + extraDef;
			if (defense > 90f) {
				defense = 90; // max
			}
			float newDmg = damage * (100 - defense) / 100;

			// The defense support buff cuts another 30% after the cap is applied.
			if (manager.supportBuff == SUPPORT_BUFF.defense) {
				newDmg *= 0.7f;
			}

			// Damage of exactly 9999 ignores defense and the support buff.
			if (damage == 9999) {
				newDmg = damage;
			}

			if (status.character != Character.Gate) {
				HudManager.instance.PopDamagePlayer (transform, 0, newDmg);
			} else {
				//gate tuh take dmg nya 1 mulu
				newDmg = 1;
			}
			hp -= newDmg;

			hitCount++;

			// In scene "1-0-3", falling to 40% HP or below moves straight to the next stage and
			// skips the hit reaction and status.GetHit.
			if (SceneManager.GetActiveScene ().name == "1-0-3") {
				if (hp / maxHp <= 0.4f) {
					GameManager.instance.GoToNextNoLoading ();
					return;
				}
			}

			// A surviving hit starts invulnerability on layer 9 and the blink; Update ends it
			// after invulnerableTime.
			if (hp > 0) {
				if (status.character != Character.Gate) {
					GameManager.instance.GetHit ();
					gameObject.layer = 9;
					invulnerable = true;
					PlayHit ();
					UpdateHpBarValue ();
					Timing.RunCoroutine (InvulBlink ());
				} else {
					UpdateGateHpBar ();
				}
			} else {
				// On death the low-health notice is cleared and noHp is set. MakeSureDie then
				// plays the death once, unless dead is already set.
				if (status.character != Character.Gate) {
					if (hls) {
						BuffNotif.instance.DeleteNotif (transform);
					}
					hls = false;
					gameObject.layer = 9;
					noHp = true;
					manager.StageFailed ();
					Timing.RunCoroutine (MakeSureDie ());
				} else {
					UpdateGateHpBar ();
					gameObject.layer = 9;
					manager.StageFailed ();
				}
			}
			status.GetHit ();
		}
	}

	/// <summary>
	/// Skips guard, block, defense, invulnerability and the hold state; only win or lose stops it.
	/// </summary>
	public void TakeSpecialDmg (float damage)
	{
		if (manager.win || manager.lose) {
			return;
		}

		hp -= damage;
		HudManager.instance.PopDamagePlayer (transform, 0, damage);
		if (hp > 0) {
			UpdateHpBarValue ();
		} else {
			if (hls) {
				BuffNotif.instance.DeleteNotif (transform);
			}
			hls = false;
			dead = true;
			gameObject.layer = 9;
			anim.SetTrigger ("die");
			hpBar.UpdateVal (0);
			manager.StageFailed ();
		}
		status.GetHit ();
	}

	/// <summary>
	/// Does nothing if SetDie or TakeSpecialDmg already marked the hero dead.
	/// </summary>
	IEnumerator<float> MakeSureDie ()
	{
		if (!dead) {
			GetComponent<CharacterControl> ().Ded ();
			anim.SetTrigger ("die");
			hpBar.UpdateVal (0);
			yield return Timing.WaitForSeconds (0.5f);
		}
	}

	void UpdateGateHpBar ()
	{
		float hpPct = hp / maxHp;

		dmarch.UpdateHpBar (hpPct);
	}

	public void SetFury (bool on)
	{
		// Adds 100 to each elemental resist and 30 defense and clears debuffs through Refresh.
		// Calls must pair on and off, because off subtracts the same amounts.
		if (on) {
			flameRes += 100;
			iceRes += 100;
			poisRes += 100;
			extraDef += 30;
			Refresh ();
			float aspd = status.attackSpeed + 15;

			if (aspd > 40) {
				aspd = 40;
			}
			anim.SetFloat ("aspdMod", 0.8f + (aspd / 100));
			anim.SetFloat ("mspdMod", 1);
		} else {
			// Turning fury off also drops any stun resist added by StunResOn.
			stunRes = normalStunRes;
			flameRes -= 100;
			iceRes -= 100;
			poisRes -= 100;
			extraDef -= 30;
			anim.SetFloat ("aspdMod", normalAspdMod);
			anim.SetFloat ("mspdMod", normalMspdMod);
		}
	}

	public void StunResOn (bool on)
	{
		if (on) {
			stunRes += 100;
		} else {
			stunRes -= 100;
		}
		// stunRes never goes below the SetStatus value, however many off calls arrive.
		if (stunRes < normalStunRes) {
			stunRes = normalStunRes;
		}
	}

	public void MaxAspd ()
	{
		float aspd = 40;
		anim.SetFloat ("aspdMod", 0.8f + (aspd / 100));
	}

	public void NormalizeAspd ()
	{
		anim.SetFloat ("aspdMod", normalAspdMod);
	}

	/// <summary>
	/// Needs at least four children, each with a Renderer. It toggles them every 0.1 seconds until
	/// invulnerable goes false.
	/// </summary>
	IEnumerator<float> InvulBlink ()
	{
		if (children == null) {
			children = new Transform[3];
			for (int i = 0; i < children.Length; i++) {
				children [i] = transform.GetChild (i + 1);
			}
		}
		while (invulnerable) {
			foreach (Transform item in children) {
				item.GetComponent<Renderer> ().enabled = false;
			}
			yield return Timing.WaitForSeconds (0.1f);
			foreach (Transform item in children) {
				item.GetComponent<Renderer> ().enabled = true;
			}
			yield return Timing.WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Sets buff before CounterSuccess runs, so Update's 3-second buff timer starts for guard
	/// counters too.
	/// </summary>
	void BlockSuccess ()
	{
		gameObject.layer = 9;
		invulnerable = true;
		buff = true;
		Timing.RunCoroutine (CounterSuccess ());
	}

	IEnumerator<float> CounterSuccess ()
	{
		// Slows time to 0.6 for 0.15 seconds, then restores it.
		GameManager.instance.SetTimeScale (0.6f, true);
		GetComponent<CharacterControl> ().StartBuff ();
		if (status.damage > normalDmg + (hls ? wotkDmgAmp : 0)) {
			bufftime = 0;
		} else {
			bufftime = 0;
			status.damage += counterDmgAmp;
			status.critical = ampedCrit;
		}
		yield return Timing.WaitForSeconds (0.15f);
		GameManager.instance.NormalizeTime ();
	}

	/// <summary>
	/// Undoes exactly one counterDmgAmp, which matches the single add guarded in both counter
	/// paths.
	/// </summary>
	void NormalizeDamage ()
	{
		buff = false;
		GetComponent<CharacterControl> ().EndBuff ();
		status.damage -= counterDmgAmp;
		status.critical = normalCrit;
	}

	public void ChangeInvulnerableState ()
	{
		gameObject.layer = 9;
		invulnerable = false;
		time = 0;
	}

	public void Heal (float pct)
	{
		// Percent of max HP, capped at max: 20 with maxHp 500 adds 100. The popup shows the
		// uncapped amount.
		float amt = (pct / 100) * maxHp;

		if (hp + amt >= maxHp) {
			hp = maxHp;
		} else {
			hp += amt;
		}

		HudManager.instance.PopHeal (transform, 0, amt);

		if (healFx) {
			GameObject heal = Instantiate <GameObject> (healFx, transform.position, healFx.transform.rotation);
			heal.GetComponent<FollowObject> ().SetTarget (transform);
		}

		UpdateHpBarValue ();
	}

	public void HealByAmount (float amt)
	{
		if (hp + amt >= maxHp) {
			hp = maxHp;
		} else {
			hp += amt;
		}

		HudManager.instance.PopHeal (transform, 0, amt);

		if (healFx) {
			GameObject heal = Instantiate <GameObject> (healFx, transform.position, healFx.transform.rotation);
			heal.GetComponent<FollowObject> ().SetTarget (transform);
		}

		UpdateHpBarValue ();
	}

	public void LifeOrbHeal (float amt)
	{
		// A coin flip picks HP or MP. HP healing is capped at 1% of maxHp and MP at status.mp
		// divided by 200.
		bool hpHeal = UnityEngine.Random.Range (0, 2) == 0;
		float healCap;
		if (hpHeal) {
			healCap = maxHp / 100;
		} else {
			healCap = status.mp / 200;
		}
		if (amt > healCap) {
			amt = healCap;
		}

		if (hpHeal) {
			if (hp + amt >= maxHp) {
				hp = maxHp;
			} else {
				hp += amt;
			}

			HudManager.instance.PopHeal (transform, 0, amt);
			UpdateHpBarValue ();
		} else {
			status.RecoverMPFixed (amt, false);
		}
	}

	public void LevelUp ()
	{
		BattleLog.instance.CreateLog ("[ffff00]Level Up![-]");
		// Refills HP to the new maximum; unlike SetStatus it does not floor the value.
		hp = maxHp = status.hp;
		normalDmg = status.damage;
		counterDmgAmp = normalDmg * 0.25f;
		wotkDmgAmp = normalDmg * (status.HLS_buff_pct / 100f);
		normalCrit = status.critical;
		ampedCrit = normalCrit + 25;
		hpBar.SetMaxVal ((int)maxHp);
		UpdateHpBarValue ();
	}

	public void Stun (float duration)
	{
		// Checks run in order: immunity, no HP, death, guard, then a pending block, which absorbs
		// this stun and clears itself.
		if (immune) {
			return;
		}
		if (noHp) {
			return;
		}
		if (dead) {
			return;
		}
		if (guard) {
			return;
		}
		if (block) {
			block = false;
			return;
		}

		if (duration == 0) {
			return;
		}

		else {
			// Any existing stun effect is destroyed before the resist roll.
			if (stunFx) {
				Destroy (stunFx);
			}

			float chance = UnityEngine.Random.Range (0, 100);

			if (chance < stunRes) {
				HudManager.instance.PopResist (transform, 3);
				if (stunned) {
					stunned = true;
					stunFx = Instantiate (stun, new Vector3 (transform.position.x, transform.position.y + 4, transform.position.z), Quaternion.identity);
					GetComponent<CharacterControl> ().Stunned (true);
					GetComponent<Animator> ().SetTrigger ("stun");
				}
			} else {
				// A landed stun restarts the timer with the new duration, replacing any stun still
				// running.
				stunned = true;
				stuntime = 0;
				stunduration = duration;
				stunFx = Instantiate (stun, new Vector3 (transform.position.x, transform.position.y + 4, transform.position.z), Quaternion.identity);
				GetComponent<CharacterControl> ().Stunned (true);
				GetComponent<Animator> ().SetTrigger ("stun");
			}
		}
	}

	void StunEnd ()
	{
		// A dead hero keeps its stun state and effect.
		if (dead) {
			return;
		}
		stuntime = 0;
		gameObject.layer = 8;
		stunned = block = false;
		GetComponent<CharacterControl> ().Stunned (false);
		GetComponent<Animator> ().SetTrigger ("idle");
		Destroy (stunFx);
	}

	public void DebuffStart (Transform source, DebuffType type, out bool success)
	{
		success = true;

		// Rejections run in order: debuff limit, resist roll, immunity, then a pending block.
		// Paralyze and silence have zero resist, so the roll never stops them.
		if (debuffs.Count >= maxDebuffCount) {
			success = false;
			HudManager.instance.PopResist (transform, 3);
			return;
		}

		float chance = UnityEngine.Random.Range (0, 100);
		float resist = 0;
		switch (type) {
		case DebuffType.burn:
			resist = flameRes;
			break;
		case DebuffType.freeze:
			resist = iceRes;
			break;
		case DebuffType.poison:
			resist = poisRes;
			break;
		case DebuffType.paralyze:
			resist = 0;
			break;
		case DebuffType.silence:
			resist = 0;
			break;
		default:
			break;
		}
		if (chance < resist) {
			success = false;
			HudManager.instance.PopResist (transform, 3);
			return;
		}
		if (immune) {
			success = false;
			HudManager.instance.PopResist (transform, 3);
			return;
		}
		if (block) {
			success = false;
			block = false;
			HudManager.instance.PopResist (transform, 3);
			return;
		}
		if (success) {
			debuffs.Add (source);
			if (type == DebuffType.freeze) {
				// frozen makes SprintEnd use half speed until no freeze or poison remains.
				frozen = true;
			}
		}
	}

	public void DebuffEnd (Transform source)
	{
		debuffs.Remove (source);
		int count = debuffs.Count;
		if (count > 0) {
			for (int i = count - 1; i >= 0; i--) {
				// Destroyed sources compare equal to null in Unity and are purged here.
				if (debuffs [i] == null) {
					debuffs.RemoveAt (i);
				}
			}
		}


		// Tint is reset to white only when no debuffs remain.
		if (debuffs.Count == 0) {
			if (childrenMat == null) {
				SkinnedMeshRenderer[] rends = GetComponentsInChildren<SkinnedMeshRenderer> ();

				childrenMat = new Material[rends.Length];
				for (int i = 0; i < rends.Length; i++) {
					childrenMat [i] = rends [i].material;
				}
			}
			foreach (Material item in childrenMat) {
				item.color = Color.white;
			}
		}

		int slowingDebuffs = 0;
		foreach (Transform t in debuffs) {
			PlayerDebuff pdb = t.GetComponent<PlayerDebuff> ();
			if (pdb.type == DebuffType.freeze || pdb.type == DebuffType.poison) {
				slowingDebuffs++;
			}
		}
		// Speeds are restored only when no freeze or poison debuff is left.
		if (slowingDebuffs == 0) {
			GetComponent<Animator> ().SetFloat ("aspdMod", normalAspdMod);
			GetComponent<Animator> ().SetFloat ("mspdMod", normalMspdMod);
			status.moveSpeed = status.normalSpd;
			frozen = false;
		}
	}

	public void Refresh ()
	{
		gameObject.layer = 8;
		invulnerable = false;
		frozen = false;

		if (debuffs.Count > 0) {
			foreach (Transform item in debuffs) {
				if (item != null) {
					item.GetComponent<PlayerDebuff> ().ForceEnd ();
				}
			}
		}

		GetComponent<Animator> ().SetFloat ("aspdMod", normalAspdMod);
		GetComponent<Animator> ().SetFloat ("mspdMod", normalMspdMod);
		status.moveSpeed = status.normalSpd;
		GetComponent<CharacterControl> ().Silence (false);

		// childrenMat is null until DebuffEnd first runs, and the catch absorbs the resulting
		// exception.
		try {
			foreach (Material item in childrenMat) {
				item.color = Color.white;
			}
		} catch {
		}
	}

	public void RegenHp ()
	{
		float petBonusRegen = 0;
		if (petShield.Count > 0) {
			petBonusRegen = status.hpRegen * regenMod;
		}
		// Example: hpRegen 10 with regenMod 0.5 and a shield gives 15 HP per tick.
		hp += status.hpRegen + petBonusRegen;
		if (hp > maxHp) {
			hp = maxHp;
		}
		UpdateHpBarValue ();
	}

	public void SetDie ()
	{
		dead = true;
	}

	public void SprintEnd ()
	{
		if (!frozen) {
			// Fury adds 2 to the normal speed; a frozen hero moves at half speed instead.
			status.moveSpeed = (status.furyActivated) ? status.normalSpd + 2 : status.normalSpd;
			GetComponent<Animator> ().SetFloat ("mspdMod", 0.8f);
		} else {
			status.moveSpeed = status.normalSpd * 0.5f;
			GetComponent<Animator> ().SetFloat ("mspdMod", 0.5f);
		}
	}

	#region PET SKILLS
	public void Cleanser ()
	{
		Refresh ();
		// A new cleanse replaces a running immunity: its effect goes and its 10 seconds start over.
		Destroy (immunity);
		immuneTime = 0;
		immune = true;
		immunity = Instantiate (immuneFx, Vector3.zero, immuneFx.transform.rotation);
		immunity.GetComponent<FollowObject> ().SetTarget (ActivePlayer.instance.transform, Vector3.up * 1.8f);
	}

	public void PetSkill_Protection (GameObject _shield, float regen)
	{
		// A fourth shield is destroyed at once. regenMod always takes the latest accepted value.
		if (petShield.Count >= 3) {
			Destroy (_shield);
			return;
		}
		petShield.Add (_shield);
		regenMod = regen;
	}
	#endregion

	void UpdateHpBarValue ()
	{
		float hpPct = hp / maxHp;
		hpBar.UpdateVal (Mathf.RoundToInt (hp));

		float counterAmp = (buff) ? counterDmgAmp : 0;
		// Example: threshold 30, maxHp 1000, hp 250 gives 0.25, which turns on the bonus damage,
		// extra block and the powerup notice.
		if (hpPct > status.HLS_hp_threshold / 100) {
			status.damage = normalDmg + counterAmp;
			status.block = normalBlock;
			if (hls) {
				BuffNotif.instance.DeleteNotif (transform);
			}
			hls = false;
		} else {
			status.damage = normalDmg + wotkDmgAmp + counterAmp;
			status.block = normalBlock + status.HLS_buff_pct;
			if (!hls) {
				BuffNotif.instance.CreateNotif (transform, "powerup");
			}
			hls = true;
		}
	}

	void PlayHit ()
	{
		GetComponent<AudioSource> ().PlayOneShot (hitclip [UnityEngine.Random.Range (0, hitclip.Length)]);
	}

	void PlayDie ()
	{
		GetComponent<AudioSource> ().PlayOneShot (dieclip [UnityEngine.Random.Range (0, dieclip.Length)]);
		// Plays two random death clips, one on the hero's source and one at its position.
		AudioSource.PlayClipAtPoint (dieclip [UnityEngine.Random.Range (0, dieclip.Length)], transform.position);
	}

	void OnGuard ()
	{
		// TakeDamage and Stun read guard; these two methods are its only setters.
		guard = true;
	}

	void OffGuard ()
	{
		guard = false;
	}
}
