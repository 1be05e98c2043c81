/*
 * Hands two response labels to the dialogue UI, defaulting to "Yes" and "No" when missing, then
 * finishes.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandAddResponse : SequencerCommand
    {
        string yes;
        string no;

        public void Start()
        {
            yes = GetParameterAs<string>(0, "Yes");
            no = GetParameterAs<string>(1, "No");
            ECDialogueUI.instance.SetResponse(yes, no);

            Stop();
        }
    }
}
