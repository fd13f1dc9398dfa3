/*
 * Implements the cloud persistence interface for iOS with methods whose bodies take no action, so
 * no save, load, listing or delete reaches any service and none of the callbacks passed in are
 * ever invoked.
 */
using System;
using SA.Common.Pattern;
using UnityEngine;

namespace com.RalleVel
{
    public class iOSPersistanceController : ICloudPersistanceController
    {
        /// <summary>
        /// Declared like the Google Play controller's callback fields, though here the save
        /// callback takes only a success flag.
        /// </summary>
        private System.Action<bool> _onSaveComplete;
        private System.Action<bool, string, byte[]> _onLoadComplete;
        private System.Action<string, string> _onGameLoaded;

        public iOSPersistanceController()
        {
        }

        public void SaveGame(string title, string description, Texture2D snapshot, byte[] saveData, System.Action<bool, string, string> onSaveCompleted)
        {
        }

        public void GetLastSavedGame(System.Action<string, string> onGameLoaded, string preferredTitle = null)
        {
        }

        public void LoadGame(string title, System.Action<bool, string, byte[]> onLoadCompleted)
        {
        }

        public void LoadLastSavedGame(System.Action<bool, string, byte[]> onLoadCompleted, string preferredTitle = null)
        {
        }

        public void DeleteGame(string title)
        {
        }
    }
}
