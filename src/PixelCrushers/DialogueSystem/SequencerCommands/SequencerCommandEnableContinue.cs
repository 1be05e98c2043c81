/*
 * Calls EnableContinue on the dialogue UI singleton and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableContinue : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableContinue();
            Stop();
        }
    }
}
