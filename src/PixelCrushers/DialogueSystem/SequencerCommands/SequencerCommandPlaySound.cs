/*
 * Plays a one-shot clip from the conversation object by index, defaulting to 2 when missing.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandPlaySound : SequencerCommand
    {
        double index;
        public void Start()
        {
            index = GetParameterAs<double>(0, 2);
            GameDataManager.instance.conversation.PlaySound((int)index);
            Stop();
        }
    }
}
