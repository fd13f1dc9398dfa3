/*
 * Tracks the player's progress through a fixed, ordered list of first-time steps and advances it
 * one step at a time. The current step is static; Setup loads it from GameStateSaveData, and it is
 * saved again whenever RegisterFirstTimeFlowStep accepts a step. Setup must run before Init,
 * because Init and the later callbacks all go through the stored GameStateModule. After each
 * accepted step, SetFirstTimeFlowState looks at the next step and arms a watcher for it. For the
 * three tap-to-collect steps that is a one-shot collect handler on the first generator, and for
 * the Income steps it is an income check that runs once a second. Other steps advance only through
 * outside calls to RegisterFirstTimeFlowStep, which also raises OnFirstTimeFlowStepRegister.
 */
using MEC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{ 
    /// <summary>
    /// The step and the income table are static, so every instance and every reader of
    /// CurrentFirstTimeFlowStep sees the same progress.
    /// </summary>
    public class FtueStateController : MonoBehaviour
    { 
        #region Public Events

        /// <summary>
        /// Raised after the new step is stored and a save has started, but before the watcher for
        /// the following step is armed; handlers receive the step just reached.
        /// </summary>
        public event Action<EFirstTimeFlowStep> OnFirstTimeFlowStepRegister;

        #endregion
        #region Components

        /// <summary>
        /// Set by Setup and null until then, so Init and the handlers below must not run earlier.
        /// </summary>
        GameStateModule _context;

        #endregion
        #region Public Enums

        /// <summary>
        /// Member order is the flow order. The code finds the next step with + 1 and tests groups
        /// with &lt; and &gt;= ranges, so inserting, removing or reordering members changes which
        /// step follows which and what a saved step value means.
        /// </summary>
        public enum EFirstTimeFlowStep
        {
            None,
            Install,
            Load_1,
            Load_1_OK,
            Tap_Intro_1,
            Tap_Intro_2,
            Tap_Intro_3,
            Tap_Intro_4,
            Tap_Intro_5,
            Tap_Intro_6,
            Tap_Intro_7,
            Show_popUp_1,
            Press_popUp_1_1,
            Press_popUp_1_2,
            Press_popUp_1_3,
            Press_popUp_1_4,
            Press_popUp_1_5,
            Press_popUp_1_6,
            Show_popUp_2,
            Press_popUp_2_1,
            Press_popUp_2_2,
            Press_popUp_2_3,
            Load_2,
            Load_2_OK,
            Show_popUp_3,
            Press_popUp_3_1,
            Show_popUp_4,
            Press_popUp_4_1,
            Show_money,
            Press_money,
            Show_popUp_5,
            Press_popUp_5_1,
            Press_bakery,
            Press_tap_to_collect_1,
            Press_tap_to_collect_2,
            Press_tap_to_collect_3,
            Press_upgrade,
            Show_popUp_6,
            Press_popUp_6_1,
            Income_10,
            Income_25,
            Income_50,
            Income_100,
            Income_200,
            Income_300,
            Income_400,
            Income_500,
            Income_1K,
            Income_10K,
            Income_20K,
            Income_30K,
            Income_40K,
            Income_50K,
            Income_60K,
            Income_70K,
            Income_80K,
            Income_90K,
            Income_100K,
            Income_125K,
            Income_150K,
            Income_175K,
            Income_200K,
            Income_225K,
            Income_250K,
            Income_275K,
            Income_300K,
            Income_325K,
            Income_350K,
            Income_375K,
            Income_400K,
            Income_425K,
            Income_450K,
            Income_475K,
            Income_500K,
            Income_550K,
            Income_600K,
            Income_650K,
            Income_700K,
            Income_750K,
            Income_800K,
            Income_850K,
            Income_900K,
            Income_950K,
            Income_1M,
            Income_1_5M,
            Income_2M,
            Income_2_5M,
            Income_3M,
            Income_3_5M,
            Income_4M,
            Income_4_5M,
            Income_5M,
            Income_5_5M,
            Income_6M,
            Income_6_5M,
            Income_7M,
            Income_7_5M,
            Income_8M,
            Income_8_5M,
            Income_9M,
            Income_9_5M,
            Income_10M,
            Income_11M,
            Income_12M,
            Income_13M,
            Income_14M,
            Income_15M,
            Income_16M,
            Income_17M,
            Income_18M,
            Income_19M,
            Income_20M,
            Income_22M,
            Income_24M,
            Income_26M,
            Income_28M,
            Income_30M,
            Income_35M,
            Income_40M,
            Income_45M,
            Income_50M,
            Income_60M,
            Income_70M,
            Income_80M,
            Income_90M,
            Income_100M
        }

        #endregion
        #region Static Properties

        /// <summary>
        /// Starts at None, the first member, so with no loaded progress the first step that can be
        /// accepted is Install.
        /// </summary>
        static EFirstTimeFlowStep _currentFirstTimeFlowStep = EFirstTimeFlowStep.None;

        public static EFirstTimeFlowStep CurrentFirstTimeFlowStep
        {
            get { return _currentFirstTimeFlowStep; }
        }

        /// <summary>
        /// Built on first access and reused after that. It maps each Income step to the income per
        /// second in its name, e.g. Income_1_5M to 1.5 * 1000000 = 1,500,000. CheckIncome indexes
        /// it with the next step, so every Income step needs an entry or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        static Dictionary<EFirstTimeFlowStep, double> _firstTimeFlowIncome;
        public static Dictionary<EFirstTimeFlowStep, double> FirstTimeFlowIncome
        {
            get
            {
                if (_firstTimeFlowIncome == null)
                {
                    _firstTimeFlowIncome = new Dictionary<EFirstTimeFlowStep, double>();

                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_10, 10);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_25, 25);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_50, 50);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_100, 100);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_200, 200);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_300, 300);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_400, 400);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_500, 500);

                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_1K, 1 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_10K, 10 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_20K, 20 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_30K, 30 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_40K, 40 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_50K, 50 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_60K, 60 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_70K, 70 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_80K, 80 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_90K, 90 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_100K, 100 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_125K, 125 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_150K, 150 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_175K, 175 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_200K, 200 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_225K, 225 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_250K, 250 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_275K, 275 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_300K, 300 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_325K, 325 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_350K, 350 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_375K, 375 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_400K, 400 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_425K, 425 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_450K, 450 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_475K, 475 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_500K, 500 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_550K, 550 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_600K, 600 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_650K, 650 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_700K, 700 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_750K, 750 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_800K, 800 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_850K, 850 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_900K, 900 * 1000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_950K, 950 * 1000);

                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_1M, 1 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_1_5M, 1.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_2M, 2 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_2_5M, 2.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_3M, 3 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_3_5M, 3.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_4M, 4 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_4_5M, 4.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_5M, 5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_5_5M, 5.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_6M, 6 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_6_5M, 6.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_7M, 7 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_7_5M, 7.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_8M, 8 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_8_5M, 8.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_9M, 9 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_9_5M, 9.5 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_10M, 10 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_11M, 11 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_12M, 12 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_13M, 13 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_14M, 14 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_15M, 15 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_16M, 16 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_17M, 17 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_18M, 18 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_19M, 19 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_20M, 20 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_22M, 22 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_24M, 24 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_26M, 26 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_28M, 28 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_30M, 30 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_35M, 35 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_40M, 40 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_45M, 45 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_50M, 50 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_60M, 60 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_70M, 70 * 1000000); 
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_80M, 80 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_90M, 90 * 1000000);
                    _firstTimeFlowIncome.Add(EFirstTimeFlowStep.Income_100M, 100 * 1000000);
                }

                return _firstTimeFlowIncome;
            }
        }
        #endregion
        #region Private Members

        /// <summary>
        /// Handle of the running income check, or null when none runs; SetFirstTimeFlowState reads
        /// it to avoid starting a second check.
        /// </summary>
        CoroutineHandle? _checkIncomeCoroutine;

        #endregion
        #region Unity and IDispose Callbacks

        private void OnDestroy()
        {
            // Detaches the collect handler in case it is still attached. Removing a handler that
            // was never added does nothing, so only the null chain needs guarding.
            if(_context != null && _context.Generators != null && _context.Generators.Controller != null && _context.Generators.Controller.Generators != null)
            {
                _context.Generators.Controller.Generators[0].OnCurrencyCollect -= Generator0_OnCurrencyCollect;
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Arms the watcher for the step after the current one. It is called from Init and after
        /// every accepted step, and steps outside both groups get no watcher here.
        /// </summary>
        private void SetFirstTimeFlowState()
        {
            if(_context.Generators != null)
            {
                // Enum arithmetic: with the current step Press_bakery, this gives
                // Press_tap_to_collect_1.
                EFirstTimeFlowStep nextFirstTimeFlowStep = CurrentFirstTimeFlowStep + 1;
                if (nextFirstTimeFlowStep == EFirstTimeFlowStep.Press_tap_to_collect_1 || nextFirstTimeFlowStep == EFirstTimeFlowStep.Press_tap_to_collect_2 || nextFirstTimeFlowStep == EFirstTimeFlowStep.Press_tap_to_collect_3)
                {
                    // Only a collect on the first generator counts. The handler detaches itself
                    // after one collect, and this line attaches it again while the next step is
                    // still a tap step.
                    _context.Generators.Controller.Generators[0].OnCurrencyCollect += Generator0_OnCurrencyCollect;
                }
                else if (nextFirstTimeFlowStep >= EFirstTimeFlowStep.Income_10 && nextFirstTimeFlowStep <= EFirstTimeFlowStep.Income_100M)
                {
                    // Keeps at most one periodic check running if this method is reached again
                    // while one is active.
                    if(!_checkIncomeCoroutine.HasValue)
                    {
                        // Calls CheckIncome once per second with no end time, so the check stops
                        // only when CheckIncome kills it.
                        _checkIncomeCoroutine = Timing.CallPeriodically(float.PositiveInfinity, 1f, CheckIncome);
                    }
                }
            }
        }

        /// <summary>
        /// Runs while the next step is an Income step. It compares unboosted income per second with
        /// that step's threshold and registers the step once the threshold is reached.
        /// </summary>
        private void CheckIncome()
        {
            // Without generators there is no income to read, so the periodic check is stopped.
            if (_context == null || _context.Generators == null)
            {
                Timing.KillCoroutines(_checkIncomeCoroutine.Value);
                return;
            }

            EFirstTimeFlowStep nextFirstTimeFlowStep = CurrentFirstTimeFlowStep + 1;
            double totalIncome = _context.Generators.Controller.TotalPowerPerSecond;
            // Divides out an active temporary boost so thresholds are met by base income only: 300
            // per second under a 2x boost counts as 150, which does not yet reach Income_200.
            if (_context.TemporaryBoost.Controller.IsBoostActive)
            {
                totalIncome /= _context.TemporaryBoost.Controller.PowerMultiplier;
            }

            // Only the next threshold is tested on each run, so income far above several
            // thresholds still advances one step per run; registering restarts the check for the
            // following step.
            if (totalIncome >= FirstTimeFlowIncome[nextFirstTimeFlowStep])
            {
                // The handle is cleared before registering because registration calls
                // SetFirstTimeFlowState, which starts a new check only when the handle is null.
                Timing.KillCoroutines(_checkIncomeCoroutine.Value);
                _checkIncomeCoroutine = null;

                RegisterFirstTimeFlowStep(nextFirstTimeFlowStep);
            }
        }

        /// <summary>
        /// One-shot handler for the tap-to-collect steps; the amount collected is ignored, and only
        /// the fact that a collect happened counts.
        /// </summary>
        private void Generator0_OnCurrencyCollect(double currencyCollected)
        {
            // Detached before registering. If the step after this one is also a tap step,
            // registration attaches the handler again for the next collect, and after
            // Press_tap_to_collect_3 it stays detached.
            _context.Generators.Controller.Generators[0].OnCurrencyCollect -= Generator0_OnCurrencyCollect;

            // Any next step other than the three tap steps is ignored, e.g. when the step was
            // already advanced elsewhere before this collect.
            switch (CurrentFirstTimeFlowStep + 1)
            {
                case EFirstTimeFlowStep.Press_tap_to_collect_1:
                    RegisterFirstTimeFlowStep(EFirstTimeFlowStep.Press_tap_to_collect_1);
                    break;

                case EFirstTimeFlowStep.Press_tap_to_collect_2:
                    RegisterFirstTimeFlowStep(EFirstTimeFlowStep.Press_tap_to_collect_2);
                    break;

                case EFirstTimeFlowStep.Press_tap_to_collect_3:
                    RegisterFirstTimeFlowStep(EFirstTimeFlowStep.Press_tap_to_collect_3);
                    break;

                default:
                    break;
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Stores the module and loads the saved step; it arms no watcher, which Init does.
        /// </summary>
        public void Setup(GameStateModule context)
        {
            _context = context;

            GameStateSaveData data = _context.Persistence.Data;
            // Overwrites the static step, so a later Setup on any instance replaces the progress
            // seen by all readers.
            _currentFirstTimeFlowStep = data.CurrentFirstTimeFlowStep;
        }

        public void Init()
        {
            SetFirstTimeFlowState();
        }

        /// <summary>
        /// Accepts only the step directly after the current one: with the current step
        /// Press_upgrade, Show_popUp_6 is taken and Press_popUp_6_1 is ignored. Repeated, skipped
        /// or out-of-order calls do nothing, and no step is accepted once Income_100M is reached.
        /// </summary>
        public void RegisterFirstTimeFlowStep(EFirstTimeFlowStep step)
        {
            if (CurrentFirstTimeFlowStep < EFirstTimeFlowStep.Income_100M && step == CurrentFirstTimeFlowStep + 1)
            {
                Debug.LogNotice("RegisterFirstTimeFlowStep: {0}", step.ToString());
                _currentFirstTimeFlowStep = step;
                // GameStateSaveData.Fill reads the static step, so the step is updated before this
                // save starts.
                _context.Persistence.SaveAsync();

                if (OnFirstTimeFlowStepRegister != null)
                {
                    OnFirstTimeFlowStepRegister.Invoke(step);
                }

                // Runs last, so listeners see the new step before the next watcher is armed.
                SetFirstTimeFlowState();
            } 
        }

        #endregion
    }
}
