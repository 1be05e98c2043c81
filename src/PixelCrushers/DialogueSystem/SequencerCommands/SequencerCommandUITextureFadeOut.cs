/*
 * Fades the UITexture on a named object from alpha 1 to 0 over a duration, default 1 second, with
 * ease-out, then finishes. iTween calls UpdateAlpha each frame and Done at the end; a name
 * matching no object throws in Start.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandUITextureFadeOut: SequencerCommand
    {
        GameObject target;
        UITexture uitex;
        float fadeDuration;

        public void Start()
        {
            target = GameObject.Find(GetParameterAs<string>(0, string.Empty));
            fadeDuration = GetParameterAsFloat(1, 1);
            uitex = target.GetComponent<UITexture>();
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", fadeDuration, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateAlpha", "oncomplete", "Done"));
            
        }

        private void UpdateAlpha(float val)
        {
            uitex.alpha = val;
        }

        private void Done()
        {
            Stop();
        }
    }


}
