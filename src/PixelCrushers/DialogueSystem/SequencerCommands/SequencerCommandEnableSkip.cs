/*
 * Calls EnableSkip on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandEnableSkip : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.EnableSkip();
            Stop();
        }
    }
}
