/*
 * Plays the blacksmith result animations for crafting, upgrading and transcending, then reports
 * back to the BlacksmithMenu that started them. For crafting or upgrading, StartAnvil stores the
 * outcome and starts the anvil animation. Each Punch adds a spark and a count, and once the count
 * reaches the threshold, Sequence hides the anvil and Result shows the item and calls CraftingDone
 * or UpgradeDone. StartTranscend instead runs a timed coroutine that branches on a
 * TranscendResult, calls TranscendDone, reveals the new enhancement and option lines unless it
 * failed, and then calls TransRemoveMats. Close hides everything and resets the punch count for
 * the next run.
 */
using UnityEngine;
using System.Collections;

public class Anvil : MonoBehaviour 
{
	[Header("References")]
	public GameObject blocker;
	public ParticleSystem spark;
	public ParticleSystem resultFlash;
	public Animator whiteFlash, trFlash;
	public Animator anvil;
	public UISprite icon;
	public GameObject closeBtn;
	public Animator successLabel;
	public Animator failLabel;
	UILabel label;
	[Header("Transcend")]
	public ParticleSystem tr_vfx;
	public ParticleSystem tr_up;
	public ParticleSystem tr_down;
	public ParticleSystem tr_boof;
	[Header("SoundClips")]
	public AudioClip upgradeSuccess;
	public AudioClip upgradeFailure;
	public AudioClip craftingSuccess;
	public AudioClip transcendSuccess;
	public AudioClip transcendFail;
	public AudioClip transcendEpicFail;
	public AudioClip transcending;
	AudioSource m_audio;

	/// <summary>
	/// Punches counted since the last Close, and how many are needed before the result sequence
	/// starts (3 for both crafting and upgrading).
	/// </summary>
	int count, threshold;
	/// <summary>
	/// Level shown after an upgrade; it already includes the +1 when the upgrade succeeded.
	/// </summary>
	int currentLv;
	bool crafting;
	bool success;
	string iName, id;
	BlacksmithMenu bs;

	UISprite tr_icon;
	UILabel tr_enhance;
	Animator tr_optA, tr_optB, tr_optC;
	UILabel l_optA, l_optB, l_optC;
	TweenScale s_enhance;
	TranscendResult trans_result;
	int tr_enhanceResult;
	string[] tr_opts;

	void Start()
	{
		m_audio = GetComponent<AudioSource>();
		// Children are looked up by fixed names, so the icon's first child must carry a UILabel,
		// and FrontPanel/Transcend/Result must exist with enhance, optA, optB and optC under it.
		label = icon.transform.GetChild(0).GetComponent<UILabel>();
		tr_icon = transform.Find("FrontPanel/Transcend/Result").GetComponent<UISprite>();
		tr_enhance = tr_icon.transform.Find("enhance").GetComponent<UILabel>();
		tr_optA = tr_icon.transform.Find("optA").GetComponent<Animator>();
		tr_optB = tr_icon.transform.Find("optB").GetComponent<Animator>();
		tr_optC = tr_icon.transform.Find("optC").GetComponent<Animator>();
		l_optA = tr_optA.GetComponent<UILabel>();
		l_optB = tr_optB.GetComponent<UILabel>();
		l_optC = tr_optC.GetComponent<UILabel>();
		s_enhance = tr_enhance.GetComponent<TweenScale>();
	}

	public void Punch()
	{
		m_audio.Play();
		// Stopping before playing restarts the spark burst even if the previous one is still
		// running.
		spark.Stop();
		spark.Play();
		count++;
		if(count >= threshold)
			StartCoroutine("Sequence");
	}

	IEnumerator Sequence(){
		// The white flash plays for 0.2 s before the anvil is hidden, and another 0.2 s pass
		// before the result appears.
		anvil.SetTrigger("stop");
		whiteFlash.SetTrigger("go");
		yield return new WaitForSeconds(0.2f);
		anvil.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		Result();
	}

	public void StartAnvil(bool isCrafting, bool isSuccess, int currentLvl, string itemId, string itemName, Color col, BlacksmithMenu _bs)
	{
		crafting = isCrafting;
		success = isSuccess;
		id = itemId;
		iName = itemName;
		bs = _bs;
		label.color = col;
		blocker.SetActive(true);
		anvil.gameObject.SetActive(true);
		anvil.SetTrigger("go");
		if(isCrafting){
			threshold = 3;
			currentLv = currentLvl;
		} else {
			threshold = 3;
			// For example, level 4 shows as "+ 5" after a success and stays "+ 4" after a failure.
			currentLv = (success) ? currentLvl+1 : currentLvl;
		}
	}

