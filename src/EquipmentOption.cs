/// <summary>
/// One option slot of a gear piece (main, sub or socket): which stat and how much.
/// A struct, so every slot exists on a new or JSON-loaded Equipment and is set in place.
/// </summary>
[System.Serializable]
public struct EquipmentOption {
	public Options option;
	public float value;
}
