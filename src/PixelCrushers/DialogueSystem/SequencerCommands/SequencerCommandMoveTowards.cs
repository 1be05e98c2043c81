/*
 * Walks a named actor toward the position a named target had when the command started, and sends
 * an "Arrived" sequencer message once close enough. Update moves the actor moveSpeed units per
 * second until it is within threshold; Reached then sets the animator id to 0 and Arrived fires
 * one second later and stops the command. If the actor is gone, the command stops without sending
 * the message.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandMoveTowards : SequencerCommand
    {
        Transform actor;
        Transform target;
        Vector3 targetPoint;
        Animator anim;
        bool running;

        private float moveSpeed = 0.5f;
        private float step;
        private float threshold = 1f;

        private int animId;
        bool reached;

        public void Start()
        {
            actor = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            target = GameObject.Find(GetParameterAs<string>(1, string.Empty)).transform;
            running = GetParameterAsBool(2, false);
            moveSpeed = GetParameterAsFloat(3, 0.1f);
            threshold = GetParameterAsFloat(4, 1f);
            anim = actor.GetComponent<Animator>();
            targetPoint = target.position;
            // Running sets animator id 2, walking sets 1.
            animId = running ? 2 : 1;
        }

        public void Update()
        {
            MoveTowardsTarget(targetPoint);
        }

        private void MoveTowardsTarget(Vector3 target)
        {            
            if (actor)
            {
                if ((target - actor.position).magnitude > threshold)
                {

                    // With moveSpeed 0.1 at 60 frames per second, each step is about 0.0017 units.
                    step = moveSpeed * Time.deltaTime;
                    actor.position = Vector3.MoveTowards(actor.position, target, step);
                    if (anim)
                    {
                        anim.SetInteger("id", animId);
                    }
                }
                else
                {
                    Reached();
                }
            }
            else
            {
                Stop();
            }
        }

        private void Reached()
        {
            // Update keeps calling Reached during the one-second wait; this flag stops Invoke
            // being scheduled again each frame.
            if (reached) return;
            reached = true;
            if (anim)
            {
                anim.SetInteger("id", 0);
            }
            Invoke("Arrived", 1f);
        }

        private void Arrived()
        {
            Sequencer.Message("Arrived");
            Stop();
        }
    }

}
