/*
 * Calls OnContinue on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandOnContinue : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.OnContinue();
            Stop();
        }
    }
}
