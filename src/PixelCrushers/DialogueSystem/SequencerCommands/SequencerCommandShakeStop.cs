/*
 * Only calls Stop, so it finishes at once with no other effect.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandShakeStop : SequencerCommand
    {
        public void Start()
        {
            Stop();
        }
    }
}
