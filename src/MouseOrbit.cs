using UnityEngine;
using System.Collections;

public class MouseOrbit : MonoBehaviour
{
	/// <summary>
	/// Singleton-style handle, assigned in Awake; if more than one instance exists, the last one to
	/// wake is the one reached through it.
	/// </summary>
	public static MouseOrbit instance;

	[Header ("Orbit Control")]
	public Transform target;
	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	public float distanceMin = .5f;
	public float distanceMax = 15f;
	public float smoothTime = 2f;
	/// <summary>
	/// Orbit angles in degrees, plus per-frame angular velocities that touch drags add to and
	/// LateUpdate decays, giving the rotation inertia.
	/// </summary>
	float rotationYAxis = 0.0f;
	float rotationXAxis = 0.0f;
	float velocityX = 0.0f;
	float velocityY = 0.0f;

	bool isHover = false;
	bool playerFocus = false;
	/// <summary>
	/// Set on the first orbit frame and never cleared, so savedX and savedY always hold the angles
	/// from that first frame.
	/// </summary>
	bool anglesSaved = false;

	float savedX;
	float savedY;

	MenuNPC targetNpc;

	[Header ("Blacksmith")]
	public Transform bsLookTarget;
	public Transform[] bsMovePath;
	public Transform[] bsLookPath;
	/// <summary>
	/// Progress from 0 to 1 along whichever NPC path is active, written only by the iTween value
	/// tweens through SlidePercentage.
	/// </summary>
	float percentage;

	[Header ("Merchant")]
	public Transform shLookTarget;
	public Transform[] shMovePath;
	public Transform[] shLookPath;

	[Header ("PrizeBox")]
	public Transform pbLookTarget;
	public Transform[] pbMovePath;
	public Transform[] pbLookPath;
	public Transform chest;
	public Transform lid;

	[Header ("Clips")]
	public AudioClip toNpc;
	public AudioClip toPlayer;
	AudioSource m_audio;

	Transform originalTarget;
	bool disabled = false;
	/// <summary>
	/// Blocks repeated Return calls until ReturnFocus runs at the end of the return slide.
	/// </summary>
	bool returning = false;

	void Awake()
	{
		instance = this;
	}

	void Start ()
	{
		m_audio = GetComponent<AudioSource> ();

        // Seeds the angles from the current orientation so the first orbit frame does not snap the
        // camera.
        Vector3 angles = transform.eulerAngles;
        rotationYAxis = angles.y;
        rotationXAxis = angles.x;

		playerFocus = true;
		originalTarget = target;
	}

