/*
 * Lowers the persistent cutscene music's volume from 1 to 0 over two seconds with ease-out; iTween
 * calls UpdateVolume each frame and Done at the end, which finishes the command.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBgmFadeOut : SequencerCommand
    {
        AudioSource target;

        public void Start()
        {
            target = CutsceneBGM.instance.GetComponent<AudioSource>();
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 2, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateVolume", "oncomplete", "Done"));
        }

        private void UpdateVolume(float val)
        {
            target.volume = val;
        }

        private void Done()
        {
            Stop();
        }
    }
}
