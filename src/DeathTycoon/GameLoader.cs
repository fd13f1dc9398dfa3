/*
 * Extends the base idle-game loader with this game's controllers and views. Each stage is an MEC
 * coroutine that first waits for the matching base stage, then initializes singletons one per
 * frame. Every step bumps InitializeProgress against a fixed total set when persistence starts.
 * Views take one of two paths chosen by the reset count. StartScene picks the first screen from
 * generator levels, then hands off to the base class and starts ads and music.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Reset;
using DG.Tweening;
using FMOD.Studio;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GameLoader : IdleGameLoader
    {
        protected override IEnumerator<float> InitializePersistence()
        {
            // Resets the counter and fixes the total that every later InitializeProgress increment
            // is measured against.
            _initializeProgress = 0;
            _initializeTotal = 47;
            yield return 0;
        }

        protected override IEnumerator<float> PreInitializeControllers()
        {
            // The base pre-initialization must finish before card progression is prepared.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(base.PreInitializeControllers()));
            Singleton<CardsProgression>.Instance.PreInitialize();
            InitializeProgress++;
            yield return 0;
        }

        protected override IEnumerator<float> InitializeControllers()
        {
            // Base controllers come first; the game-specific ones below follow in a fixed order,
            // with a yield between each so one frame passes per step.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(base.InitializeControllers()));
            Singleton<CardsManager>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<CardsController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<TimeBoostController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<GemsPacksController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<DealsController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<PiggyBankController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<DynamicInteractiveElementsController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ObjectivesController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<DailyMissionsController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<NotificationsController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            // Audio is the last controller; both view paths and StartScene later call its music
            // methods.
            Singleton<GameAudioController>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
        }

        protected override IEnumerator<float> InitializeViews()
        {
            // A reset count of zero or more selects the normal views; only a negative count runs
            // the intro path.
            if (Singleton<ResetController>.Instance.ResetCount >= 0)
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(InitializeNormalViews()));
            }
            else
            {
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(InitializeIntroViews()));
            }
            // Runs after whichever view path finished, so both paths release the location prefabs.
            Singleton<ResetLocationsManager>.Instance.FreeLocationsPrefabs();
            yield return 0;
        }

        private IEnumerator<float> InitializeIntroViews()
        {
            // Adds 23 at once, the number of steps the normal view path counts one by one, so
            // progress still advances when those views are skipped.
            InitializeProgress += 23;
            Singleton<MapTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            // Starts the intro with fade-out allowed on the music and hides the end loader screen.
            Singleton<IntroView>.Instance.Show();
            Singleton<GameAudioController>.Instance.PlayIntroMusic(true, STOP_MODE.ALLOWFADEOUT);
            Singleton<EndLoaderView>.Instance.Hide();
            yield return 0;
        }

        private IEnumerator<float> InitializeNormalViews()
        {
            // Clears the intro view and map tutorial, which only the intro path uses.
            Singleton<IntroView>.Instance.Clear();
            Singleton<MapTutorial>.Instance.Clear();

            Singleton<EconomyView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<GeneratorsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ImprovesView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<CardsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<StoreView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ExpansionsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ObjectivesView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<DailyMissionsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<TapEventsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ResetView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<TimeBoostView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            // The tutorial view is initialized before the tutorial steps that call into it, such
            // as the purchase and upgrade tutorials.
            Singleton<TutorialView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            // Tutorials initialize here, before StartScene shows the reset-success view whose
            // hiding starts the purchase tutorial.
            Singleton<PurchaseGeneratorTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<CollectTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<UpgradeGeneratorTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<AutoCollectTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<ImproveGeneratorTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<TapEventTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<GetCardsTutorial>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<SettingsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<StatisticsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<LanguageView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
            Singleton<GamePresetsView>.Instance.Initialize();
            InitializeProgress++;
            yield return 0;
        }

        protected override IEnumerator<float> StartScene()
        {
            // Stays true until a generator with a level above 0 is found; an empty generator list
            // also leaves it true.
            bool startReset = true;

            for (int i = 0; i < Singleton<GeneratorsController>.Instance.Generators.Length; i++)
            {
                if (Singleton<GeneratorsController>.Instance.Generators[i].Level > 0)
                {
                    startReset = false;
                    break;
                }
            }

            // With no owned generator, for example on a fresh start where every level is 0, the
            // reset-success view is shown; otherwise offline rewards are initialized.
            if (startReset)
            {
                // Only a reset count of exactly 0 records the Load_2_OK flow step here.
                if (Singleton<ResetController>.Instance.ResetCount == 0)
                {
                    GlobalSingleton<GameStateManager>.Instance.RegisterFirstTimeFlowStep(GameStateManager.EFirstTimeFlowStep.Load_2_OK);
                }
                Singleton<ResetSuccessfulView>.Instance.Show();
            }
            else
            {
                Singleton<OfflineRewardView>.Instance.Initialize();
            }

            // The base scene start runs after the first screen is chosen and before ads, music and
            // the loader hide.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(base.StartScene()));

            // Ads are initialized after the base scene start and counted as one more progress
            // step.
            SerializedGlobalSingleton<AdsLocator>.Instance.Initialize();
            InitializeProgress++;

            yield return 0;
            Singleton<GameAudioController>.Instance.PlayGameMusic(true, STOP_MODE.ALLOWFADEOUT);
            GlobalSingleton<GameStateManager>.Instance.SetFirstTimeFlowState();
            Singleton<EndLoaderView>.Instance.Hide();

        }
    }
}
