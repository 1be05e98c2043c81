// Stand-in for the Dialogue System's database: actors and conversations of linked entries, as plain data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueDatabase : ScriptableObject
    {
        public List<Actor> actors = new List<Actor>();
        public List<Conversation> conversations = new List<Conversation>();

        public Actor GetActor(int id)
        {
            return actors.Find(a => a.id == id);
        }

        public Conversation GetConversation(string title)
        {
            return conversations.Find(c => c.Title == title);
        }

        public Conversation GetConversation(int id)
        {
            return conversations.Find(c => c.id == id);
        }
    }

    [Serializable]
    public class Actor
    {
        public int id;
        public string Name;
        public bool IsPlayer;
        public Texture2D portrait;
    }

    [Serializable]
    public class Conversation
    {
        public int id;
        public string Title;
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();

        public DialogueEntry GetDialogueEntry(int entryId)
        {
            return dialogueEntries.Find(e => e.id == entryId);
        }
    }

    [Serializable]
    public class DialogueEntry
    {
        public int id;
        public int conversationID;
        public bool isRoot;
        public int ActorID;
        public string DialogueText = string.Empty;
        public string Sequence = string.Empty;
        public string conditionsString = string.Empty;
        public string userScript = string.Empty;
        public List<Link> outgoingLinks = new List<Link>();
    }

    /// <summary>
    /// The Dialogue System's Link also records its origin conversation and entry and a priority;
    /// this one keeps only where it leads.
    /// </summary>
    [Serializable]
    public class Link
    {
        public int destinationConversationID;
        public int destinationDialogueID;

        public Link(int destinationConversationID, int destinationDialogueID)
        {
            this.destinationConversationID = destinationConversationID;
            this.destinationDialogueID = destinationDialogueID;
        }
    }
}
