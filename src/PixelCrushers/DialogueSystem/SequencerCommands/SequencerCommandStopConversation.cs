/*
 * Calls StopConversation on the dialogue UI singleton and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandStopConversation : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.StopConversation();
            Stop();
        }
    }
}