	void Result(){
		icon.gameObject.SetActive(true);
		icon.spriteName = id;
		if(crafting){
			resultFlash.gameObject.SetActive(true);
			resultFlash.Play();
			if(craftingSuccess) m_audio.PlayOneShot(craftingSuccess);
			label.text = iName;
			bs.CraftingDone();
		} else {
			if(success){
				if(upgradeSuccess) m_audio.PlayOneShot(upgradeSuccess);
				successLabel.gameObject.SetActive(true);
				successLabel.SetTrigger("go");
			}
			else{
				if(upgradeFailure) m_audio.PlayOneShot(upgradeFailure);
				failLabel.gameObject.SetActive(true);
				failLabel.SetTrigger("go");
			}
			label.text = iName+" + "+currentLv;
			bs.UpgradeDone();
		}
		closeBtn.SetActive(true);
	}

	public void Close()
	{
		blocker.SetActive(false);
		anvil.gameObject.SetActive(false);
		resultFlash.Stop();
		resultFlash.gameObject.SetActive(false);
		closeBtn.SetActive(false);
		successLabel.gameObject.SetActive(false);
		failLabel.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
		// Resetting the count makes the next StartAnvil need a full set of punches again.
		count = 0;
		tr_icon.gameObject.SetActive(false);
		// Rewinds the enhance scale tween so the next transcend can play it forward from the
		// start.
		s_enhance.ResetToBeginning();
	}

	public void StartTranscend(BlacksmithMenu _bs, TranscendResult res, string itemId, int[] enhanceLv)
	{
		bs = _bs;
		trans_result = res;
		// enhanceLv needs at least two entries: index 0 is shown before the result and index 1
		// after it. For example, {7, 8} shows "+7" and then "+8" unless the result is fail.
		tr_enhanceResult = enhanceLv[1];
		tr_icon.spriteName = itemId;
		tr_enhance.text = "+"+enhanceLv[0];
		tr_optA.gameObject.SetActive(false);
		tr_optB.gameObject.SetActive(false);
		tr_optC.gameObject.SetActive(false);
		tr_icon.gameObject.SetActive(true);
		blocker.SetActive(true);
		StartCoroutine("TrancendSequence1");
	}

	IEnumerator TrancendSequence1()
	{
		yield return new WaitForSeconds(0.5f);
		// Timing: a 0.5 s lead-in, then a 2.7 s shake with the effect, the flash at 1.8 s and the
		// outcome 0.4 s after that.
		iTween.ShakePosition(tr_icon.gameObject, Vector3.one*0.05f, 2.7f);
		tr_vfx.Play();
		if(transcending) m_audio.PlayOneShot(transcending);
		yield return new WaitForSeconds(1.8f);
		trFlash.SetTrigger("go");
		yield return new WaitForSeconds(0.4f);
		tr_vfx.Stop();
		// Success tints the option labels green and degrade tints them magenta, both with alpha 0;
		// fail leaves their colour unchanged.
		switch(trans_result){
		case TranscendResult.success:
			if(tr_up) tr_up.Play();
			SetSubOptColor(new Color(0.35f,1f,0.35f,0f));
			if(transcendSuccess) m_audio.PlayOneShot(transcendSuccess);
			break;
		case TranscendResult.degrade:
			if(tr_down) tr_down.Play();
			SetSubOptColor(new Color(1f,0.35f,1f,0f));
			if(transcendEpicFail) m_audio.PlayOneShot(transcendEpicFail);
			break;
		case TranscendResult.fail:
			if(tr_boof) tr_boof.Play();
			if(transcendFail) m_audio.PlayOneShot(transcendFail);
			break;
		}
		bs.TranscendDone();
		yield return new WaitForSeconds(1.3f);
		if(trans_result != TranscendResult.fail){
			tr_enhance.text = "+"+tr_enhanceResult;
			s_enhance.PlayForward();
			// The option strings are fetched after TranscendDone and must hold at least three
			// entries, one per label, revealed 0.4 s apart.
			bs.GetOptionsStrings(out tr_opts);
			yield return new WaitForSeconds(0.4f);	
			l_optA.text = tr_opts[0];
			tr_optA.gameObject.SetActive(true);
			tr_optA.SetTrigger("go");
			yield return new WaitForSeconds(0.4f);			
			l_optB.text = tr_opts[1];
			tr_optB.gameObject.SetActive(true);
			tr_optB.SetTrigger("go");
			yield return new WaitForSeconds(0.4f);	
			l_optC.text = tr_opts[2];
			tr_optC.gameObject.SetActive(true);
			tr_optC.SetTrigger("go");
		}
		// Runs for every outcome, including fail, before the close button appears.
		bs.TransRemoveMats();
		yield return new WaitForSeconds(0.2f);
		closeBtn.SetActive(true);
	}

	void SetSubOptColor(Color color)
	{
		l_optA.color = color;
		l_optB.color = color;
		l_optC.color = color;
	}

	public enum TranscendResult{
		success,
		degrade,
		fail
	}
}
