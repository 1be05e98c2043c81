// Stand-in for the Google Play Games cloud: saves kept in memory by file name, each answered at once.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    class MemorySavedGameClient : ISavedGameClient
    {
        class Save : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public DateTime LastModifiedTimestamp { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
            public byte[] data = new byte[0];
        }

        readonly Dictionary<string, Save> saves = new Dictionary<string, Save>();

        /// <summary>
        /// Source and conflict strategy are ignored here, and the callback runs before this method
        /// returns; Google Play Games answers from the service later.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!saves.TryGetValue(filename, out Save save))
            {
                saves[filename] = save = new Save { Filename = filename, LastModifiedTimestamp = DateTime.Now };
            }
            callback(SavedGameRequestStatus.Success, save);
        }

        /// <summary>
        /// Any filename once opened can be read or committed here again and again; the library
        /// requires metadata that is still open.
        /// </summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (metadata == null || !saves.TryGetValue(metadata.Filename, out Save save))
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, (byte[])save.data.Clone());
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (metadata == null || !saves.TryGetValue(metadata.Filename, out Save save))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            save.data = (byte[])updatedBinaryData.Clone();
            if (updateForMetadata.UpdatedPlayedTime.HasValue)
            {
                save.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
            }
            save.LastModifiedTimestamp = DateTime.Now;
            callback(SavedGameRequestStatus.Success, save);
        }
    }
}
