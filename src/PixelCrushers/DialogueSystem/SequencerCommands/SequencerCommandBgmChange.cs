/*
 * Swaps the persistent cutscene music to a clip picked by index from the conversation object's
 * clips, and starts it.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandBgmChange : SequencerCommand
    {
        AudioSource target;
        AudioClip selected;

        public void Start()
        {
            // Truncated to int; an index outside clips throws.
            double id = GetParameterAs<double>(0, 0);
            selected = GameDataManager.instance.conversation.clips[(int)id];
            target = CutsceneBGM.instance.GetComponent<AudioSource>();
            target.clip = selected;
            target.Play();

            Stop();
        }
    }
}
