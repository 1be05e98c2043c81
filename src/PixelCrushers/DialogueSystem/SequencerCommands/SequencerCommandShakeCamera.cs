/*
 * Shakes the main camera by up to 0.2 units on x and y for a duration, default 2 seconds, then
 * puts it back where Start found it and finishes.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandShakeCamera : SequencerCommand
    {

        //Amount to shake on x and y axis
        private Vector3 magnitude = new Vector3(0.2f, 0.2f, 0);

        //Original camera position
        private Vector3 originalPos;

        double duration;

        public void Start()
        {
            // Saved first so StopShake can undo any offset the shake leaves.
            originalPos = Camera.main.transform.position;
            duration = GetParameterAs<double>(0, 2d);
            iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", magnitude, "time", duration, "oncomplete", "StopShake", "oncompletetarget", gameObject));
        }

        private void StopShake()
        {
            Camera.main.transform.position = originalPos;
            Stop();
        }

    }
}
