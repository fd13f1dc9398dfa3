/*
 * Sits between game code and an interchangeable ad provider. Game code subscribes to this
 * component's events and calls Init, ShowInterstitialAd and ShowRewardedAd, and each call or
 * property read is forwarded to the provider assigned in the inspector. Init hooks a private
 * handler onto each provider event of the enabled ad types, and each handler re-raises the
 * matching event here, so listeners never touch the provider directly. OnDestroy undoes those
 * subscriptions, tears the provider down and clears the static initialized flag that Init checks.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework.Ads
{
    public class AdsLocator : SerializedMonoBehaviour
    {
        /// <summary>
        /// Declared as an interface, so the concrete provider (for example AdsTestProvider or
        /// GoogleAdMobProvider) is picked and configured in the inspector, which relies on Odin
        /// serialization through SerializedMonoBehaviour. Every forwarding member dereferences it
        /// without a null check, so it must be assigned.
        /// </summary>
        [SerializeField]
        private IAdsProvider _provider;

        /// <summary>
        /// Static, so it is shared by all locators: once any instance has run Init, Init on another
        /// instance does nothing until OnDestroy resets the flag.
        /// </summary>
        private static bool _initialized;

        public static bool Initialized => _initialized;
        public bool IsRewardedAdReady => _provider.IsRewardedAdReady;
        public bool IsInterstitialAdReady => _provider.IsInterstitialAdReady;

        public string CurrentInterstitialAdKey { get { return _provider.CurrentInterstitialAdKey; } }
        public string CurrentRewardedAdKey { get { return _provider.CurrentRewardedAdKey; } }
        public AdReward CurrentAdReward { get { return _provider.CurrentAdReward; } }


        /// <summary>
        /// These mirror the provider's events one for one. They fire only after Init has wired the
        /// provider, and only for ad types the provider reports as active.
        /// </summary>
        public event Action OnInterstitialAdRequest;
        public event Action<string> OnInterstitialAdRequestFail;
        public event Action OnInterstitialAdIsReadyChange;
        public event Action OnInterstitialAdStart;
        public event Action OnInterstitialAdClose;

        public event Action OnRewardedAdRequest;
        public event Action<string> OnRewardedAdRequestFail;
        public event Action OnRewardedAdIsReadyChange;
        public event Action OnRewardedAdStart;
        public event Action OnRewardedAdComplete;
        public event Action<bool> OnRewardedAdClose;


        /// <summary>
        /// Unsubscribes using the same InterstitialAdsActive and RewardedAdsActive checks Init
        /// used, so each removal matches an earlier addition, then lets the provider release its
        /// own resources.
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

            // Cleared even when no provider is set, so a locator created later can run Init again.
            _initialized = false;
        }

        /// <summary>
        /// Each handler checks for subscribers before invoking, since invoking an event with no
        /// listeners would throw a NullReferenceException.
        /// </summary>
        void Provider_OnInterstitialAdRequest()
        {
            if (OnInterstitialAdRequest != null)
                OnInterstitialAdRequest.Invoke();
        }

        void Provider_OnInterstitialAdRequestFail(string errorMessage)
        {
            if (OnInterstitialAdRequestFail != null)
                OnInterstitialAdRequestFail.Invoke(errorMessage);
        }

        void Provider_OnInterstitialAdIsReadyChange()
        {
            if (OnInterstitialAdIsReadyChange != null)
                OnInterstitialAdIsReadyChange.Invoke();
        }

        void Provider_OnInterstitialAdStart()
        {
            if (OnInterstitialAdStart != null)
                OnInterstitialAdStart.Invoke();
        }

        void Provider_OnRewardedAdRequest()
        {
            if (OnRewardedAdRequest != null)
                OnRewardedAdRequest.Invoke();
        }

        void Provider_OnRewardedAdRequestFail(string errorMessage)
        {
            if (OnRewardedAdRequestFail != null)
                OnRewardedAdRequestFail.Invoke(errorMessage);
        }

        void Provider_OnInterstitialAdClose()
        {
            if (OnInterstitialAdClose != null)
                OnInterstitialAdClose.Invoke();
        }

        void Provider_OnRewardedAdIsReadyChange()
        {
            if (OnRewardedAdIsReadyChange != null)
                OnRewardedAdIsReadyChange.Invoke();
        }

        void Provider_OnRewardedAdStart()
        {
            if (OnRewardedAdStart != null)
                OnRewardedAdStart.Invoke();
        }

        void Provider_OnRewardedAdComplete()
        {
            if (OnRewardedAdComplete != null)
                OnRewardedAdComplete.Invoke();
        }

        void Provider_OnRewardedAdClose(bool rewarded)
        {
            if (OnRewardedAdClose != null)
                OnRewardedAdClose.Invoke(rewarded);
        }


        /// <summary>
        /// This method shoud be called ones per application launch.
        /// </summary>
        public void Init()
        {
            // Guarding on the static flag keeps a repeated Init from adding the handlers a second
            // time, which would make every event fire twice.
            if (!_initialized)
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

                // Handlers are attached before the provider is initialized, so an event the
                // provider raises during or right after its own Init is not missed.
                _provider.Init();
                _initialized = true;
            }
        }

        /// <summary>
        /// Show interstitial ad (if ready).
        /// </summary>
        public void ShowInterstitialAd(string adKey)
        {
            // The provider decides what happens when no ad is loaded; AdsTestProvider and
            // GoogleAdMobProvider queue the show and start a load.
            _provider.ShowInterstitialAd(adKey);
        }

        /// <summary>
        /// Show rewarded ad (if ready).
        /// </summary>
        public void ShowRewardedAd(string adKey, AdReward adReward = null)
        {
            // adReward is stored by the provider and exposed through CurrentAdReward while the ad
            // is in progress.
            _provider.ShowRewardedAd(adKey, adReward);
        }
    }
}
