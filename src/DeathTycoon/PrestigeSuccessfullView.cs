/*
 * Decides when the post-prestige pop-up appears and owns its screen. Start waits for the modules
 * manager to finish loading. If no generator then has a level above zero, the pop-up is shown, and
 * a zero prestige count also records a first-time-flow step. The screen is created lazily from the
 * Resources prefab with the stored OnShow/OnHide subscribers attached, and HideEnd destroys it
 * after its exit animation. Camera dragging is locked while the pop-up is open, and HideEnd
 * unlocks it.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.Advertisements;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
    public class PrestigeSuccessfullView : BetterBehaviour
    {
        #region StaticFields

        #endregion

        #region SerializedFields
        
        /// <summary>
        /// Source of OnLoadComplete, which starts the check in ModulesManager_OnLoadComplete.
        /// </summary>
        [SerializeField, BoxGroup("Modules Dependencies")] private com.RalleVel.GameFramework.ModulesManager _gameModulesManager = null;
        [SerializeField, BoxGroup("Modules Dependencies")] private PrestigeModule _prestigeModule = null;
        /// <summary>
        /// Gives the screen access to the first-time-flow controller.
        /// </summary>
        [SerializeField, BoxGroup("Modules Dependencies")] private GameStateModule _gameStateModule = null;

        [SerializeField, BoxGroup("UI")] private VerticalDraggableCamera _cameraDrag = null;
        #endregion

        #region PublicProperties

        /// <summary>
        /// Public, so reading it from outside this class also creates the screen.
        /// </summary>
        public PrestigeSuccessfullScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    PrestigeSuccessfullScreen prefab = Resources.Load<PrestigeSuccessfullScreen>("PrestigeSuccessfullScreen");
                    _screen = Instantiate(prefab, Transform);
                    _screen.Setup(this);
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;


                }

                return _screen;
            }
        }

        public PrestigeModule PrestigeModule
        {
            get
            {
                return _prestigeModule;
            }
        }

        public GameStateModule GameStateModule
        {
            get
            {
                return _gameStateModule;
            }
        }
        #endregion

        #region PrivateFields

        private PrestigeSuccessfullScreen _screen = null;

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
            // The pop-up check runs only after the modules manager reports that loading is
            // complete.
            _gameModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
        }
        /// <summary>
        /// Cases: a count of 0 with every generator at level 0 registers Load_2_OK and shows the
        /// pop-up; a count of 2 with every generator at level 0 shows it without a step; any
        /// generator above level 0 shows nothing; a negative count registers Load_1_OK.
        /// </summary>
        private void ModulesManager_OnLoadComplete()
        {
            // If no generator has been bought again since the reset, we init Tutorial
            bool isTutorial = _prestigeModule.Controller.PrestigesCount >= 0;

            if (isTutorial)
            {
                for (int i = 0; i < _prestigeModule.Generators.Controller.Generators.Length; i++)
                {
                    if (_prestigeModule.Generators.Controller.Generators[i].Level > 0)
                    {
                        isTutorial = false;
                        break;
                    }
                }

                if (isTutorial)
                {
                    if(_prestigeModule.Controller.PrestigesCount == 0)
                    {
                        _gameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Load_2_OK);

                    }
                    Show();
                }
            }
            else
            {
                _gameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Load_1_OK);

            }
        }
        public PrestigeSuccessfullScreen Show()
        {
            if (Screen.Show())
            {
                // The camera is locked only when the screen was newly shown; HideEnd, and the
                // screen's own completion callback, unlock it.
                _cameraDrag.MovementLocked = true;

                ViewManager.Add(_screen);
            }

            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        public void HideEnd()
        {
            // Called from the screen's tween completion callback, so the screen is destroyed after
            // its exit animation.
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
