// Stand-in for the Dialogue System's static front door to the scene's dialogue controller.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueManager
    {
        static DialogueSystemController instance;

        public static DialogueSystemController Instance
        {
            get
            {
                if (instance == null) instance = Object.FindObjectOfType<DialogueSystemController>();
                return instance;
            }
        }

        public static bool IsConversationActive
        {
            get { return Instance != null && Instance.IsConversationActive; }
        }

        public static IDialogueUI DialogueUI
        {
            get { return Instance.DialogueUI; }
            set { Instance.DialogueUI = value; }
        }

        public static void StartConversation(string title)
        {
            Instance.StartConversation(title);
        }

        public static void StopConversation()
        {
            Instance.StopConversation();
        }

        /// <summary>
        /// The Dialogue System merges an added database into one master database; here it only
        /// joins the list searched in order.
        /// </summary>
        public static void AddDatabase(DialogueDatabase database)
        {
            Instance.Databases.Add(database);
        }

        public static void RemoveDatabase(DialogueDatabase database)
        {
            Instance.Databases.Remove(database);
        }
    }
}
