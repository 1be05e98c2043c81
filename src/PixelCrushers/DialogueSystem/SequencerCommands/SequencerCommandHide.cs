/*
 * Calls HideDialogue on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandHide : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.HideDialogue();
            Stop();
        }
    }
}
