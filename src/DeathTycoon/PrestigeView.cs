/*
 * Owns the prestige screen and exposes the modules and the currency view it needs. Start gets the
 * prestige currency's view from EconomyView, at once if the prestige module is initialized and
 * otherwise when its OnInitialize fires. The screen is built lazily from the Resources prefab with
 * the stored OnShow/OnHide subscribers attached. Show can open it in tutorial mode, registers it
 * with ViewManager under the map entry and locks camera dragging; HideEnd destroys it and unlocks
 * the camera.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.Advertisements;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
    public class PrestigeView : BetterBehaviour
    {
        #region StaticFields

        #endregion

        #region SerializedFields
        
        [SerializeField, BoxGroup("Modules Dependencies")] private PrestigeModule _prestigeModule = null;
        [SerializeField, BoxGroup("Modules Dependencies")] private PrestigeLocationsModule _prestigeLocationsModule = null;
        
        [SerializeField, BoxGroup("Views Dependencies")] private EconomyView _economy = null;

        [SerializeField, BoxGroup("UI")] private VerticalDraggableCamera _cameraDrag = null;
        #endregion

        #region PublicProperties
        public PrestigeModule PrestigeModule
        {
            get
            {
                return _prestigeModule;
            }
        }

        public PrestigeLocationsModule PrestigeLocationsModule
        {
            get
            {
                return _prestigeLocationsModule;
            }
        }

        /// <summary>
        /// Null until the prestige module has initialized and Start or its handler has set it.
        /// </summary>
        public CurrencyView PrestigeCurrencyView
        {
            get
            {
                return _prestigeCurrencyView;
            }
        }

        public PrestigeScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    PrestigeScreen prefab = Resources.Load<PrestigeScreen>("PrestigeScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;


                }

                return _screen;
            }
        }
        #endregion

        #region PrivateFields

        private PrestigeScreen _screen = null;
        private CurrencyView _prestigeCurrencyView = null;

        private event Action _onShow = null;
        private event Action _onHide = null;

        public event Action OnShow
        {
            add
            {
                _onShow += value;

                if (_screen != null)
                {
                    _screen.OnShow += value;
                }
            }
            remove
            {
                _onShow -= value;

                if (_screen != null)
                {
                    _screen.OnShow -= value;
                }
            }
        }

        public event Action OnHide
        {
            add
            {
                _onHide += value;

                if (_screen != null)
                {
                    _screen.OnHide += value;
                }
            }
            remove
            {
                _onHide -= value;

                if (_screen != null)
                {
                    _screen.OnHide -= value;
                }
            }
        }
        #endregion

        #region PublicMethods

        private void Start()
        {
            if (_prestigeModule.IsInitialized)
            {
                _prestigeCurrencyView = _economy.GetCurrencyView(_prestigeModule.PrestigeCurrency);
            }
            else
            {
                _prestigeModule.OnInitialize += PrestigeModule_OnInitialize;
            }
        }

        private void PrestigeModule_OnInitialize()
        {
            // Unsubscribes before getting the view, so this runs only once.
            _prestigeModule.OnInitialize -= PrestigeModule_OnInitialize;

            _prestigeCurrencyView = _economy.GetCurrencyView(_prestigeModule.PrestigeCurrency);
        }

        /// <summary>
        /// Normal opening, with tutorial mode off.
        /// </summary>
        public PrestigeScreen Show()
        {
            return Show(false);
        }

        public PrestigeScreen Show(bool tutorialMode)
        {
            // When Screen.Show returns false, nothing is registered and the camera lock is left
            // unchanged.
            if (Screen.Show(tutorialMode))
            {
                _cameraDrag.MovementLocked = true;

                // Registered under the map entry of ViewManager.EScreen, while the other views
                // here pass no screen kind.
                ViewManager.Add(_screen, ViewManager.EScreen.map);
            }

            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Expected to follow HideStart. It clears the reference so the next Show creates a new
        /// screen, and it releases the camera lock set in Show.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }
        #endregion

        #region ProtectedMethods

        #endregion

        #region PrivateMethods
        #endregion

        #region Coroutines
        #endregion
    }
}
