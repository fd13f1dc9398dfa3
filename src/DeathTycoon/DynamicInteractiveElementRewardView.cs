/*
 * Owns the reward screen's lifecycle. It listens to the static
 * DynamicInteractiveElement.OnAdReward event and creates the screen from Resources on first use.
 * It locks vertical camera dragging while the screen is shown and destroys the screen once hidden,
 * so each reward gets a fresh screen. OnShow and OnHide subscribers are kept here and attached to
 * whichever screen currently exists.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Ads;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DynamicInteractiveElementRewardView : BetterBehaviour
    {
        [SerializeField, BoxGroup("Views Dependencies")]
        private RequestAdView _requestAdView = default;

        [SerializeField, BoxGroup("UI")]
        private VerticalDraggableCamera _cameraDrag = default;

        DynamicInteractiveElementRewardScreen _screen = default;

        #region UI EVENTS
        /// <summary>
        /// These stored handlers outlive each screen instance, and the Screen getter reattaches
        /// them to every newly created one.
        /// </summary>
        event Action _onShow;

        event Action _onHide;

        public event Action OnShow
        {
            add
            {
                _onShow += value;
                // The handler is also attached to a live screen at once, since the getter only
                // copies handlers at creation.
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

        private void OnDestroy()
        {
            // The event is static, so without this a destroyed view would stay subscribed.
            DynamicInteractiveElement.OnAdReward -= DynamicInteractiveElement_OnAdReward;
        }
        #endregion UI EVENTS

        #region PROPERTIES
        public DynamicInteractiveElementRewardScreen Screen
        {
            get
            {
                if (_screen == null)
                {
                    // The prefab is looked up by this name in a Resources folder, then
                    // instantiated under this transform and given this view as its context before
                    // use.
                    var screenPrefab = Resources.Load<DynamicInteractiveElementRewardScreen>("DynamicInteractiveElementRewardScreen");
                    _screen = Instantiate(screenPrefab, Transform);
                    _screen.Setup(this);

                    // Adding the stored delegates, even when null, copies every current subscriber
                    // onto the new screen.
                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        public AdsModule AdsModule => _requestAdView.AdsModule;

        public RequestAdView RequestAdView => _requestAdView;
        #endregion PROPERTIES

        #region UNITY FUNCTIONS
        public void Start()
        {
            DynamicInteractiveElement.OnAdReward += DynamicInteractiveElement_OnAdReward;
        }
        #endregion UNITY FUNCTIONS

        #region EVENTS
        private void DynamicInteractiveElement_OnAdReward(DynamicInteractiveElement dynamicInteractiveElement, Action<bool> onEnd)
        {
            Show(dynamicInteractiveElement, onEnd);
        }
        #endregion EVENTS

        #region UI FUNCTIONS
        public DynamicInteractiveElementRewardScreen Show(DynamicInteractiveElement dynamicInteractiveElement, Action<bool> onEnd)
        {
            // Locking and registration happen only when the screen was hidden before this call; a
            // repeat call just returns the screen already shown.
            if (Screen.Show(dynamicInteractiveElement, onEnd))
            {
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
            Destroy(_screen.gameObject);
            // Clearing the field makes the next Screen access build a new instance.
            _screen = null;

            _cameraDrag.MovementLocked = false;
        }
        #endregion UI FUNCTIONS
    }
}
