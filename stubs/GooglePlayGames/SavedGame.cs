// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi.SavedGame): cloud saves.
// Nobody is signed in, so every call reports AuthenticationError and no data.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
        void Delete(ISavedGameMetadata metadata);
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public enum ConflictResolutionStrategy { UseMostRecentlySaved }

    public enum SavedGameRequestStatus { Success, AuthenticationError }

    class SavedGameClient : ISavedGameClient
    {
        // the callbacks read game.Filename on failure too, so the metadata names the file asked for
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            callback(SavedGameRequestStatus.AuthenticationError, new SavedGameMetadata { Filename = filename });
        }

        /// <summary>
        /// Unlike the plug-in, this stub never reaches a stored file, so the byte array passed to
        /// the callback is always null.
        /// </summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            completedCallback(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            callback(SavedGameRequestStatus.AuthenticationError, metadata);
        }

        public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
        {
            callback(SavedGameRequestStatus.AuthenticationError, new List<ISavedGameMetadata>());
        }

        /// <summary>
        /// Delete removes nothing in this stub, while the plug-in's client deletes that saved game
        /// from the cloud.
        /// </summary>
        public void Delete(ISavedGameMetadata metadata)
        {
        }
    }

    class SavedGameMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
    }
}
