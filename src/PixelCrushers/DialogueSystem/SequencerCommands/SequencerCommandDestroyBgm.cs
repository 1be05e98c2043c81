/*
 * Calls DestroyBgm on the dialogue UI, then finishes at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandDestroyBgm : SequencerCommand
    {
        public void Start()
        {
            ECDialogueUI.instance.DestroyBgm();
            Stop();
        }
    }
}
