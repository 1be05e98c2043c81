/*
 * Drives an Animator by index: selecting the index that is already current fires "cancel" instead
 * of setting "idx" again.
 */
using UnityEngine;

public class AnimationDemo : MonoBehaviour {
	private Animator anim;
	
	private int current;
	void  Start (){
		anim = GetComponent<Animator>();
	}
	
	public void  SetIndex ( int index  ){
		// current starts at 0, so a first SetIndex(0) fires cancel rather than setting idx.
		if(index == current)
		{
			anim.SetTrigger("cancel");
		}
		else
		{
			anim.SetInteger("idx", index);
			current = index;
		}
	}
}
