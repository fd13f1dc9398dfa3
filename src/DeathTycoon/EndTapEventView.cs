/*
 * Owns the lifetime of the tap-event end screen. It loads the screen prefab from Resources on
 * first use, instantiates it under its own transform and hands the screen itself as context. Show
 * registers the screen with ViewManager only when it actually became visible, and HideStart
 * removes it. HideEnd destroys it and clears the reference so the next Show builds a fresh
 * instance, while listeners kept in private delegates carry over to that instance.
 */
using com.RalleVel.GameFramework.Ads;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class EndTapEventView : BetterBehaviour
    {
        [SerializeField]
        [BoxGroup("Views Dependencies", true, false, 0)]
        private TapEventsView _tapEventsView;

        [SerializeField]
        [BoxGroup("Views Dependencies", true, false, 0)]
        private RequestAdView _requestAdView;

        [SerializeField]
        [BoxGroup("Views Dependencies", true, false, 0)]
        private EconomyView _economyView;

        [SerializeField]
        [BoxGroup("UI", true, false, 0)]
        private VerticalDraggableCamera _cameraDrag;

        private EndTapEventScreen _screen;
        private event Action _onShow;
        private event Action _onHide;

        /// <summary>
        /// Adding stores the handler and also attaches it to a live screen. A screen created later
        /// receives the whole stored delegate in Screen, so listeners added before or during a
        /// screen's life both fire.
        /// </summary>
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

        /// <summary>
        /// Lazy: creates the screen only when _screen is null, which is the state after
        /// construction and after each HideEnd.
        /// </summary>
        private EndTapEventScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    EndTapEventScreen screen = Resources.Load<EndTapEventScreen>("EndTapEventScreen");
                    _screen = Instantiate(screen, Transform);
                    _screen.Setup(this);
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }
                return _screen;
            }
        }

        public AdsModule AdsModule
        {
            get { return _requestAdView.AdsModule; }
        }

        public TapEventsView TapEventsView
        {
            get { return _tapEventsView; }
        }

        public RequestAdView RequestAdView
        {
            get { return _requestAdView; }
        }
        public EconomyView EconomyView => _economyView;

        public TapEventsModule TapEventsModule
        {
            get { return _tapEventsView.TapEventsModule; }
        }

        public VerticalDraggableCamera CameraDrag => _cameraDrag;

        /// <summary>
        /// Screen.Show returns false if already visible, so repeated calls don't add the screen to
        /// ViewManager twice; the instance is returned either way.
        /// </summary>
        public EndTapEventScreen Show(TapEvent tapEvent)
        {
            if (Screen.Show(tapEvent))
            {
                ViewManager.Add(_screen);
            }
            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Destroying and then nulling forces the next Screen access to load a new instance with
        /// fresh handlers.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;
        }
    }
}
