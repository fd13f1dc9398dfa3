/*
 * Implements the same cloud-save interface with empty bodies: each operation returns at once, no
 * callback passed in is ever invoked, and the three callback fields are never assigned.
 */
using UnityEngine;
using System;

namespace com.RalleVel
{
	public class iOSPersistenceController : ICloudPersistenceController
	{
        private Action<bool> _onSaveComplete;
        private Action<bool, string, byte[]> _onLoadComplete;
        private Action<string, string> _onGameLoaded;

        public iOSPersistenceController()
        {
        }

        #region ICloudPersistenceController implementation

        /// <summary>
        /// Nothing is saved and onSaveCompleted is not called; the other operations below behave
        /// alike.
        /// </summary>
        public void SaveGame(string title, string description, Texture2D snapshot, byte[] saveData, Action<bool, string, string> onSaveCompleted)
        {
        }

        public void GetLastSavedGame(Action<string, string> onGameLoaded, string preferredTitle = null)
        {
        }

        public void LoadGame(string title, Action<bool, string, byte[]> onLoadCompleted)
        {
        }

        public void LoadLastSavedGame(Action<bool, string, byte[]> onLoadCompleted, string preferredTitle = null)
        {
        }

        public void DeleteGame(string title)
        {
        }

        #endregion
	}
}
