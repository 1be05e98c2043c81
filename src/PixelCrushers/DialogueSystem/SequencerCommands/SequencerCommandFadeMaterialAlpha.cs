/*
 * Fades the "_Transparency" float on the material of a named object, or of a child found by name
 * under it, between two values, then finishes. Parameters are object name, child flag, child name,
 * from, to and duration, defaulting to 1, 0 and 2 seconds for the last three. iTween calls
 * UpdateAlpha each frame with an ease-out value and Done at the end.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandFadeMaterialAlpha : SequencerCommand
    {
        Transform actor;
        double isChild;
        string childName;
        float from, to, duration;
        Material targetMat;

        public void Start()
        {
            actor = GameObject.Find(GetParameterAs<string>(0, string.Empty)).transform;
            isChild = GetParameterAs<double>(1, 0);
            childName = GetParameterAs<string>(2, string.Empty);
            from = (float)GetParameterAs<double>(3, 1.0f);
            to = (float)GetParameterAs<double>(4, 0.0f);
            duration = (float)GetParameterAs<double>(5, 2.0f);

            // Only a flag of exactly 0 uses the object's own renderer; any other value, such as 1,
            // looks up the child.
            if (isChild == 0)
            {
                targetMat = actor.GetComponent<Renderer>().material;
            }

            else
            {
                targetMat = actor.FindChild(childName).GetComponent<Renderer>().material;
            }


            iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", duration, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateAlpha", "oncomplete", "Done"));
        }

        private void UpdateAlpha(float val)
        {
            targetMat.SetFloat("_Transparency", val);

        }

        private void Done()
        {
            Stop();
        }
    }
}
