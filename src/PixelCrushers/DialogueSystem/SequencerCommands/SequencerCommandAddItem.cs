/*
 * Adds an item to the inventory from an id, category and amount, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandAddItem : SequencerCommand
    {
        string id;
        double cat;
        double amt;

        public void Start()
        {
            id = GetParameterAs<string>(0, string.Empty);
            cat = GetParameterAs<double>(1, 0);
            amt = GetParameterAs<double>(2, 0);
            // Parameters arrive as doubles, so 2.7 becomes an amount of 2.
            InventoryManager.instance.AddItem(id, (ItemCategory)cat, (int)amt);
            Stop();
        }
    }
}
