/*
 * Silences the persistent cutscene music by setting its volume to 0 without stopping it, then
 * finishes.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBgmMute : SequencerCommand
    {
        AudioSource target;

        public void Start()
        {
            target = CutsceneBGM.instance.GetComponent<AudioSource>();
            target.volume = 0;

            Stop();
        }
    }
}
