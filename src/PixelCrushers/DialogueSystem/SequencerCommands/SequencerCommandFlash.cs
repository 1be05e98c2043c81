/*
 * Fades the UISprite on the object named "Flashx" in or out over a transition time, default 1
 * second, then finishes. A state of 1 runs alpha from 0 to 1; any other state runs it from 1 to 0.
 * The tween is named "flash" and calls UpdateAlpha each frame and Done at the end.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandFlash : SequencerCommand
    {
        double state;
        UISprite flash;
        float transitionTime;

        public void Start()
        {
            state = GetParameterAs<double>(0, 0);
            transitionTime = (float)GetParameterAs<double>(1, 1);
            flash = GameObject.Find("Flashx").transform.GetComponent<UISprite>();
            float start, end;
            if (state == 1)
            {
                start = 0.0f;
                end = 1.0f;
            }
            else
            {
                start = 1.0f;
                end = 0.0f;
            }

            iTween.ValueTo(gameObject, iTween.Hash("name", "flash","from", start, "to", end, "time", transitionTime, "onupdate", "UpdateAlpha", "oncomplete", "Done"));
        }

        private void UpdateAlpha(float val)
        {
            flash.alpha = val;
        }

        private void Done()
        {
            // Snaps alpha to the exact end value; a state of 1 leaves it at 1, and any other state
            // at 0.
            flash.alpha = state == 1 ? 1 : 0;
            Stop();
        }
    }
}
