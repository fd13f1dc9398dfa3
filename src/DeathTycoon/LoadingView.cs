/*
 * Builds the loading screen on demand, forwards its show and hide events to this view's
 * subscribers, and locks camera movement while it is shown. Show creates the screen through Screen
 * on first use. HideEnd destroys it, so the next Show builds a fresh one.
 */
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class LoadingView : BetterBehaviour
    {
        [SerializeField] private VerticalDraggableCamera _cameraDrag;

        private LoadingScreen _screen;

        /// <summary>
        /// On first access the "LoadingScreen" prefab is instantiated under Transform and given
        /// this view. The handlers already collected in _onShow and _onHide are attached to the new
        /// instance.
        /// </summary>
        public LoadingScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    var asset = Resources.Load<LoadingScreen>("LoadingScreen");
                    _screen = Instantiate(asset, Transform);
                    _screen.Setup(this);
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        private event Action _onShow;
        private event Action _onHide;

        public event Action OnShow
        {
            // Handlers are stored in _onShow so that a later screen instance receives them. They
            // are also attached directly when a screen already exists, because that instance only
            // got the handlers present when it was created.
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

        public LoadingScreen Show()
        {
            if (Screen.Show())
            {
                _cameraDrag.MovementLocked = true;
            }

            return _screen;
        }
        public void HideStart() {}
        public void HideEnd()
        {
            // Clearing _screen makes the next Screen access rebuild the instance and reattach the
            // stored handlers.
            Destroy(_screen.gameObject);
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }
    }
}
