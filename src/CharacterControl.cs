/*
 * Empty virtual hooks for skill unlocks, buffs, stun, silence and death; subclasses override them,
 * otherwise calls do nothing.
 */
using UnityEngine;

public class CharacterControl : MonoBehaviour {

	public virtual void UnlockSkillB(){
	}
	public virtual void UnlockSkillC(){

	}
	public virtual void UnlockSkillD(){

	}

	public virtual void StartBuff(){
	}
	public virtual void EndBuff(){

	}
	public virtual void Stunned(bool state){

	}
	public virtual void Ded(){

	}
	public virtual void Silence(bool state){

	}
}
