/*
 * Calls ShowDialogue on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandShow : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.ShowDialogue();
            Stop();
        }
    }
}
