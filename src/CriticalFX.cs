using UnityEngine;
using System.Collections;

public class CriticalFX : MonoBehaviour {
	public static CriticalFX instance;
	GameManager manager;

	public bool disableFx;
	public GameObject m_parent;
	public GameObject critFlash;
	public GameObject critLinePrefab;

	[Header("Time Break")]
	public bool timeBreak = false;
	public float duration;
	float count = 0;

	[Header("Cam Shake")]
	public float magnitude;
	public float shakeTime; 
	
	float shakeCount = 0;
	[Header("Flash")]
	public int loopCount;
	public float delay;
	bool seqOn;

	bool isShaking;
	bool isFlashing;

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start () {
		manager = GameManager.instance;
	}
	
	// Update is called once per frame
	void Update () {
		// With timeBreak off and no slow motion or shake running, nothing below runs; a crit that
		// turns timeBreak off still has its slow motion counted down and the time scale restored.
		if (!timeBreak && !seqOn && !isShaking) {
			return;
		}
		
		if (seqOn) {
			count += Time.deltaTime;
			
			// count uses scaled deltaTime, so at the 0.1 time scale a duration of 1 lasts about 10
			// real seconds.
			if (count >= duration) {
				manager.SetTimeScale(manager.baseTimeScale, true);
				count = 0;
				seqOn = false;
			}
		}
		
		if (isShaking) {
			shakeCount += Time.deltaTime;
			if (shakeCount >= shakeTime) {
				shakeCount = 0;
				isShaking = false;
			}
		} 
	}

	public void Crit(Vector3 pos, bool overrideTimeBreak, AttackType type) {

		//activate crit sprite
		if (disableFx)
			return;

		switch(type){
			case AttackType.slash:
				Transform newLines= NGUITools.AddChild(m_parent, critLinePrefab).transform;
                //change worldposition to NGUI
                 NGUIMath.OverlayPosition(newLines.transform, pos, Camera.main, UICamera.mainCamera);
				newLines.localRotation = Quaternion.Euler(Vector3.forward*Random.Range(0,360));
			break;
			
			case AttackType.blow:
			break;
		}

		
		//flash
		if (!isFlashing) {
			isFlashing = true;
			StartCoroutine(Flashes());
		}
		//shake
		if (timeBreak) {
			// overrideTimeBreak true turns timeBreak off after this crit, so later crits skip slow
			// motion and shake.
			timeBreak = !overrideTimeBreak;
			
			// shakeTime is passed as ShakeWithParam's duration, which sets shakeAmount, not the
			// shake length.
			if (magnitude > 0 && !isShaking) {
				CamShaker.instance.ShakeWithParam(magnitude, shakeTime);
				isShaking = true;
			}

			manager.SetTimeScale(0.1f, true);
			seqOn = true;
		}
	}

	/// <summary>
	/// Each loop shows the flash for delay seconds, then hides it for delay; loopCount 3 with delay
	/// 0.05 takes 0.3 scaled seconds.
	/// </summary>
	IEnumerator Flashes() {
		int i = 0;
		while (i < loopCount) {
			critFlash.SetActive(true);
			yield return new WaitForSeconds(delay);
			critFlash.SetActive(false);
			yield return new WaitForSeconds(delay);
			i ++;
		}
		isFlashing = false;
	}
}
