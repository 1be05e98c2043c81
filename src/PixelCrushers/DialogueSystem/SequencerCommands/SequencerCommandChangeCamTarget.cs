/*
 * Passes a named object and the active player's transform to CombatCamera.TransferTarget; a name
 * matching nothing throws.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandChangeCamTarget : SequencerCommand
    {
        Transform target;
        Vector3 targetPoint;

        public void Start()
        {
            target = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            CombatCamera.instance.TransferTarget(ActivePlayer.instance.transform,target);

            Stop();
        }
    }
}
