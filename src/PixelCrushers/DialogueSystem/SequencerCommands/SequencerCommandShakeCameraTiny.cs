/*
 * Shakes the main camera by up to 0.05 units on x and y for a duration, default 2 seconds, then
 * restores its starting position and finishes.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandShakeCameraTiny : SequencerCommand
    {

        //Amount to shake on x and y axis
        private Vector3 magnitude = new Vector3(0.05f, 0.05f, 0);

        /// <summary>
        /// Camera position saved in Start and restored in StopShake.
        /// </summary>
        private Vector3 originalPos;
        double duration;

        public void Start()
        {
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
