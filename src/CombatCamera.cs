/*
 * Combat follow camera. LateUpdate eases the camera toward target.position minus posOffset, and
 * during a view switch it blends the local X rotation between the top view and the back view.
 * ChangeView, started by the T key or from outside, swaps the offset at once and starts the
 * rotation blend. TransferTarget and BossDead point the camera at another transform and keep the
 * old one in tempTarget. ReturnTarget and DeathTransition bring it back through coroutines that
 * pause the follow and then restore it.
 */
using UnityEngine;
using System.Collections;

public class CombatCamera : MonoBehaviour {
	public struct CamAttribute {
		public float rx;
		public float py;
		public float pz;
	}

	public static CombatCamera instance;
	
	Transform target;
	Transform tempTarget;
	Vector3 posOffset;
	Vector3 lookOffset;
	public Transform lookTarget;
	float smoothing = 3f;
	public float cvTime;
	Vector3 oriPos;
	
	CamAttribute topView;
	CamAttribute backView;

	bool isChanging;
	float newX;

 	/// <summary>
 	/// Both the follow lerp and a transition coroutine move the position, so this is turned off
 	/// while a coroutine runs so the two do not fight.
 	/// </summary>
 	bool enableFollow = true;
	/// <summary>
	/// False while a temporary target is followed; the coroutines set it true at their start, so
	/// repeated return calls are ignored.
	/// </summary>
	bool returned = true;
	bool isTopView = true;

	void Awake () {
		instance = this;
		SetCamAttributes ();
		oriPos = posOffset;
	}
	
	void Update () {
		if (isChanging)
			return;
		
		if (Input.GetKeyDown (KeyCode.T)) {
			ChangeView ();
		}
	}
	
	void LateUpdate () {
		// Picks up the active player while there is no target; any exception is swallowed and the
		// lookup is retried next frame.
		if (target == null) {
            try
            {
                target = ActivePlayer.instance.transform;
                transform.position = target.position - posOffset;
                transform.LookAt(target.position - lookOffset);
            }
            catch { }
        }
		
		if (target && enableFollow) {
			Vector3 posNoTracking = target.position	- posOffset;
			// The factor is smoothing times deltaTime; at 60 fps that is 3 × 0.0167 ≈ 0.05, so the
			// camera closes about 5% of the gap each frame.
			transform.position = Vector3.Lerp(transform.position, posNoTracking, smoothing * Time.deltaTime);
		}
		if (isChanging) {
			if (isTopView) {
				newX = Mathf.Lerp (newX, backView.rx, smoothing * Time.deltaTime);
				// Lerp only approaches its goal, so a 0.5° tolerance ends the switch; going from
				// 48 toward 20, it stops once newX ≤ 20.5.
				if (newX <= backView.rx + 0.5f) {
					isTopView = false;
					isChanging = false;
				}
			} else {
				newX = Mathf.Lerp (newX, topView.rx, smoothing * Time.deltaTime);
				if (newX >= topView.rx - 0.5f) {
					isTopView = true;
					isChanging = false;
				}
			}
			Vector3 newRot = new Vector3(newX, 0,0);
			transform.localRotation = Quaternion.Euler (newRot);
		}
	}

	void SetCamAttributes () {
		topView.rx = 48.0f;
		topView.py = -11;
		topView.pz = 10;

		backView.rx = 20f;
		backView.py = -5.5f;
		backView.pz = 7f;

		// Starts in top view, so the camera sits at target + (0, 11, -10).
		posOffset = new Vector3 (0,topView.py,topView.pz);
	}

	public void ChangeView () {
		// Rotation starts from the current view's angle, while the destination offset applies at
		// once and the follow lerp catches up.
		if (isTopView) {
			newX = topView.rx;
			posOffset = new Vector3(0,backView.py,backView.pz);
		} else {
			newX= backView.rx;
			posOffset = new Vector3(0,topView.py,topView.pz);
		}
		isChanging = true;
		oriPos = posOffset;
	}

	void UpdateCamRot (int val) {
		Vector3 newRot = new Vector3(val,0,0);
		transform.localRotation = Quaternion.Euler (newRot);
	}

	public void TransferTarget (Transform source, Transform newTarget) {
		tempTarget = source;
		target = newTarget;
		returned = false;
	}

	public void AdjustOffsetY (float newOffsetY) {
		// Changes only y and leaves oriPos alone, so ReturnTarget restores the earlier offset.
		posOffset = new Vector3(posOffset.x,newOffsetY,posOffset.z);
	}
	
	public void BossDead (Transform source, Transform newTarget, bool useTween, float time) {
		enableFollow = false;
		tempTarget = source;
		target = newTarget;
		returned = false;
		StartCoroutine (DeathTransition (time));
	}
	
	public void ReturnTarget () {
		if (returned)
			return;
		
		posOffset = oriPos;
		
		target = tempTarget;
		enableFollow = false;
		StartCoroutine (Transition (1f));
	}

	IEnumerator Transition (float time) {
		if (!returned) {
			returned = true;
			float t = 0f;
			Vector3 startingPos =  this.transform.position;
			while (t<time)
			{
				startingPos = this.transform.position;
				t+=Time.deltaTime;
				// startingPos is reset every frame, so each step moves a fixed fraction of the
				// remaining gap; after `time` seconds, follow resumes wherever the camera is.
				this.transform.position = Vector3.Lerp(startingPos, target.position - posOffset, Time.deltaTime * smoothing);
				yield return 0;
			}
			
			enableFollow = true;
		}
	}

	IEnumerator DeathTransition (float time) {
		if (!returned) {
			returned = true;
			float t = 0f;
			Vector3 startingPos =  this.transform.position;
			while (t<0.1f)
			{
				t+=Time.deltaTime;
				// t is the lerp factor here and stops near 0.1, so the camera moves only about 10%
				// toward the new target before the half-second hold.
				this.transform.position = Vector3.Lerp(startingPos, target.position - posOffset, t);
				yield return 0;
			}
			yield return new WaitForSeconds(0.5f);
			t = 0f;
			startingPos =  this.transform.position;
			target = tempTarget;
			while (t<0.5f)
			{
				t+=Time.deltaTime;
				// t ends near 0.5, so the camera gets about halfway back and the re-enabled follow
				// finishes the move.
				this.transform.position = Vector3.Lerp(startingPos, target.position - posOffset, t);
				yield return 0;
			}
			
			enableFollow = true;
		}
	}
}
