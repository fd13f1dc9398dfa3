/*
 * Puts one serialized IAdsProvider behind a global singleton. Readiness flags, current ad keys and
 * the current reward are read from the provider on every access. Each provider event is re-raised
 * through a public event of the same name. Initialize subscribes the forwarding handlers only for
 * the ad kinds the provider reports active, and then initializes the provider once. Show calls go
 * straight to the provider. OnDestroy detaches the handlers it lists and destroys the provider, so
 * listeners get forwarded events only between Initialize and destruction.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel
{
    /// <summary>
    /// Locates the active ads provider
    /// </summary>
    public class AdsLocator : SerializedGlobalSingleton<AdsLocator>
    {
        /// <summary>
        /// Assigned through serialization in the inspector. The properties, Initialize and the Show
        /// methods use it without a null check, so it must be set before any of them is called.
        /// </summary>
        [SerializeField, ShowInInspector]
        private IAdsProvider _provider;
        /// <summary>
        /// Guards Initialize so that subscribing and provider initialization happen at most once.
        /// Nothing here sets it back to false.
        /// </summary>
        private bool _initialized;
        public bool Initialized => _initialized;
        /// <summary>
        /// These pass-through properties read the provider on each access, so they reflect its
        /// current state rather than a cached copy.
        /// </summary>
        public bool IsRewardedAdReady => _provider.IsRewardedAdReady;
        public bool IsInterstitialAdReady => _provider.IsInterstitialAdReady;
        public string CurrentInterstitialAdKey => _provider.CurrentInterstitialAdKey;
        public string CurrentRewardedAdKey => _provider.CurrentRewardedAdKey;
        public AdReward CurrentAdReward => _provider.CurrentAdReward;

        ///<summmary>
        /// Retrieve OnInterstitialAdRequest event info.
        ///</summmary>
        public event Action OnInterstitialAdRequest;

        ///<summmary>
        /// Retrieve OnInterstitialAdRequestFail event info.
        ///</summmary>
        public event Action<string> OnInterstitialAdRequestFail;

        ///<summmary>
        /// Retrieve OnInterstitialAdIsReadyChange event info.
        ///</summmary>
        public event Action OnInterstitialAdIsReadyChange;

        ///<summmary>
        /// Retrieve OnInterstitialAdStart event info.
        ///</summmary>
        public event Action OnInterstitialAdStart;

        ///<summmary>
        /// Retrieve OnInterstitialAdClose event info.
        ///</summmary>
        public event Action OnInterstitialAdClose;

        ///<summmary>
        /// Retrieve OnRewardedAdRequest event info.
        ///</summmary>
        public event Action OnRewardedAdRequest;

        ///<summmary>
        /// Retrieve OnRewardedAdRequestFail event info.
        ///</summmary>
        public event Action<string> OnRewardedAdRequestFail;

        ///<summmary>
        /// Retrieve OnRewardedAdIsReadyChange event info.
        ///</summmary>
        public event Action OnRewardedAdIsReadyChange;

        ///<summmary>
        /// Retrieve OnRewardedAdStart event info.
        ///</summmary>
        public event Action OnRewardedAdStart;

        ///<summmary>
        /// Retrieve OnRewardedAdComplete event info.
        ///</summmary>
        public event Action OnRewardedAdComplete;

        ///<summmary>
        /// Retrieve OnRewardedAdClose event info.
        ///</summmary>
        public event Action<bool> OnRewardedAdClose;

        /// <summary>
        /// Runs only when a provider is assigned. It checks the same InterstitialAdsActive and
        /// RewardedAdsActive flags Initialize used when subscribing, removes those handlers, and
        /// then destroys the provider together with the locator.
        /// </summary>
        private void OnDestroy()
        {
            if (_provider != null)
            {
                if (_provider.InterstitialAdsActive)
                {
                    _provider.OnInterstitialAdIsReadyChange -= Provider_OnInterstitialAdIsReadyChange;
                    _provider.OnInterstitialAdStart -= Provider_OnInterstitialAdStart;
                    _provider.OnInterstitialAdClose -= Provider_OnInterstitialAdClose;
                    _provider.OnInterstitialAdRequestFail -= Provider_OnInterstitialAdRequestFail;
                }

                if (_provider.RewardedAdsActive)
                {
                    _provider.OnRewardedAdIsReadyChange -= Provider_OnRewardedAdIsReadyChange;
                    _provider.OnRewardedAdStart -= Provider_OnRewardedAdStart;
                    _provider.OnRewardedAdComplete -= Provider_OnRewardedAdComplete;
                    _provider.OnRewardedAdClose -= Provider_OnRewardedAdClose;
                    _provider.OnRewardedAdRequestFail -= Provider_OnRewardedAdRequestFail;
                }

                _provider.Destroy();
            }
        }

        /// <summary>
        /// Each Provider_ handler re-raises the matching public event. The ?. operator means
        /// nothing happens when no listener is attached.
        /// </summary>
        private void Provider_OnInterstitialAdRequest()
        {
            OnInterstitialAdRequest?.Invoke();
        }

        private void Provider_OnInterstitialAdRequestFail(string errorMessage)
        {
            OnInterstitialAdRequestFail?.Invoke(errorMessage);
        }

        private void Provider_OnInterstitialAdIsReadyChange() 
        { 
            OnInterstitialAdIsReadyChange?.Invoke();
        }

        private void Provider_OnInterstitialAdStart()
        {
            OnInterstitialAdStart?.Invoke();
        }

        private void Provider_OnRewardedAdRequest()
        {
            OnRewardedAdRequest?.Invoke();
        }

        private void Provider_OnRewardedAdRequestFail(string errorMessage)
        {
            OnRewardedAdRequestFail?.Invoke(errorMessage);
        }

        private void Provider_OnInterstitialAdClose()
        {
            OnInterstitialAdClose?.Invoke();
        }

        private void Provider_OnRewardedAdIsReadyChange()
        {
            OnRewardedAdIsReadyChange?.Invoke();
        }

        private void Provider_OnRewardedAdStart()
        {
            OnRewardedAdStart?.Invoke();
        }

        private void Provider_OnRewardedAdComplete()
        {
            OnRewardedAdComplete?.Invoke();
        }

        /// <summary>
        /// The rewarded flag is passed on unchanged, so listeners can tell a close that earned the
        /// reward from one that did not.
        /// </summary>
        private void Provider_OnRewardedAdClose(bool rewarded)
        {
            OnRewardedAdClose?.Invoke(rewarded);
        }

        /// <summary>
        /// Handlers are attached before _provider.Initialize, so events the provider raises while
        /// initializing are already forwarded. An ad kind reported inactive gets no subscription,
        /// and its events never reach this locator's listeners.
        /// </summary>
        public void Initialize()
        {
            if (!Initialized)
            {
                if (_provider.InterstitialAdsActive)
                {
                    _provider.OnInterstitialAdRequest += Provider_OnInterstitialAdRequest;
                    _provider.OnInterstitialAdRequestFail += Provider_OnInterstitialAdRequestFail;
                    _provider.OnInterstitialAdIsReadyChange += Provider_OnInterstitialAdIsReadyChange;
                    _provider.OnInterstitialAdStart += Provider_OnInterstitialAdStart;
                    _provider.OnInterstitialAdClose += Provider_OnInterstitialAdClose;
                }

                if (_provider.RewardedAdsActive)
                {
                    _provider.OnRewardedAdRequest += Provider_OnRewardedAdRequest;
                    _provider.OnRewardedAdRequestFail += Provider_OnRewardedAdRequestFail;
                    _provider.OnRewardedAdIsReadyChange += Provider_OnRewardedAdIsReadyChange;
                    _provider.OnRewardedAdStart += Provider_OnRewardedAdStart;
                    _provider.OnRewardedAdComplete += Provider_OnRewardedAdComplete;
                    _provider.OnRewardedAdClose += Provider_OnRewardedAdClose;
                }
                
                _provider.Initialize();
                // Set only after the provider's Initialize returns without throwing.
                _initialized = true;
            }
        }

        public void ShowInterstitialAd(string adKey)
        {
            _provider.ShowInterstitialAd(adKey);
        }

        /// <summary>
        /// adReward defaults to null, and the provider receives whatever is passed, including null.
        /// </summary>
        public void ShowRewardedAd(string adKey, AdReward adReward = null)
        {
            _provider.ShowRewardedAd(adKey, adReward);
        }
    }
}
