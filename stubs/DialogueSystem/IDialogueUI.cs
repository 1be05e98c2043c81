// Stand-in for the Dialogue System's UI contract and the line/response data handed to it.
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public interface IDialogueUI
    {
        event EventHandler<SelectedResponseEventArgs> SelectedResponseHandler;
        void Open();
        void Close();
        void ShowSubtitle(Subtitle subtitle);
        void HideSubtitle(Subtitle subtitle);
        void ShowResponses(Subtitle subtitle, Response[] responses, float timeout);
        void HideResponses();
        void ShowQTEIndicator(int index);
        void HideQTEIndicator(int index);
        void ShowAlert(string message, float duration);
        void HideAlert();
    }

    public class CharacterInfo
    {
        public int id;
        public string nameInDatabase;
        public Transform transform;
        public bool isPlayer;
        public Texture2D portrait;

        public CharacterInfo(Actor actor)
        {
            if (actor == null) return;
            id = actor.id;
            nameInDatabase = actor.Name;
            isPlayer = actor.IsPlayer;
            portrait = actor.portrait;
            GameObject go = string.IsNullOrEmpty(actor.Name) ? null : GameObject.Find(actor.Name);
            if (go != null) transform = go.transform;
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
        public CharacterInfo listenerInfo;
        public FormattedText formattedText;
        public string sequence;
        public DialogueEntry dialogueEntry;

        public Subtitle(CharacterInfo speakerInfo, CharacterInfo listenerInfo, FormattedText formattedText, string sequence, DialogueEntry dialogueEntry)
        {
            this.speakerInfo = speakerInfo;
            this.listenerInfo = listenerInfo;
            this.formattedText = formattedText;
            this.sequence = sequence;
            this.dialogueEntry = dialogueEntry;
        }

        public Texture2D GetSpeakerPortrait()
        {
            return speakerInfo.portrait;
        }
    }

    public class Response
    {
        public FormattedText formattedText;
        public DialogueEntry destinationEntry;

        public Response(FormattedText formattedText, DialogueEntry destinationEntry)
        {
            this.formattedText = formattedText;
            this.destinationEntry = destinationEntry;
        }
    }

    public class SelectedResponseEventArgs : EventArgs
    {
        public Response response;

        public SelectedResponseEventArgs(Response response)
        {
            this.response = response;
        }
    }
}
