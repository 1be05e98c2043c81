/*
 * Calls ShakeH on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandShakeH : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.ShakeH();
            Stop();
        }
    }
}
