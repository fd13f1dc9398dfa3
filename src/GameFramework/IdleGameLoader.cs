/*
 * Runs game startup as a chain of MEC coroutines in a fixed order: persistence, controller
 * pre-initialization, controller initialization, views, then scene start. Each stage runs to
 * completion before the next one begins. The static Loaded flag is false for the whole chain and
 * becomes true only after the last stage finishes. Most controller steps raise InitializeProgress,
 * which fires OnInitializeProgress so a loading display can compare it with InitializeTotal.
 * Subclasses may override any stage and must supply InitializeViews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MEC;

using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.IdleGenerators.Improves;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Reset;
using com.RalleVel.GameFramework.Offline;

namespace com.RalleVel.GameFramework
{
    public abstract class IdleGameLoader : MonoBehaviour
    {
        public static bool Loaded { get { return _loaded; } }
        public int InitializeTotal { get { return _initializeTotal; } }
        public int InitializeProgress
        {
            get
            {
                return _initializeProgress;
            }
            set
            {
                // The event fires only on a real change, so assigning the current value again
                // raises nothing.
                if(value != _initializeProgress)
                {
                    _initializeProgress = value;
                    if(OnInitializeProgress != null)
                    {
                        OnInitializeProgress.Invoke();
                    }
                }
            }
        }
        public event Action OnInitializeProgress;

        /// <summary>
        /// Static, so the flag is shared by all loaders and can be read without a reference to one.
        /// </summary>
        protected static bool _loaded = false;
        protected int _initializeTotal;
        protected int _initializeProgress;

        private void Start()
        {
            // Start is a Unity message, so loading begins on its own when the component starts.
            Timing.RunCoroutine(Load());
        }

        public virtual IEnumerator<float> Load()
        {
            _loaded = false;
            // Stops the device screen from dimming while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // WaitUntilDone holds each stage until the previous one has finished, because later
            // stages read the save data and the equations that earlier stages set up.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(InitializePersistence()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(PreInitializeControllers()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(InitializeControllers()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(InitializeViews()));
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(StartScene()));

            _loaded = true;
        }
        protected virtual IEnumerator<float> InitializePersistence()
        {
            PersistenceManager.Instance.Initialize<IdleGamePersistenceProvider>();

            yield return 0f;
        }
        protected virtual IEnumerator<float> PreInitializeControllers()
        {
            // PreInitialize builds equations that later Initialize calls depend on. For example,
            // the Improve constructor reads PowerMultiplierEquation, so this stage must come
            // first.
            GeneratorsManager.Instance.PreInitialize();
            InitializeProgress++;
            yield return 0f;

            GeneratorsProgression.Instance.PreInitialize();
            InitializeProgress++;
            yield return 0f;

            ImproveGeneratorsProgression.Instance.PreInitialize();
            InitializeProgress++;
            yield return 0f;
        }
        protected virtual IEnumerator<float> InitializeControllers()
        {
            EconomyController.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            ResetProgression.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            ResetController.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            // GeneratorsController must be initialized before the per-generator loop and before
            // the improvement setup, since Improve reads GeneratorsController.Instance.Generators.
            GeneratorsController.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            GeneratorsProgression.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            for (int i = 0; i < GeneratorsController.Instance.Generators.Length; i++)
            {
                // Each generator is given its own array index.
                GeneratorsController.Instance.Generators[i].Initialize(i);
            }
            InitializeProgress++;
            yield return 0f;

            // The progression builds the offered improvements that target generators.
            // ImproveGeneratorsController then replays the bought ones from CurrentImprovements,
            // so it must run after the progression.
            ImproveGeneratorsProgression.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;

            ImproveGeneratorsController.Instance.Initialize();
            InitializeProgress++;
            yield return 0f;
        }
        protected virtual IEnumerator<float> StartScene()
        {
            // The offline reward is computed while the loaded save data is still in place.
            OfflineController.Instance.EarnOfflineReward();
            yield return 0f;

            // Drops the save data's section objects once every stage has used them. Later reads
            // through the lazy getters get empty sections until FillData refills them on save.
            PersistenceManager.Instance.Data.Clear();

            // Forces a garbage collection to reclaim the allocations made during startup.
            GC.Collect();
            yield return 0f;
        }
        protected abstract IEnumerator<float> InitializeViews();
    }
}
