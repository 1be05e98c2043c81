/*
 * Moves a named actor onto a named target by parenting it there and zeroing its local position and
 * rotation, so it then follows the target's movement.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandTeleportTo : SequencerCommand
    {
        Transform actor;
        Transform target;
        public void Start()
        {
            actor = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            target = GameObject.Find(GetParameterAs<string>(1, string.Empty)).transform;
            actor.parent = target;
            actor.localPosition = Vector3.zero;
            actor.localRotation = Quaternion.identity;
            Stop();
        }
    }
}
