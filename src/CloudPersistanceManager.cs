using UnityEngine;
using System;

namespace com.RalleVel
{
	/// <summary>
	/// Google Play Games Cloud Persistance service.
	/// </summary>
	public static class CloudPersistanceManager
	{
		#region Private Fields
		private static ICloudPersistanceController _persistanceController;
		#endregion

		#region Private Properties
		/// <summary>
		/// Created lazily on first use, so any call works without setup. It is always the Google
		/// Play controller.
		/// </summary>
		private static ICloudPersistanceController PersistanceController
		{
			get
			{
				if (_persistanceController == null)
					_persistanceController = new GooglePlayPersistanceController();

				return _persistanceController;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Event raised when a save operation has been completed.
		/// </summary>
		public static event Action<bool, string, string> OnSaveCompleted;

		/// <summary>
		/// Event raised when a load operation has been completed.
		/// </summary>
		public static event Action<bool, string, byte[]> OnLoadCompleted;
		#endregion

		#region Public Methods
		/// <summary>
		/// Saves the specified data to the Cloud.
		/// </summary>
		/// <returns><c>true</c>, if the save request was started, <c>false</c> if the internet is not reachable.</returns>
		/// <param name="title">A name given to the saved game.</param>
		/// <param name="description">Description of the saved game.</param>
		/// <param name="snapshot">A screenshot of the game at the time of saving.</param>
		/// <param name="saveData">The data to save.</param>
		public static bool SaveGame(string title, string description, Texture2D snapshot, byte[] saveData)
		{
			// Returns false without invoking any callback, so callers must handle false themselves
			// rather than wait for OnSaveCompleted.
			if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }

			PersistanceController.SaveGame(title, description, snapshot, saveData, SaveCompleted);
			return true;
		}

		/// <summary>
		/// Retrieves the name of the last saved game and its description.
		/// </summary>
		/// <returns><c>true</c>, if the request was started, <c>false</c> if the internet is not reachable.</returns>
		/// <param name="onGameLoaded">Callback called when the game data has been retrieved. It gets the name and description.</param>
		/// <param name="preferredTitle">Preferred title for the save file. Pass in <c>null</c> to use the default save file.</param>
		public static bool GetLastSavedGame(Action<string, string> onGameLoaded, string preferredTitle = null)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }

			PersistanceController.GetLastSavedGame(onGameLoaded, preferredTitle);
			return true;
		}

		/// <summary>
		/// Loads the saved game with the specified title.<para />
		/// NB: <seealso cref="OnLoadCompleted"/> will be raised when the operation has completed.
		/// </summary>
		/// <returns><c>true</c>, if the load request was started, <c>false</c> if the internet is not reachable.</returns>
		/// <param name="title">Title for saved game.</param>
		public static bool LoadGame(string title)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }

			PersistanceController.LoadGame(title, LoadCompleted);
			return true;
		}

		/// <summary>
		/// Loads the last saved game.<para />
		/// NB: <seealso cref="OnLoadCompleted"/> will be raised when the operation has completed.
		/// </summary>
		/// <returns><c>true</c>, if the load request was started, <c>false</c> if the internet is not reachable.</returns>
		/// <param name="preferredTitle">Preferred title for the save file. Pass in <c>null</c> to use the default save file.</param>
		public static bool LoadLastSavedGame(string preferredTitle = null)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }

			PersistanceController.LoadLastSavedGame(LoadCompleted, preferredTitle);
			return true;
		}

		/// <summary>
		/// Deletes the saved game with the specified title.
		/// </summary>
		/// <returns><c>true</c>, if the delete request was started, <c>false</c> if the internet is not reachable.</returns>
		/// <param name="title">Title for saved game.</param>
		public static bool DeleteGame(string title)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) { return false; }

			// No completion callback or event exists for deletes, so true only means the request
			// was started.
			PersistanceController.DeleteGame(title);
			return true;
		}
		#endregion

		#region Private Methods
		private static void SaveCompleted(bool result, string title, string description)
		{
			if (OnSaveCompleted != null)
				OnSaveCompleted(result, title, description);
		}

		private static void LoadCompleted(bool result, string title, byte[] saveGame)
		{
			if (OnLoadCompleted != null)
				OnLoadCompleted(result, title, saveGame);
		}
		#endregion
	}
}
