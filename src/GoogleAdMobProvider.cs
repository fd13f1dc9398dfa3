/*
 * Puts the Google Mobile Ads SDK behind IAdsProvider. Initialize starts the SDK with the
 * platform's app id, creates an interstitial object, takes the shared rewarded video instance,
 * hooks the SDK callbacks and starts preloading a rewarded ad. A show call either shows a loaded
 * ad at once or sets a show-waiting flag and starts a load; the SDK's loaded callback consumes
 * that flag and shows the ad, and a timer reports failure if the wait exceeds _loadAdTimeout.
 * Rewarded completion is tracked in _rewarded and passed out on close, after which the next
 * rewarded ad is preloaded. Destroy detaches every handler that Initialize attached.
 */
using UnityEngine;
using System;
using MEC;
using GoogleMobileAds.Api;
using Sirenix.OdinInspector;

namespace com.RalleVel
{
    [Serializable]
        public class GoogleAdMobProvider : IAdsProvider
        {
            #region Serielized Variables
            [SerializeField, HorizontalGroup] private bool _interstitialAdsActive = true;

            [SerializeField, HorizontalGroup] private bool _rewardedAdsActive = true;

            /// <summary>
            /// Ids are picked at runtime: iOS builds use the iOS fields, and every other platform
            /// uses the Android ones.
            /// </summary>
            [SerializeField, BoxGroup("Android Settings")] private string _androidAppId = string.Empty;

            [SerializeField, BoxGroup("Android Settings")] [ShowIf("_interstitialAdsActive")] private string _androidInterstitialAdId = "ca-app-pub-3940256099942544/1033173712";

            [SerializeField, BoxGroup("Android Settings")] [ShowIf("_rewardedAdsActive")] private string _androidRewardedAdId = "ca-app-pub-3940256099942544/5224354917";

            [SerializeField, BoxGroup("iOS Settings")] private string _iosAppId = string.Empty;

            [SerializeField, BoxGroup("iOS Settings")] [ShowIf("_interstitialAdsActive")] private string _iosInterstitialAdId = "ca-app-pub-3940256099942544/4411468910";

            [SerializeField, BoxGroup("iOS Settings")] [ShowIf("_rewardedAdsActive")] private string _iosRewardedAdId = "ca-app-pub-3940256099942544/1712485313";

            /// <summary>
            /// Applies only to loads started while a show is waiting, so background preloads have
            /// no timeout. Zero or less disables it.
            /// </summary>
            [SerializeField] private float _loadAdTimeout = 3f;

            /// <summary>
            /// Delay before a failed rewarded load is retried. Failed interstitial loads are not
            /// retried here.
            /// </summary>
            [SerializeField] private float _adLoadRetryTime = 5f;
            #endregion

            #region Private Fields
            private const string PRELOADED_AD_KEY = "cachedAd";

            /// <summary>
            /// Created in Initialize only when interstitials are active, so it stays null
            /// otherwise. ShowInterstitialAd checks _interstitialAdsActive before touching it.
            /// </summary>
            private InterstitialAd _interstitialAd;

            /// <summary>
            /// Assigned from RewardBasedVideoAd.Instance, so the handlers attached to it stay on
            /// that shared object until Destroy removes them.
            /// </summary>
            private RewardBasedVideoAd _rewardedAd;

            /// <summary>
            /// Blocks overlapping LoadAd calls. Only the SDK's loaded or failed callback clears it,
            /// not the timeout, so a timed-out load still blocks new loads until the SDK answers.
            /// </summary>
            private bool _interstitialAdIsLoading;

            private bool _rewardedAdIsLoading;

            private bool _showInterstitialAdOnReady;

            private bool _showRewardedAdOnReady;

            private bool _rewarded;

            private string _currentInterstitialAdKey;

            private string _currentRewardedAdKey;

            private AdReward _currentAdReward;
            #endregion


