/*
 * A blueprint button that, on click, passes its id, material list, cost and item flag to the
 * parent BlacksmithMenu.
 */
using UnityEngine;

public class CraftingGUIButton : MonoBehaviour
{

    public BlacksmithMenu parent;
    public string id;
    public MaterialNeed[] materials;
    public float cost;
    public bool isItem;

    void OnClick()
    {
        parent.BlueprintSelect(id, materials, cost, isItem);
    }

    [System.Serializable]
    public struct MaterialNeed
    {
        public CraftMaterials material;
        public int amount;
    }

}
