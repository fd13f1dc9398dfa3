/*
 * Creates and tears down the play screen for a tap event, picking the prefab by the event model's
 * key. The first Show loads PlayTapEventScreens/<key> from Resources (key K loads
 * PlayTapEventScreens/K), instantiates it under this transform and gives it this view as context.
 * Later calls reuse that instance until HideEnd destroys it, and show/hide listeners are stored
 * here and re-attached to each new screen.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PlayTapEventView : BetterBehaviour
    {
        [SerializeField]
        [BoxGroup("Views Dependencies", true, false, 0)]
        private TapEventsView _tapEventsView;

        private PlayTapEventScreen _screen;

        private event Action _onShow;
        private event Action _onHide;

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

        public TapEventsView TapEventsView
        {
            get { return _tapEventsView; }
        }

        public TapEventsModule TapEventsModule
        {
            get { return _tapEventsView.TapEventsModule; }
        }

        /// <summary>
        /// The model only matters when no screen exists; an existing screen is returned unchanged.
        /// </summary>
        private PlayTapEventScreen GetScreen(TapEventModel tapEventModel)
        {
            if (_screen == null)
            {
                PlayTapEventScreen screen = Resources.Load<PlayTapEventScreen>($"PlayTapEventScreens/{tapEventModel.Key}");
                _screen = Instantiate(screen, Transform);
                _screen.Setup(this);
                _screen.OnShow += _onShow;
                _screen.OnHide += _onHide;
            }
            return _screen;
        }

        /// <summary>
        /// Registers with ViewManager, passing the model's Screen value, only when Show reports
        /// that the screen just became visible.
        /// </summary>
        public PlayTapEventScreen Show(TapEvent tapEvent)
        {
            if (GetScreen(tapEvent.Model).Show(tapEvent))
            {
                ViewManager.Add(_screen, tapEvent.Model.Screen);
            }
            return _screen;
        }

        public void HideStart()
        {
            ViewManager.Remove(_screen);
        }

        /// <summary>
        /// Nulling the reference lets the next GetScreen load the prefab for whichever event comes
        /// next.
        /// </summary>
        public void HideEnd()
        {
            Destroy(_screen.gameObject);
            _screen = null;
        }
    }
}