            #region Activation Buttons
            /// <summary>
            /// Inspector button that sets both Android ad id fields back to their declared initial
            /// values.
            /// </summary>
            [Button(ButtonSizes.Small), BoxGroup("Android Settings")]
            private void SetAndroidDebugIds()
            {

                _androidInterstitialAdId = "ca-app-pub-3940256099942544/1033173712";
                _androidRewardedAdId = "ca-app-pub-3940256099942544/5224354917";
            }
            /// <summary>
            /// Inspector button that sets both iOS ad id fields back to their declared initial
            /// values.
            /// </summary>
            [Button(ButtonSizes.Small), BoxGroup("iOS Settings")]
            private void SetIosDebugIds()
            {

                _iosInterstitialAdId = "ca-app-pub-3940256099942544/4411468910";
                _iosRewardedAdId = "ca-app-pub-3940256099942544/1712485313";
            }

            #endregion
            #region Events
            //Inisterstitial Ad
            public event Action OnInterstitialAdRequest;
            public event Action<string> OnInterstitialAdRequestFail;
            public event Action OnInterstitialAdIsReadyChange;
            public event Action OnInterstitialAdStart;
            public event Action OnInterstitialAdClose;
            //Rewarded Ad
            public event Action OnRewardedAdRequest;
            public event Action<string> OnRewardedAdRequestFail;
            public event Action OnRewardedAdIsReadyChange;
            public event Action OnRewardedAdStart;
            public event Action OnRewardedAdComplete;
            public event Action<bool> OnRewardedAdClose;

            #endregion

            #region Public Properties
            public bool InterstitialAdsActive => _interstitialAdsActive;

            public bool RewardedAdsActive => _rewardedAdsActive;

            /// <summary>
            /// Readiness is read from the SDK's IsLoaded and not stored. For this reason the
            /// ready-change event is raised by hand on load, on opening and after Show.
            /// </summary>
            public bool IsInterstitialAdReady => _interstitialAd != null && _interstitialAd.IsLoaded();

            public bool IsRewardedAdReady => _rewardedAd != null && _rewardedAd.IsLoaded();

            public string CurrentInterstitialAdKey => _currentInterstitialAdKey;

            public string CurrentRewardedAdKey => _currentRewardedAdKey;

            public AdReward CurrentAdReward => _currentAdReward;
            #endregion

        /// <summary>
        /// Destroy IAdsProvider()
        /// </summary>
        public void Destroy()
        {
            // These null checks cover ad types that were inactive at Initialize, and a Destroy
            // that runs before Initialize.
            if (_interstitialAd != null)
            {
                _interstitialAd.OnAdLoaded -= InterstitialAd_OnAdLoaded;
                _interstitialAd.OnAdFailedToLoad -= InterstitialAd_OnAdFailedToLoad;
                _interstitialAd.OnAdOpening -= InterstitialAd_OnAdOpening;
                _interstitialAd.OnAdClosed -= InterstitialAd_OnAdClosed;
            }
            
            if (_rewardedAd != null)
            {
                _rewardedAd.OnAdLoaded -= RewardedAd_OnAdLoaded;
                _rewardedAd.OnAdFailedToLoad -= RewardedAd_OnAdFailedToLoad;
                _rewardedAd.OnAdOpening -= RewardedAd_OnAdOpening;
                _rewardedAd.OnAdClosed -= RewardedAd_OnAdClosed;
                _rewardedAd.OnAdRewarded -= RewardedAd_OnAdRewarded;
            }
        }

        #region Private Methods
        /// <summary>
        /// Shared by the timeout and the SDK's load-failure callback. It cancels a waiting show,
        /// logs and reports the message, and clears the key so the next load falls back to
        /// PRELOADED_AD_KEY.
        /// </summary>
        private void InterstitialAdFail(string message)
        {
            _showInterstitialAdOnReady = false;

            Debug.LogWarning(message);

            if (OnInterstitialAdRequestFail != null)
                OnInterstitialAdRequestFail(message);

            _currentInterstitialAdKey = string.Empty;
        }

        /// <summary>
        /// Also drops the reward passed to ShowRewardedAd, because the waiting show has been
        /// cancelled.
        /// </summary>
        private void RewardAdFail(string message)
        {
            _showRewardedAdOnReady = false;

            Debug.LogWarning(message);

            if (OnRewardedAdRequestFail != null)
                OnRewardedAdRequestFail(message);

            _currentRewardedAdKey = string.Empty;
            _currentAdReward = null;
        }

