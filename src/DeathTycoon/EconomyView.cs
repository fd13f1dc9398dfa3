/*
 * Starts the currency views once the economy module is initialized and its ModulesManager has
 * finished loading, in whichever order those happen. It also serves as the entry point for
 * currency pickups, pairing a flying-icon burst with a buffered count increase. Each wait handler
 * removes itself after firing, so each path runs Init once.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class EconomyView : SerializedMonoBehaviour
    {
        [SerializeField, BoxGroup("Modules Dependencies")]
        private EconomyModule _economyModule = default;

        [SerializeField, BoxGroup("Views Dependencies")]
        private CurrencyView _softCurrencyView = default;

        [SerializeField, BoxGroup("Views Dependencies")]
        private CurrencyView _hardCurrencyView = default;

        [SerializeField, BoxGroup("Object Pool Dependencies")]
        private CurrencyExplossionEffectPool _softCurrencyEffectExplossion = default;

        [SerializeField, BoxGroup("Object Pool Dependencies")]
        private CurrencyExplossionEffectPool _hardCurrencyEffectExplossion = default;

        /// <summary>
        /// Maps each currency controller to its view; only the views in this dictionary get Init,
        /// and GetCurrencyView throws KeyNotFoundException for a controller that is not listed.
        /// </summary>
        [SerializeField, BoxGroup("Behaviour")]
        private Dictionary<CurrencyController, CurrencyView> _currenciesViews = default;

        #region PROPERTIES
        public EconomyModule EconomyModule => _economyModule;
        #endregion PROPERTIES

        #region UNITY FUNCTIONS
        private void OnDestroy()
        {
            // Both waits are detached because the object may be destroyed while still waiting on
            // either.
            if (_economyModule != null)
            {
                _economyModule.OnInitialize -= EconomyModule_OnInitialize;
                if (_economyModule.ModulesManager != null)
                {
                    _economyModule.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
                }
            }
        }

        private void Start()
        {
            // There are three cases: if everything is ready, Init runs now; if the module is
            // initialized but not loaded, it waits for the load; otherwise it waits for
            // initialization, which then checks the load again.
            if (_economyModule.IsInitialized)
            {
                if (_economyModule.ModulesManager.IsLoaded)
                {
                    Init();
                }
                else
                {
                    _economyModule.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
                }
            }
            else
            {
                _economyModule.OnInitialize += EconomyModule_OnInitialize;
            }
        }
        #endregion UNITY FUNCTIONS

        #region UI FUNCTION
        private void Init()
        {
            foreach (var view in _currenciesViews.Values)
            {
                view.Init();
            }
        }

        #endregion UI FUNCTION

        #region EVENTS
        private void EconomyModule_OnInitialize()
        {
            _economyModule.OnInitialize -= EconomyModule_OnInitialize;
            if (_economyModule.ModulesManager.IsLoaded)
            {
                Init();
            }
            else
            {
                _economyModule.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
            }
        }

        /// <summary>
        /// Reached either from Start or from EconomyModule_OnInitialize when loading was still
        /// pending.
        /// </summary>
        private void ModulesManager_OnLoadComplete()
        {
            _economyModule.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;

            Init();
        }
        #endregion EVENTS

        #region UI FUNCTIONS
        public void HardCurrencyExplossion(double hardCurrency, Vector3 explossionPosition)
        {
            // Icons use the main camera as parent, and the view's Add shows on its next late
            // update, so the counter changes before the icons arrive.
            _hardCurrencyEffectExplossion.Activate(hardCurrency, Camera.main.transform, explossionPosition);
            _hardCurrencyView.Add(hardCurrency);
        }

        public void SoftCurrencyExplossion(double softCurrency, Vector3 explossionPosition)
        {
            _softCurrencyEffectExplossion.Activate(softCurrency, Camera.main.transform, explossionPosition);
            _softCurrencyView.Add(softCurrency);
        }

        public CurrencyView GetCurrencyView(CurrencyController currencyController)
        {
            return _currenciesViews[currencyController];
        }
        #endregion UI FUNCTIONS
    }
}
