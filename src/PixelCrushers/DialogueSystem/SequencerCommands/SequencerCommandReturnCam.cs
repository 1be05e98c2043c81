/*
 * Calls ReturnTarget on the combat camera, then finishes in the same frame.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandReturnCam : SequencerCommand
    {
        Transform target;
        Vector3 targetPoint;

        public void Start()
        {
            CombatCamera.instance.ReturnTarget();
            Stop();
        }
    }
}
