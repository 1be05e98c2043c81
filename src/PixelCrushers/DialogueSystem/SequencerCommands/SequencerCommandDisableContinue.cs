/*
 * Calls DisableContinue on the dialogue UI singleton and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableContinue : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableContinue();
            Stop();
        }
    }
}
