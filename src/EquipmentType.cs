/// <summary>
/// Equipment's type field uses this; JsonUtility saves it as its number, so reordering changes
/// saved gear.
/// </summary>
public enum EquipmentType
{
    armor, glove, shoes, weapon
}
