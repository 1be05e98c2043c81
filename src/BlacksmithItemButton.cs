/*
 * A slot button in the blacksmith menu that shows an item icon and label and reports clicks to
 * BlacksmithMenu.Inspect. Inventory slots identify themselves by a number parsed from the object
 * name, and equipped-gear slots by their EquipmentType. The collider is enabled only while the
 * slot holds something, so empty slots ignore clicks.
 */
using UnityEngine;

public class BlacksmithItemButton : MonoBehaviour 
{
	UISprite icon;
	UILabel label;
	public BlacksmithMenu parent;
	public bool isEquipGear;
	[Header("for equipped only")]
	public EquipmentType type;

	Collider col;
	int index;

	bool isInited;

	// Use this for initialization
	void Start () 
	{
		Init();
	}

	void Init()
	{
		// Init runs from both Start and AssignValue because values can be assigned before Start;
		// the flag limits the lookups and name parsing to one pass.
		if(isInited) return;
		col = GetComponent<Collider>();
		col.enabled = false;
		icon = transform.Find("icon").GetComponent<UISprite>();
		icon.spriteName = string.Empty;
		label = transform.Find("label").GetComponent<UILabel>();
		if(!isEquipGear){
			int firstBrace = name.IndexOf("(");
			// Takes the text between the first '(' and the last character. For example, "slot
			// (12)" gives firstBrace 5 and Substring(6, 2) = "12". A name without a number there
			// makes int.Parse throw.
			string cut = name.Substring(firstBrace+1, name.Length - (firstBrace+2));
			index = int.Parse(cut);
		}
        isInited = true;
	}

	public void AssignValue(string id, string _label)
	{
		Init();
		// Equipped slots decide whether they can be clicked by the label; inventory slots decide
		// by the id.
		if(isEquipGear){
			icon.spriteName = id;
			if(string.IsNullOrEmpty( _label )){
				col.enabled = false;
				label.text = _label;
			}	else {
				col.enabled = true;
				label.text = _label;
			}
		} else {
			if (string.IsNullOrEmpty(id))
			{
				col.enabled = false;
				icon.spriteName = string.Empty;
				label.text = _label;
			}
			else
			{
				col.enabled = true;
				icon.spriteName = id;
				label.text = _label;
			}
		}
	}

	void OnClick()
	{
		if(!isEquipGear)
			parent.Inspect(index, this);
		else
			parent.Inspect(type, this);
	}

	public void Select()
	{
		// Darkens the icon to 30% grey to mark the inspected slot; Deselect restores white.
		icon.color = new Color(0.3f, 0.3f, 0.3f);
	}
	
	public void Deselect()
	{
		icon.color = Color.white;
	}
}
