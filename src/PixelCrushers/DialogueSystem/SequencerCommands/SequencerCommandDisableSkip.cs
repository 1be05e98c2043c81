/*
 * Calls DisableSkip on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDisableSkip : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.DisableSkip();
            Stop();
        }
    }
}
