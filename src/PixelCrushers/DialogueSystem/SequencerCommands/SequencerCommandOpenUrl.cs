/*
 * Opens the first parameter with Application.OpenURL, skipping empty or missing values, then
 * finishes at once.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandOpenUrl : SequencerCommand
    {
        string url;
        public void Start()
        {
            url = GetParameterAs<string>(0, string.Empty);
            if (!string.IsNullOrEmpty(url))
                Application.OpenURL(url);

            Stop();
        }
    }
}