        private void LoadInterstitialAd()
        {
            // Example: two ShowInterstitialAd calls made before the SDK answers issue only one
            // LoadAd; the second call only sets the show-waiting flag again.
            if (!_interstitialAdIsLoading)
            {
                _interstitialAdIsLoading = true;

                if (string.IsNullOrEmpty(_currentInterstitialAdKey))
                    _currentInterstitialAdKey = PRELOADED_AD_KEY;

                AdRequest request = new AdRequest.Builder().Build();
                // The InterstitialAd was built with its ad id, so LoadAd here takes only the
                // request, unlike the rewarded call.
                _interstitialAd.LoadAd(request);

                // The timer checks the loading flag, so if the SDK answers within _loadAdTimeout
                // (for example after 2 s against a 3 s timeout) the timer does nothing.
                if (_showInterstitialAdOnReady && _loadAdTimeout > 0)
                {
                    Timing.CallDelayed(_loadAdTimeout, () =>
                    {
                        if (_interstitialAdIsLoading)
                        {
                            InterstitialAdFail("Internal timeout: Ad loaded too late");
                        }
                    });
                }
            }
        }

        private void LoadRewardedAd()
        {
            if (!_rewardedAdIsLoading)
            {
                _rewardedAdIsLoading = true;

                if (string.IsNullOrEmpty(_currentRewardedAdKey))
                    _currentRewardedAdKey = PRELOADED_AD_KEY;

                AdRequest request = new AdRequest.Builder().Build();
                // The rewarded id matching the running platform is passed.
                _rewardedAd.LoadAd(request, Application.platform == RuntimePlatform.IPhonePlayer ? _iosRewardedAdId : _androidRewardedAdId);

                if (_showRewardedAdOnReady && _loadAdTimeout > 0)
                {
                    Timing.CallDelayed(_loadAdTimeout, () =>
                    {
                        if (_rewardedAdIsLoading)
                        {
                            RewardAdFail("Internal timeout: Ad loaded too late");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Clears the loading flag first so that a later LoadInterstitialAd is not ignored, then
        /// shows the ad at once if a show was waiting.
        /// </summary>
        private void InterstitialAd_OnAdLoaded(object sender, EventArgs e)
        {
            _interstitialAdIsLoading = false;

            if (OnInterstitialAdIsReadyChange != null)
                OnInterstitialAdIsReadyChange();

            if (_showInterstitialAdOnReady)
            {
                _showInterstitialAdOnReady = false;

                _interstitialAd.Show();
            }
        }

        private void InterstitialAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _interstitialAdIsLoading = false;

            InterstitialAdFail(e.Message);
        }

        private void InterstitialAd_OnAdOpening(object sender, EventArgs e)
        {
            if (OnInterstitialAdIsReadyChange != null)
                OnInterstitialAdIsReadyChange();

            if (OnInterstitialAdStart != null)
                OnInterstitialAdStart();
        }

        private void InterstitialAd_OnAdClosed(object sender, EventArgs e)
        {
            if (OnInterstitialAdClose != null)
                OnInterstitialAdClose();

            _currentInterstitialAdKey = string.Empty;
        }



        private void RewardedAd_OnAdLoaded(object sender, EventArgs e)
        {
            _rewardedAdIsLoading = false;

            if (OnRewardedAdIsReadyChange != null)
                OnRewardedAdIsReadyChange();

            if (_showRewardedAdOnReady)
            {
                _showRewardedAdOnReady = false;

                _rewardedAd.Show();
            }
        }

        private void RewardedAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _rewardedAdIsLoading = false;

            // A failure is reported to listeners only when a show was waiting; a background
            // preload just logs it. In both cases a retry is scheduled after _adLoadRetryTime.
            if (_showRewardedAdOnReady)
                RewardAdFail(e.Message);
            else
                Debug.LogWarning(e.Message);

            Timing.CallDelayed(_adLoadRetryTime, LoadRewardedAd);
        }

        private void RewardedAd_OnAdOpening(object sender, EventArgs e)
        {
            if (OnRewardedAdIsReadyChange != null)
                OnRewardedAdIsReadyChange();

            if (OnRewardedAdStart != null)
                OnRewardedAdStart();
        }

        /// <summary>
        /// Sets the completion flag that RewardedAd_OnAdClosed passes on to OnRewardedAdClose.
        /// </summary>
        private void RewardedAd_OnAdRewarded(object sender, Reward e)
        {
            _rewarded = true;

            if (OnRewardedAdComplete != null)
                OnRewardedAdComplete();
        }

        /// <summary>
        /// Reports the close with the completion flag, resets the reward state, and starts the next
        /// rewarded preload so a later show can find an ad already loaded.
        /// </summary>
        private void RewardedAd_OnAdClosed(object sender, EventArgs e)
        {
            if (OnRewardedAdClose != null)
                OnRewardedAdClose(_rewarded);

            _rewarded = false;
            _currentAdReward = null;

            _currentRewardedAdKey = PRELOADED_AD_KEY;
            LoadRewardedAd();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// MobileAds is initialised with the app id of the running platform. Events are attached once per
        /// call, so calling this twice would raise every callback twice.
        /// </summary>
        public void Initialize()
        {
            MobileAds.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? _iosAppId : _androidAppId);

            if (_interstitialAdsActive)
            {
                // The interstitial is only constructed here; its first load starts on the first
                // ShowInterstitialAd.
                _interstitialAd = new InterstitialAd(Application.platform == RuntimePlatform.IPhonePlayer ? _iosInterstitialAdId : _androidInterstitialAdId);

                _interstitialAd.OnAdLoaded += InterstitialAd_OnAdLoaded;
                _interstitialAd.OnAdFailedToLoad += InterstitialAd_OnAdFailedToLoad;
                _interstitialAd.OnAdOpening += InterstitialAd_OnAdOpening;
                _interstitialAd.OnAdClosed += InterstitialAd_OnAdClosed;
            }
            
            if (_rewardedAdsActive)
            {
                _rewardedAd = RewardBasedVideoAd.Instance;

                _rewardedAd.OnAdLoaded += RewardedAd_OnAdLoaded;
                _rewardedAd.OnAdFailedToLoad += RewardedAd_OnAdFailedToLoad;
                _rewardedAd.OnAdOpening += RewardedAd_OnAdOpening;
                _rewardedAd.OnAdClosed += RewardedAd_OnAdClosed;
                _rewardedAd.OnAdRewarded += RewardedAd_OnAdRewarded;

                // This preload runs with no show waiting, so no timeout applies, and failures are
                // only logged and retried.
                _currentRewardedAdKey = PRELOADED_AD_KEY;
                LoadRewardedAd();
            }
        }

        public void ShowInterstitialAd(string adKey)
        {
            // When the ad type is inactive the call does nothing and raises no events, so the null
            // interstitial object is never used.
            if (_interstitialAdsActive)
            {
                _currentInterstitialAdKey = adKey;

                if (OnInterstitialAdRequest != null)
                    OnInterstitialAdRequest();

                // Requires Initialize to have run. A loaded ad is shown immediately and listeners
                // are told readiness changed; otherwise a load starts and the SDK's loaded
                // callback shows the ad.
                if (_interstitialAd.IsLoaded())
                {
                    _interstitialAd.Show();

                    if (OnInterstitialAdIsReadyChange != null)
                        OnInterstitialAdIsReadyChange();
                }
                else
                {
                    _showInterstitialAdOnReady = true;
                    LoadInterstitialAd();
                }
            }
        }

        /// <summary>
        /// Readiness listeners are notified only from the SDK's opening callback on this path.
        /// _rewarded is not reset here; RewardedAd_OnAdClosed clears it after each view.
        /// </summary>
        public void ShowRewardedAd(string adKey, AdReward adReward = null)
        {
            if (_rewardedAdsActive)
            {
                _currentRewardedAdKey = adKey;
                _currentAdReward = adReward;

                if (OnRewardedAdRequest != null)
                    OnRewardedAdRequest();

                if (_rewardedAd.IsLoaded())
                {
                    _rewardedAd.Show();
                }
                else
                {
                    _showRewardedAdOnReady = true;
                    LoadRewardedAd();
                }
            }
        }
        #endregion
    }
}
