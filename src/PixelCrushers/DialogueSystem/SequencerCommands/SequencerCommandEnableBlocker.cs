/*
 * Calls EnableBlocker on the dialogue UI singleton and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableBlocker : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableBlocker();
            Stop();
        }
    }
}
