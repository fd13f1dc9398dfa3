/*
 * Starts the game after a short delay. It restores the saved language, loads persisted data and
 * initializes the global managers. It also records the loading steps of the first-time flow and
 * activates the next scene through the SceneLoader assigned in the inspector.
 */
using MEC;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class StartLoader : MonoBehaviour
    {
        [SerializeField]
        private SceneLoader _sceneLoader;

        private CoroutineHandle _timeoutCoroutine;

        /// <summary>
        /// The ads locator is only accessed when an instance exists.
        /// </summary>
        private void OnDestroy()
        {
            if (SerializedGlobalSingleton<AdsLocator>.HasInstance)
            {
                SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdIsReadyChange -= AdsLocator_OnRewardedAdIsReadyChange;
                SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            }
        }

        void Start()
        {
            // Load runs 0.1 seconds after Start rather than in the same frame.
            Timing.CallDelayed(.1f, Load);
        }

        private void Load()
        {
            // A saved language wins; when none is saved, the current language is kept.
            I2.Loc.LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("Language", I2.Loc.LocalizationManager.CurrentLanguage);
            // Persistence is set up with the game's provider and its data loaded before the
            // managers below are initialized.
            GlobalSingleton<PersistenceManager>.Instance.Initialize<DeathTycoonPersistenceProvider>();
            GlobalSingleton<PersistenceManager>.Instance.LoadData();
            GlobalSingleton<GameStateManager>.Instance.Initialize();
            GlobalSingleton<AnalyticsController>.Instance.Initialize();
            GlobalSingleton<InAppPurchasesController>.Instance.Initialize();

            // Flow steps are recorded in order: the three start steps before the scene is
            // activated and the two OK steps after.
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Install);
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_1);
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_2);

            // The loader is initialized before the scene is activated.
            _sceneLoader.Initialize();
            _sceneLoader.ActivateScene();

            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_1_OK);
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_2_OK);
        }

        private void ActivateScene()
        {
            Timing.KillCoroutines(_timeoutCoroutine);
            _sceneLoader.ActivateScene();
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_1_OK);
            GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_2_OK);
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdIsReadyChange -= AdsLocator_OnRewardedAdIsReadyChange;
            SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            ActivateScene();
        }

        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdIsReadyChange -= AdsLocator_OnRewardedAdIsReadyChange;
            SerializedGlobalSingleton<AdsLocator>.Instance.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            ActivateScene();
        }
    }
}
