/*
 * Turns a named actor to a Y angle over a time with an ease-out iTween, both defaulting to 0.1,
 * then waits one more second before sending an "Arrived" sequencer message and finishing.
 */
using UnityEngine;
namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandRotateY : SequencerCommand
    {

        Transform actor;
        Transform target;
        Vector3 targetPoint;

        float rotTarget;
        float rotTime;
        public void Start()
        {
            actor = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            rotTarget = GetParameterAsFloat(1, 0.1f);
            rotTime = GetParameterAsFloat(2, 0.1f);
            // oncompletetarget sends Reached to this command's object, not the rotating actor.
            iTween.RotateTo(actor.gameObject, iTween.Hash("y", rotTarget, "time", rotTime, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "Reached", "oncompletetarget", gameObject));
        }

        private void Reached()
        {
            Invoke("Arrived", 1f);
        }

        private void Arrived()
        {
            Sequencer.Message("Arrived");
            Stop();
        }
    }
}
