/*
 * Runs a skill button's cooldown: SetCooldown starts a countdown, Update drains a fill sprite each
 * frame until zero restores the ready state, and Refresh ends it at once.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour {
	
	Collider button;
	UISprite sprite;
	
	public GameObject readyFx;
	
	float cooldown;
	public float remainingTime;
	bool ready = true;
	
	void Start () {
		button = GetComponent<Collider>();
		sprite = transform.FindChild("cooldown").GetComponent<UISprite>();
	}
	
	void Update () {
		if(ready) return;
		
		// The countdown runs at 0.83 of real time, so a 10-second cooldown takes about 12 seconds.
		remainingTime -= Time.deltaTime * 0.83f;
		sprite.fillAmount = remainingTime/cooldown;
		
		if(remainingTime <= 0) {
			button.enabled = true;
			sprite.color = Color.clear;
			if(readyFx) readyFx.SetActive(true);
			ready = true;
		}
	}
	
	public void SetCooldown(float time) {
		// Time must be nonzero because Update divides by cooldown.
		cooldown = remainingTime = time;
		sprite.color = new Color(0,0,0, 0.7f);
		sprite.fillAmount = 1;
		if(readyFx) readyFx.SetActive(false);
		ready = false;
	}
	
	public void ReduceCooldown(float time) {
		remainingTime -= time;
	}
	
	public void Refresh() {
		remainingTime = 0;
		button.enabled = true;
		sprite.color = Color.clear;
		if(readyFx) readyFx.SetActive(true);
		ready = true;
	}
	
	public bool IsReady() {
		return ready;
	}
}
