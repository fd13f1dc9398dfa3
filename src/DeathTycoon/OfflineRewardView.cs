/*
 * Owns the offline reward popup. It listens for offline earnings from the generators module, loads
 * the screen prefab on demand, and exposes the modules and views the screen needs. A successful
 * Show locks camera dragging and registers the screen with ViewManager. The screen calls HideStart
 * as its exit begins and HideEnd when it ends; these unregister the screen, destroy it and unlock
 * the camera. OnShow and OnHide listeners are stored here, so they carry over to every new screen
 * instance.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using MEC;
using com.RalleVel.GameFramework.Ads;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
    public class OfflineRewardView : BetterBehaviour
    {
        #region Constants

        public const float WAITING_FOR_ADS_TIMEOUT = 7;

        #endregion

        #region Variables

#pragma warning disable 0649

        [SerializeField][BoxGroup("Modules Dependencies")] private GeneratorsModule _generatorsModule;

        [SerializeField][BoxGroup("Views Dependencies")] private RequestAdView _requestAdView;
        [SerializeField][BoxGroup("Views Dependencies")] private EconomyView _economyView;

        [SerializeField][BoxGroup("UI")] private VerticalDraggableCamera _cameraDrag;

        #endregion

#pragma warning restore 0649

        #region Variables

        private OfflineRewardScreen _screen;

        private CoroutineHandle _timeoutCoroutine;

        #endregion

        #region Properties

        public OfflineRewardScreen Screen
        {
            get
            {
                // After HideEnd clears the field, the next access loads a fresh screen under this
                // object. Setup(this) runs before any Show, and the stored listeners are attached.
                if (_screen == null)
                {
                    OfflineRewardScreen resource = Resources.Load<OfflineRewardScreen>("OfflineRewardScreen");
                    _screen = Instantiate(resource, Transform);
                    _screen.Setup(this);

                    _screen.OnShow += _onShow;
                    _screen.OnHide += _onHide;
                }

                return _screen;
            }
        }

        public GeneratorsModule GeneratorsModule
        {
            get
            {
                return _generatorsModule;
            }
        }

        public AdsModule AdsModule
        {
            get
            {
                // The ads module is taken from the request ad view rather than from its own
                // serialized field.
                return _requestAdView.AdsModule;
            }
        }

        public RequestAdView RequestAdView
        {
            get
            {
                return _requestAdView;
            }
        }

        public EconomyView EconomyView
        {
            get
            {
                return _economyView;
            }
        }

        #endregion

        #region Events & Callbacks

        /// <summary>
        /// These hold listeners across screen lifetimes. The public accessors add to them and also
        /// to the live screen, if one exists.
        /// </summary>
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

        private void OnDestroy()
        {
            if (_generatorsModule != null)
            {
                _generatorsModule.Offline.OnOfflineRewardEarn -= OfflineController_OnOfflineRewardEarn;
            }
        }

        public void Start()
        {
            _generatorsModule.Offline.OnOfflineRewardEarn += OfflineController_OnOfflineRewardEarn;
        }

        private void OfflineController_OnOfflineRewardEarn(double offlineTime, double offlineReward)
        {
            // Each earnings report goes to Show with its time and reward; if the screen is already
            // visible, the call does nothing.
            Show(offlineTime, offlineReward);
        }

        #endregion

        #region Methods

        public OfflineRewardScreen Show()
        {
            // The camera lock and registration happen only when the screen was newly shown, so a
            // repeat call doesn't add it to ViewManager twice.
            if (Screen.Show())
            {
                _cameraDrag.MovementLocked = true;
                ViewManager.Add(_screen);
            }

            return _screen;
        }

        public OfflineRewardScreen Show(double offlineTime, double offlineReward)
        {
            if (Screen.Show(offlineTime, offlineReward))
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
            // Clearing the reference makes the Screen property create a new instance on its next
            // access.
            Destroy(_screen.gameObject);
            _screen = null;
            _cameraDrag.MovementLocked = false;
        }

        #endregion
    }
}
