/*
 * Colours one button by an id from 1 to 6. On click, it passes that id to the CloudSaveConfirm on
 * its grandparent.
 */
using UnityEngine;

public class ConfirmBoxes : MonoBehaviour 
{
	int m_id;
	UISprite spr;
	UIButton btn;

	// Use this for initialization
	void Start () 
	{
		spr = GetComponent<UISprite>();
		btn = GetComponent<UIButton>();
	}

	public void SetId(int id)
	{
		m_id = id;
		// Any other id is stored but leaves the colour unchanged.
		switch (m_id) 
		{
			case 1:
				spr.color = btn.defaultColor  = Color.white;		
				break;
			case 2:
				spr.color = btn.defaultColor  = Color.blue;
				break;			
			case 3:
				spr.color = btn.defaultColor  = Color.red;
				break;
			case 4:
				spr.color = btn.defaultColor  = Color.yellow;
				break;
			case 5:
				spr.color = btn.defaultColor  = Color.green;
				break;
			case 6:
				spr.color = btn.defaultColor = Color.black;
				break;
		}
	}

	void OnClick()
	{
		// The grandparent must hold CloudSaveConfirm.
		transform.parent.parent.GetComponent<CloudSaveConfirm>().Touch(m_id);
	}
}
