/*
 * A clickable inventory slot that shows an icon and a label and, when clicked, asks the
 * InventoryGUI three parents up to inspect its own slot index. Init runs once, from Start or
 * AssignValue, whichever comes first, so AssignValue works even before Start.
 */
using UnityEngine;

public class InventoryGUIButton : MonoBehaviour {

	private UISprite icon;
	private UILabel label;
	private InventoryGUI parent;
	private Collider col;
	private int index;
	private bool isInited = false;
	
	// Use this for initialization
	void Start ()
	{
		Init();
	}

	void Init ()
	{
		if(isInited)
			return;

		col = GetComponent<Collider>();
		col.enabled = false;
		icon = transform.Find("icon").GetComponent<UISprite>();
		icon.spriteName = string.Empty;
		label = transform.Find("label").GetComponent<UILabel>();
		parent = transform.parent.parent.parent.GetComponent<InventoryGUI>();
		int end = name.IndexOf("(");
		// Reads the digits inside the trailing parentheses of the object name, e.g. "slot(12)"
		// gives end 4 and Substring(5, 2), so "12"; a name without that form makes int.Parse
		// throw.
		string key = name.Substring(end + 1, name.Length - 2 - end);
		index = int.Parse(key);
		isInited = true;
	}

	public void AssignValue(string id, string _label)
	{
		Init();
		
		// An empty id disables the collider so an empty slot cannot be clicked.
		if(string.IsNullOrEmpty(id)){
			if(col)col.enabled = false;
			icon.spriteName = string.Empty;
			label.text = _label;
		}else{
			if(col)col.enabled = true;
			icon.spriteName = id;
			label.text = _label;
		}
	}

	void OnClick(){
		parent.Inspect(index);
	}
	
}
