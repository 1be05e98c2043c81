/*
 * Restarts the persistent cutscene music's current clip at its present volume, then finishes at
 * once.
 */
using UnityEngine;


namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBgmPlay : SequencerCommand
    {
        AudioSource target;

        public void Start()
        {
            target = CutsceneBGM.instance.GetComponent<AudioSource>();
            target.Play();

            Stop();
        }
    }
}
