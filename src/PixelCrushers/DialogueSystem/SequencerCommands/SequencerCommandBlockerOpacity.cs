/*
 * Passes an opacity and time, defaulting to 1 and 0.5, to the dialogue UI's SetBlockerOpacity,
 * finishing without waiting.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBlockerOpacity : SequencerCommand
    {
        double opacity;
        double time;

        public void Start()
        {
            opacity = GetParameterAs<double>(0, 1);
            time = GetParameterAs<double>(1, 0.5);
            ECDialogueUI.instance.SetBlockerOpacity((float)opacity, (float)time);
            Stop();
        }
    }
}
