using UnityEngine;

/// <summary>
/// Louisa's control: keeps the skill values PlayerStatus builds, the move lock, and the awaken
/// skill that turns the full rage gauge into rage mode.
/// </summary>
public class LouisaControl : CharacterControl {

	PlayerStatus status;
	// Default skill values, stored once PlayerStatus has built them.
	PlayerStatus.SkillData skillA, skillB, skillC, skillD;
	bool skillsReady;
	bool canMove = true;

	void Awake()
	{
		status = GetComponent<PlayerStatus>();
	}

	public void AllSkillInitialized()
	{
		skillA = status.skillA;
		skillB = status.skillB;
		skillC = status.skillC;
		skillD = status.skillD;
		skillsReady = true;
	}

	/// <summary>
	/// Called through PlayerStatus.TriggerActivation once the gauge is full: the ready state is
	/// cleared so the button can't fire twice, and rage mode starts.
	/// </summary>
	public void BtnAwakenPressed()
	{
		GameManager.instance.UnreadyFury();
		GameManager.instance.ActivateFury();
	}

	public void EnableMove()
	{
		canMove = true;
	}
}
