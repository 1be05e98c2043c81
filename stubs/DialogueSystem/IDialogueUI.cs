// Stand-in for the Dialogue System's UI contract and the line/response data handed to it.
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The Dialogue System's interface also has alert and QTE-indicator members; a UI written
    /// against this one needs only these.
    /// </summary>
    public interface IDialogueUI
    {
        event EventHandler<SelectedResponseEventArgs> SelectedResponseHandler;
        void Open();
        void Close();
        void ShowSubtitle(Subtitle subtitle);
        void HideSubtitle(Subtitle subtitle);
        void ShowResponses(Subtitle subtitle, Response[] responses, float timeout);
        void HideResponses();
    }

    public class CharacterInfo
    {
        public string nameInDatabase;
        public Texture2D portrait;

        public CharacterInfo(Actor actor)
        {
            if (actor == null) return;
            nameInDatabase = actor.Name;
            portrait = actor.portrait;
        }
    }

    public class FormattedText
    {
        public string text;

        public FormattedText(string text)
        {
            this.text = text;
        }
    }

    public class Subtitle
    {
        public CharacterInfo speakerInfo;
        public FormattedText formattedText;

        public Subtitle(CharacterInfo speakerInfo, FormattedText formattedText)
        {
            this.speakerInfo = speakerInfo;
            this.formattedText = formattedText;
        }

        public Texture2D GetSpeakerPortrait()
        {
            return speakerInfo.portrait;
        }
    }

    public class Response
    {
        public DialogueEntry destinationEntry;

        public Response(DialogueEntry destinationEntry)
        {
            this.destinationEntry = destinationEntry;
        }
    }

    public class SelectedResponseEventArgs : EventArgs
    {
        public Response response;
    }
}
