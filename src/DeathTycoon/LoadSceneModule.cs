/*
 * During module initialization, registers the Install, Load_1 and Load_2 first-time flow steps,
 * initializes the SceneLoader on the same GameObject, and activates the loaded scene once
 * ModulesManager reports all loading complete. Awake also restores the language saved under the
 * PlayerPrefs key "Language", falling back to the current language when none is saved.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using I2.Loc;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
	/// <summary>
	/// RequireComponent guarantees that the GetComponent call in Awake finds a SceneLoader.
	/// </summary>
	[RequireComponent(typeof(SceneLoader))]
	public class LoadSceneModule : Module 
	{
		#region Inspector Fields
		[SerializeField]
		[BoxGroup("Dependencies", showLabel: true)]
		private GameStateModule _gameState;
		#endregion

		private SceneLoader _sceneLoader;

		#region Methods
		private void ModulesManager_OnLoadComplete()
		{
			_sceneLoader.ActivateScene();
		}

		void OnDestroy()
		{
			if (ModulesManager != null)
			{
				ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
			}
		}

		void Awake()
		{
			_sceneLoader = GetComponent<SceneLoader>();
			// This runs in Awake, before InitComponents, so the saved language is applied before
			// loading starts.
			LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("Language", LocalizationManager.CurrentLanguage);
		}

		protected override void InitComponents()
		{
			_gameState.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Install);
			_gameState.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Load_1);
			_gameState.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Load_2);
			_sceneLoader.Init();
			// Scene activation is deferred to this event, so the scene is activated only after
			// every module has finished loading.
			ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
		}
		#endregion
	}
}
