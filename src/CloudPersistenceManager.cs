/*
 * Static entry point for cloud save operations (save, load, load latest, fetch latest, delete).
 * Each public call first checks network reachability, then hands the request to a controller that
 * is created the first time it is needed. Save and load results return asynchronously: the
 * controller invokes the private SaveCompleted or LoadCompleted callbacks, which re-raise them as
 * the public OnSaveCompleted and OnLoadCompleted events.
 */
using UnityEngine;
using System;

namespace com.RalleVel
{
    public static class CloudPersistenceManager
    {
        public static event Action<bool, string, string> OnSaveCompleted;
        public static event Action<bool, string, byte[]> OnLoadCompleted;

        private static ICloudPersistenceController _persistenceController;
        /// <summary>
        /// Created lazily on first access, so no controller exists until one of the public
        /// operations passes its reachability check.
        /// </summary>
        private static ICloudPersistenceController PersistenceController
        {
            get
            {
                if (_persistenceController == null)
                {
                    _persistenceController = new GooglePlayPersistenceController();
                }
                return _persistenceController;
            }
        }

        /// <summary>
        /// Returns false without contacting the controller when there is no network, and true once
        /// the request has been handed off; true does not mean the save succeeded, since that
        /// result arrives later through OnSaveCompleted.
        /// </summary>
        public static bool SaveGame(string title, string description, Texture2D snapshot, byte[] saveData)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            PersistenceController.SaveGame(title, description, snapshot, saveData, SaveCompleted);
            return true;
        }

        /// <summary>
        /// Unlike the load methods, this passes the caller's callback straight to the controller,
        /// so no OnLoadCompleted event is raised for it.
        /// </summary>
        public static bool GetLastSavedGame(Action<string, string> onGameLoaded, string preferredTitle = null)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            PersistenceController.GetLastSavedGame(onGameLoaded, preferredTitle);
            return true;
        }

        public static bool LoadGame(string title)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            PersistenceController.LoadGame(title, LoadCompleted);
            return true;
        }

        public static bool LoadLastSavedGame(string preferredTitle = null)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            PersistenceController.LoadLastSavedGame(LoadCompleted, preferredTitle);
            return true;
        }

        /// <summary>
        /// No completion callback is passed, so callers learn nothing beyond whether the request
        /// was sent.
        /// </summary>
        public static bool DeleteGame(string title)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            PersistenceController.DeleteGame(title);
            return true;
        }

        /// <summary>
        /// Forwards the controller's result to subscribers; with no subscribers the result is
        /// dropped.
        /// </summary>
        private static void SaveCompleted(bool result, string title, string description)
        {
            if(OnSaveCompleted != null)
            {
                OnSaveCompleted(result, title, description);
            }
        }

        private static void LoadCompleted(bool result, string title, byte[] saveGame)
        {
            if (OnLoadCompleted != null)
            {
                OnLoadCompleted(result, title, saveGame);
            }
        }
    }
}
