using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// Shakes the camera for a duration. Parameter 1 is the duration in seconds. If omitted, defaults to 2 seconds.
    /// </summary>
    public class SequencerCommandShake : SequencerCommand
    {
        Vector3 magnitude = new Vector3(0.2f, 0.2f, 0.0f);

        Vector3 originalPos;
        double duration;
        public void Start()
        {
            // Cached so StopShake can undo iTween's offset; the shake leaves the camera displaced
            // otherwise.
            originalPos = Camera.main.transform.position;
            duration = GetParameterAs<double>(0, 2);
            // iTween calls StopShake by name on this command's GameObject, so renaming that method
            // silently breaks completion.
            iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", magnitude, "time", duration, "oncomplete", "StopShake", "oncompletetarget", gameObject));
        }

        void StopShake()
        {
            Camera.main.transform.position = originalPos;
            // Signals the sequencer that this command has finished.
            Stop();
        }
    }
}
