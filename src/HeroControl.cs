using UnityEngine;

/// <summary>
/// What the four heroes' controls share: moving with the pad, swinging the weapon, and the skill
/// buttons' checks (ready, MP) before the hero's own Cast sets the skill going. The buttons are
/// the hero's control GUI that GameManager shows: "BtnAttack" and "BtnSkillA" to "BtnSkillD".
/// </summary>
public class HeroControl : CharacterControl {

	// The weapon's hitbox, a trigger with PlayerSword, is on only while a swing lasts.
	public Collider weapon;
	public float swingTime = 0.4f;

	// Read by EnemyHealth for Soul's damage boost.
	[HideInInspector]
	public PlayerStatus status;
	protected VCButtonBase[] skillBtn = new VCButtonBase[4];
	Animator anim;
	VCAnalogJoystickBase pad;
	bool autoTarget, overrideMove;
	bool skillsReady, canMove = true, attacking, stunned, silenced, dead;

	protected virtual void Awake()
	{
		status = GetComponent<PlayerStatus>();
		anim = GetComponent<Animator>();
		GameManager gm = GameManager.instance;
		GameObject[] uis = { gm.alasterControlUI, gm.ednaControlUI, gm.louisaControlUI, gm.soulControlUI };
		Transform ui = uis[(int)status.character].transform;
		ui.Find("BtnAttack").GetComponent<VCButtonBase>().OnPress = BtnAttackPressed;
		for (int i = 0; i < 4; i++) {
			skillBtn[i] = ui.Find("BtnSkill" + "ABCD"[i]).GetComponent<VCButtonBase>();
			skillBtn[i].OnPress = BtnSkillPressed;
		}
		// The same pad GameManager shows, as the settings chose it; every option is on by default.
		pad = (PlayerPrefs.GetInt("fixedpad", 1) == 1 ? gm.fixedDpad : gm.dynamicDpad).GetComponent<VCAnalogJoystickBase>();
		autoTarget = PlayerPrefs.GetInt("autotarget", 1) == 1;
		overrideMove = PlayerPrefs.GetInt("overrideMovement", 1) == 1;
	}

	/// <summary>
	/// Called by PlayerStatus once the skills are built: the buttons of locked skills stay hidden
	/// until their unlock.
	/// </summary>
	public virtual void AllSkillInitialized()
	{
		for (int i = 1; i < 4; i++) {
			skillBtn[i].gameObject.SetActive(Skill(i + 1).level > 0);
		}
		skillsReady = true;
	}

	public override void UnlockSkillB()
	{
		Unlock(2);
	}
	public override void UnlockSkillC()
	{
		Unlock(3);
	}
	public override void UnlockSkillD()
	{
		Unlock(4);
	}
	protected virtual void Unlock(int num)
	{
		skillBtn[num - 1].gameObject.SetActive(true);
	}

	public override void Stunned(bool state)
	{
		stunned = state;
		EndSwing();
	}
	public override void Ded()
	{
		dead = true;
		EndSwing();
	}
	public override void Silence(bool state)
	{
		silenced = state;
	}

	/// <summary>
	/// Called through PlayerStatus.TriggerActivation once the gauge is full: the ready state is
	/// cleared so the button can't fire twice, and rage mode starts.
	/// </summary>
	public virtual void BtnAwakenPressed()
	{
		GameManager.instance.UnreadyFury();
		GameManager.instance.ActivateFury();
	}

	/// <summary>
	/// The end of a skill's animation lets the hero move again.
	/// </summary>
	public void EnableMove()
	{
		canMove = true;
	}

	protected virtual void Update()
	{
		Vector3 dir = new Vector3(pad.AxisX, 0, pad.AxisY);
		bool moving = dir != Vector3.zero && canMove && !Held();
		// With the movement override on, a push on the pad cuts a swing short.
		if (moving && attacking && overrideMove) EndSwing();
		moving = moving && !attacking;
		anim.SetBool("run", moving);
		if (moving) {
			transform.rotation = Quaternion.LookRotation(dir);
			transform.position += dir.normalized * status.moveSpeed * Time.deltaTime;
		}
	}

	void BtnAttackPressed(VCButtonBase b)
	{
		if (attacking || !canMove || Held()) return;
		Attack();
	}

	/// <summary>
	/// The weapon's hitbox is on for one swing, shorter as attack speed rises.
	/// </summary>
	protected virtual void Attack()
	{
		if (autoTarget) FaceNearestEnemy();
		attacking = true;
		weapon.enabled = true;
		anim.SetTrigger("attack");
		Invoke("EndSwing", swingTime / anim.GetFloat("aspdMod"));
	}

	void EndSwing()
	{
		CancelInvoke("EndSwing");
		attacking = false;
		weapon.enabled = false;
	}

	void BtnSkillPressed(VCButtonBase b)
	{
		int num = System.Array.IndexOf(skillBtn, b) + 1;
		if (!skillsReady || !canMove || silenced || Held()) return;
		if (!Ready(num) || !status.HaveEnoughMP(num)) return;
		// Read before the use is counted, which may level the skill up.
		PlayerStatus.SkillData s = Skill(num);
		StartCooldown(num, s.cooldown);
		switch (num) {
			case 1: status.SkillUseA(); break;
			case 2: status.SkillUseB(); break;
			case 3: status.SkillUseC(); break;
			case 4: status.SkillUseD(); break;
		}
		EndSwing();
		if (autoTarget) FaceNearestEnemy();
		canMove = false;
		anim.SetTrigger("skill" + "ABCD"[num - 1]);
		Cast(num, status.damage * s.damage, status.critical);
	}

	/// <summary>
	/// Like the pet's button, the hero's input is ignored while the game is on hold (pause, talks).
	/// </summary>
	bool Held()
	{
		return stunned || dead || GameManager.instance.state == GAME_STATE.HOLD;
	}

	/// <summary>
	/// A button still cooling down shows the seconds left.
	/// </summary>
	protected virtual bool Ready(int num)
	{
		SkillButton sb = skillBtn[num - 1].GetComponent<SkillButton>();
		if (!sb.IsReady()) HudManager.instance.PopCooldown(transform, 3f, sb.remainingTime);
		return sb.IsReady();
	}

	protected virtual void StartCooldown(int num, float cooldown)
	{
		skillBtn[num - 1].GetComponent<SkillButton>().SetCooldown(cooldown);
	}

	/// <summary>
	/// Sets the hero's skill num (1 to 4 for A to D) going with its damage and crit chance.
	/// </summary>
	protected virtual void Cast(int num, float damage, float critical)
	{
	}

	protected PlayerStatus.SkillData Skill(int num)
	{
		switch (num) {
			case 1: return status.skillA;
			case 2: return status.skillB;
			case 3: return status.skillC;
			default: return status.skillD;
		}
	}

	/// <summary>
	/// Auto-target turns the hero to the nearest enemy within 10 units.
	/// </summary>
	void FaceNearestEnemy()
	{
		float nearest = 10f;
		foreach (Collider c in Physics.OverlapSphere(transform.position, nearest, 1 << LayerMask.NameToLayer("Enemy"))) {
			Vector3 p = c.transform.position;
			if (c.CompareTag("Enemy") && Vector3.Distance(transform.position, p) < nearest) {
				nearest = Vector3.Distance(transform.position, p);
				transform.LookAt(new Vector3(p.x, transform.position.y, p.z));
			}
		}
	}
}
