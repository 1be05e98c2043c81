/*
 * Calls DisableBlocker on the dialogue UI singleton and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableBlocker : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableBlocker();
            Stop();
        }
    }
}
