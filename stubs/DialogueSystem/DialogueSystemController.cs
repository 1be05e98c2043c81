// Stand-in for the Dialogue System's controller: walks a conversation's entries through the active IDialogueUI.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueSystemController : MonoBehaviour
    {
        public DialogueDatabase initialDatabase;

        public IDialogueUI DialogueUI;
        public bool IsConversationActive { get; private set; }

        List<DialogueDatabase> databases;
        IDialogueUI ui;
        Sequencer sequencer;
        DialogueDatabase database;
        DialogueEntry current;
        Subtitle subtitle;
        bool shown;
        bool choosing;

        void Awake()
        {
            DialogueLua.variables.Clear();
            Lua.functions.Clear();
        }

        public List<DialogueDatabase> Databases
        {
            get
            {
                if (databases == null)
                {
                    databases = new List<DialogueDatabase>();
                    if (initialDatabase != null) databases.Add(initialDatabase);
                }
                return databases;
            }
        }

        /// <summary>
        /// No OnConversationStart, OnConversationLine or OnConversationEnd messages go to the
        /// participants here, unlike the Dialogue System, which sends them.
        /// </summary>
        public void StartConversation(string title)
        {
            if (IsConversationActive)
            {
                Debug.Log("Dialogue System: a conversation is already active; not starting '" + title + "'");
                return;
            }
            Conversation conversation = null;
            foreach (DialogueDatabase db in Databases)
            {
                conversation = db.GetConversation(title);
                if (conversation == null) continue;
                database = db;
                break;
            }
            if (conversation == null)
            {
                Debug.Log("Dialogue System: conversation '" + title + "' not found");
                return;
            }
            if (sequencer == null) sequencer = gameObject.AddComponent<Sequencer>();
            ui = DialogueUI;
            IsConversationActive = true;
            ui.SelectedResponseHandler += OnSelectedResponse;
            ui.Open();
            Enter(conversation.dialogueEntries.Find(e => e.isRoot) ?? conversation.dialogueEntries[0], false);
        }

        public void StopConversation()
        {
            if (!IsConversationActive) return;
            IsConversationActive = false;
            sequencer.Stop();
            if (choosing) ui.HideResponses();
            else if (shown) ui.HideSubtitle(subtitle);
            choosing = false;
            shown = false;
            ui.SelectedResponseHandler -= OnSelectedResponse;
            ui.Close();
        }

        void Enter(DialogueEntry entry, bool chosen)
        {
            current = entry;
            Lua.Run(entry.userScript);
            if (!IsConversationActive || current != entry) return;
            Actor speaker = database.GetActor(entry.ActorID);
            subtitle = new Subtitle(new CharacterInfo(speaker), new FormattedText(entry.DialogueText));
            shown = !chosen && !string.IsNullOrEmpty(entry.DialogueText);
            if (shown) ui.ShowSubtitle(subtitle);
            // A shown line moves on here only through OnConversationContinue, even after its
            // sequence ends, and an empty Sequence plays nothing; the Dialogue System plays its
            // default sequence there and moves on when the sequence ends unless a continue button
            // is required.
            sequencer.Play(entry.Sequence);
            if (!shown && !sequencer.IsPlaying && current == entry) Advance();
        }

        void Update()
        {
            if (IsConversationActive && !shown && !choosing && !sequencer.IsPlaying) Advance();
        }

        void OnConversationContinue()
        {
            if (IsConversationActive && shown && !choosing) Advance();
        }

        void Advance()
        {
            sequencer.Stop();
            if (shown) ui.HideSubtitle(subtitle);
            shown = false;
            List<DialogueEntry> next = new List<DialogueEntry>();
            List<Response> responses = new List<Response>();
            foreach (Link link in current.outgoingLinks)
            {
                DialogueEntry entry = database.GetConversation(link.destinationConversationID).GetDialogueEntry(link.destinationDialogueID);
                if (!Lua.IsTrue(entry.conditionsString)) continue;
                next.Add(entry);
                Actor actor = database.GetActor(entry.ActorID);
                if (actor != null && actor.IsPlayer) responses.Add(new Response(entry));
            }
            if (responses.Count > 1)
            {
                choosing = true;
                ui.ShowResponses(subtitle, responses.ToArray(), 0);
            }
            else if (next.Count == 0)
            {
                StopConversation();
            }
            else
            {
                Enter(next[0], false);
            }
        }

        void OnSelectedResponse(object sender, SelectedResponseEventArgs e)
        {
            if (!choosing) return;
            choosing = false;
            ui.HideResponses();
            Enter(e.response.destinationEntry, true);
        }
    }
}