	void LateUpdate () 
	{
		// While disabled the camera is left wherever it is, in both orbit and NPC modes.
		if (disabled)
			return;

		if (playerFocus) {
			if (target) {
				// Touch drags only count while Press(true) is in effect.
				if (isHover) {
					if (Input.touchCount == 1) {
						if (Input.GetTouch(0).phase == TouchPhase.Moved) {
							Touch touch = Input.GetTouch(0);
							// A 10-pixel horizontal drag adds 10 × 120 × 0.02 = 24 degrees per
							// frame to velocityX.
							velocityX += touch.deltaPosition.x * xSpeed * 0.02f;
							velocityY += touch.deltaPosition.y * ySpeed * 0.02f;
						}
					}
				}

				rotationYAxis += velocityX;
				rotationXAxis -= velocityY;
				rotationXAxis = ClampAngle(rotationXAxis, yMinLimit, yMaxLimit);

				Quaternion rotation = Quaternion.Euler(rotationXAxis, rotationYAxis, 0);
				// A scroll axis value of 0.1 moves the camera 0.5 units closer, kept within
				// distanceMin to distanceMax.
				distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5f, distanceMin, distanceMax);

				Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
				Vector3 posOffset = rotation * negDistance + target.position;

				transform.rotation = rotation;
				transform.position = posOffset;

				// Lerp with t = deltaTime × smoothTime. At 60 fps and smoothTime 2, t is about
				// 0.033, so each frame removes about 3.3% of the velocity and the spin glides to a
				// stop.
				velocityX = Mathf.Lerp (velocityX, 0, Time.deltaTime * smoothTime);
				velocityY = Mathf.Lerp (velocityY, 0, Time.deltaTime * smoothTime);

				if (!anglesSaved) {
					savedX = rotationXAxis;
					savedY = rotationYAxis;
					anglesSaved = true;
				}
			}
		}
		else {
			// In NPC mode, the camera and that NPC's look target are placed at the same percentage
			// along their paired paths, and the camera faces the look-path point. If the look
			// target is unassigned, the frame is skipped.
			switch (targetNpc) {
			case MenuNPC.blacksmith:
				if (!bsLookTarget)
					return;
				
				iTween.PutOnPath (gameObject, bsMovePath, percentage);
				iTween.PutOnPath (bsLookTarget, bsLookPath, percentage);
				transform.LookAt (iTween.PointOnPath (bsLookPath, percentage));
				break;
			case MenuNPC.merchant:
				if (!shLookTarget)
					return;
				
				iTween.PutOnPath (gameObject, shMovePath, percentage);
				iTween.PutOnPath (shLookTarget, shLookPath, percentage);
				transform.LookAt (iTween.PointOnPath (shLookPath, percentage));
				break;
			case MenuNPC.prizebox:
				if (!pbLookTarget)
					return;

				iTween.PutOnPath (gameObject, pbMovePath, percentage);
				iTween.PutOnPath (pbLookTarget, pbLookPath, percentage);
				transform.LookAt (iTween.PointOnPath (pbLookPath, percentage));
				break;
			}
		}
	}


	/// <summary>
	/// Wraps an angle by at most one turn, then clamps it. For example, 370 becomes 10 and stays 10
	/// under the default -20 to 80 limits, while -30 is clamped to -20.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	public void Press (bool state) {
		isHover = state;
	}

	/// <summary>
	/// Path gizmos are drawn only for the blacksmith and merchant.
	/// </summary>
	void OnDrawGizmos () {
		if (bsLookTarget) {
			iTween.DrawPath (bsMovePath, Color.magenta);
			iTween.DrawPath (bsLookPath, Color.cyan);
			Gizmos.color = Color.black;
			Gizmos.DrawLine (transform.position, bsLookTarget.position);
		}

		if (shLookTarget) {
			iTween.DrawPath (shMovePath, Color.magenta);
			iTween.DrawPath (shLookPath, Color.cyan);
			Gizmos.color = Color.black;
			Gizmos.DrawLine (transform.position, shLookTarget.position);
		}
	}


	#region Go_To_NPCs

	public void GoToBlacksmith () {
		returning = false;
		targetNpc = MenuNPC.blacksmith;
		Go ();
		MainMenu.instance.ShowBlacksmith ();

        // The tutorial conversation plays at most once, because the PlayerPrefs flag persists, and
        // only while tutorialProgress is 4 or less.
        if (GameDataManager.instance.tutorialProgress <= 4)
        {
            if (PlayerPrefs.GetInt("tutorial_blacksmith") == 0)
            {
                GameDataManager.instance.PlayConversation("tutorial/blacksmith", 0);
                PlayerPrefs.SetInt("tutorial_blacksmith", 1);
            }
        }
	}

	public void GoToShop () {
		returning = false;
		targetNpc = MenuNPC.merchant;
		Go ();
		MainMenu.instance.ShowMerchant ();

        if (GameDataManager.instance.tutorialProgress <= 4)
        {
            if (PlayerPrefs.GetInt("tutorial_merchant") == 0)
            {
                GameDataManager.instance.PlayConversation("tutorial/merchant", 0);
                PlayerPrefs.SetInt("tutorial_merchant", 1);
            }
        }
	}

	/// <summary>
	/// The prize box opens no menu panel. Go schedules the chest opening instead.
	/// </summary>
	public void GoToPrizeBox () {
		returning = false;
		targetNpc = MenuNPC.prizebox;
		Go ();
	}

	public void Return () {
		if (returning)
			return;

		returning = true;
		// The merchant waits 1 second for its exit animation before the camera moves back. The
		// prize box closes its lid first.
		switch (targetNpc) {
		case MenuNPC.blacksmith:
			StartCoroutine (DelayCamReturn (0f));
			break;
		case MenuNPC.merchant:
			MainMenu.instance.AnimateLeaExit ();
			StartCoroutine (DelayCamReturn (1f));
			break;
		case MenuNPC.prizebox:
			CloseChest ();
			StartCoroutine (DelayCamReturn (0f));
			break;
		}
	}

	IEnumerator DelayCamReturn (float delay) {
		yield return new WaitForSeconds (delay);
		// Once the delay ends, the NPC panel is hidden and percentage is tweened from 1 back to 0
		// over 1.3 seconds. ReturnFocus then restores orbit control.
		switch (targetNpc) {
		case MenuNPC.blacksmith:
			MainMenu.instance.HideBlacksmith ();
			break;
		case MenuNPC.merchant:
			MainMenu.instance.HideMerchant ();
			break;
		}
		
		m_audio.PlayOneShot (toPlayer);
		MainMenu.instance.ShowButtons ();
		playerFocus = false;
		
		// Cancels any forward tween still running, so that two value tweens do not both write
		// percentage.
		iTween.Stop (gameObject);
		iTween.ValueTo (gameObject, iTween.Hash("from", 1, "to", 0, "time", 1.3f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "SlidePercentage", "oncomplete", "ReturnFocus"));
	}

	void Go () {
		m_audio.PlayOneShot (toNpc);
		MainMenu.instance.HideButtons ();
		playerFocus = false;
		
		iTween.Stop (gameObject);
		// Forward slide over 2 seconds. The chest opens after the same 2 seconds, once the camera
		// has arrived.
		iTween.ValueTo (gameObject, iTween.Hash("from", 0, "to", 1, "time", 2, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "SlidePercentage"));

		if (targetNpc == MenuNPC.prizebox)
			Invoke ("OpenChest", 2f);
	}

	void SlidePercentage (float p) {
		percentage = p;
	}

	void ReturnFocus () {
		playerFocus = true;
		returning = false;
		// Orbit resumes from the angles saved on the first orbit frame, not from where the user
		// last left it.
		SetOriginal ();
	}
	#endregion

	void SetOriginal () {
		rotationXAxis = savedX;
		rotationYAxis = savedY;
	}

	void OpenChest () {
		// Rotates the lid open to -150 on x. CloseChest rotates it to 180.
		iTween.RotateTo (lid.gameObject, iTween.Hash("x", -150, "time", 0.6f, "easetype", iTween.EaseType.easeOutBounce));
		iTween.PunchScale (chest.gameObject, iTween.Hash ("amount", Vector3.one * 0.9f, "time", 1));
		PrizeBox.instance.BuildRewards ();
	}

	void CloseChest () {
		iTween.RotateTo (lid.gameObject, iTween.Hash("x", 180, "time", 1f, "easetype", iTween.EaseType.easeOutBounce));
	}

	public void ChangeTarget (Transform newTarget) {
		target = newTarget;
	}

	public void ReturnTarget () {
		// Restores the target captured in Start.
		target = originalTarget;
	}

	public void DisableOrbit () {
		disabled = true;
	}

	public void EnableOrbit () {
		disabled = false;
	}
}
