/*
 * Owns a RequestAdScreen that is loaded from Resources and created on first use, and locks camera
 * dragging while the screen is up. Show locks the camera only when the screen's Show returns true.
 * HideEnd destroys the screen, clears the reference and unlocks the camera, so the next access
 * creates a fresh instance. OnShow and OnHide subscribers are kept here and attached to each new
 * screen.
 */
using com.RalleVel.GameFramework.Ads;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class RequestAdView : BetterBehaviour
    {
        [SerializeField, BoxGroup("Modules Dependencies")] private AdsModule _adsModule = null;
        [SerializeField, BoxGroup("UI")] private VerticalDraggableCamera _cameraDrag = null;

        private RequestAdScreen _screen = null;
        /// <summary>
        /// Creates the screen under this object on first access after start or after HideEnd, and
        /// attaches the stored subscribers to it.
        /// </summary>
        public RequestAdScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    RequestAdScreen screen = Resources.Load<RequestAdScreen>("RequestAdScreen");
                    _screen = Instantiate(screen, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }
        public AdsModule AdsModule { get { return _adsModule; } }

        private event Action _onShow;
        private event Action _onHide;

        /// <summary>
        /// Subscribers are kept in the private event so later screens receive them, and they are
        /// also attached to the current screen if one exists.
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

        public RequestAdScreen Show()
        {
            if (Screen.Show())
            {
                _cameraDrag.MovementLocked = true;
            }

            // Returns the instance created by the Screen getter above.
            return _screen;
        }

        public void HideStart()
        { }

        public void HideEnd()
        {
            // Called by the screen at the end of its hide; the next Show builds a new instance.
            Destroy(_screen.gameObject);
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }
    }
}
