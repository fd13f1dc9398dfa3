/*
 * Manages the daily missions screen's lifecycle. The screen is loaded from the Resources prefab
 * "DailyMissionsScreen" the first time Screen is read and set up with this view; HideEnd destroys
 * it, so each opening builds a new instance. The view exposes the module, ads, cards-pack and
 * ad-request dependencies that the screen and its mission panels reach through Context. OnShow and
 * OnHide subscribers are stored here and forwarded to whichever screen currently exists, so they
 * carry over when the screen is recreated.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Controller of every screen relayted to the <see cref="DailyMissions"/> feature.
    /// </summary>
    public class DailyMissionsView : BetterBehaviour
    {
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Modules Dependencies")]
        private DailyMissionsModule _dailyMissionsModule;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
        private OpenCardsPacksView _openCardsPacksView;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("Views Dependencies")]
        private RequestAdView _requestAdView;
        [SerializeField, Sirenix.OdinInspector.BoxGroup("UI")]
        private VerticalDraggableCamera _cameraDrag;

        /// <summary>
        /// Null whenever no screen exists. The Screen getter sets it and HideEnd clears it.
        /// </summary>
        private DailyMissionsScreen _screen;

        #region Properties

        /// <summary>
        /// Setup runs before any handler is attached. Handlers stored in _onShow and _onHide are
        /// then copied onto the new instance.
        /// </summary>
        public DailyMissionsScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    var prefab = Resources.Load<DailyMissionsScreen>("DailyMissionsScreen");

                    _screen = Instantiate<DailyMissionsScreen>(prefab, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }
                return _screen;
            }
        }

        /// <summary>
        /// Module <see cref="DailyMissions"/>.
        /// </summary>
        public DailyMissionsModule DailyMissionsModule
        {
            get
            {
                return _dailyMissionsModule;
            }
        }

        /// <summary>
        /// Taken from the request-ad view rather than held in a field of its own.
        /// </summary>
        public AdsModule AdsModule
        {
            get
            {
                return _requestAdView.AdsModule;
            }
        }

        public OpenCardsPacksView OpenCardsPacksView
        {
            get
            {
                return _openCardsPacksView;
            }
        }

        public RequestAdView RequestAdView
        {
            get
            {
                return _requestAdView;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Stored subscriber lists that outlive each screen instance.
        /// </summary>
        private event System.Action _onShow;
        private event System.Action _onHide;

        /// <summary>
        /// Both add and remove update the stored list and, if a screen exists, the live screen too.
        /// A handler added while the screen is open is therefore raised by the current screen and
        /// by later ones.
        /// </summary>
        public event System.Action OnShow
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

        public event System.Action OnHide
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

        #region Screens

        /// <summary>
        /// Reading Screen creates the screen if needed. The camera lock and ViewManager
        /// registration happen only when Show returns true; calling this while the screen is
        /// already open just returns it.
        /// </summary>
        public DailyMissionsScreen Show()
        {
            if (Screen.Show())
            {
                _cameraDrag.MovementLocked = true;
                ViewManager.Add(_screen, ViewManager.EScreen.daily_missions);
            }

            return _screen;
        }

        /// <summary>
        /// Called by the screen at the start of its hide, before the close animation.
        /// </summary>
        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Called by the screen when its close tween completes. Destroying it triggers the screen's
        /// OnDestroy cleanup. Setting the field to null makes the next Screen read create a new
        /// instance. The camera lock set in Show is released.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }

        #endregion
    }
}
