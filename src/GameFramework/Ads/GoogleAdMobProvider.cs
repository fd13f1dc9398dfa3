/*
 * Adapts the Google Mobile Ads Unity plugin to IAdsProvider. Init starts the SDK with the app id
 * for the running platform, creates the interstitial and takes the shared rewarded video instance
 * for the enabled types, and subscribes to their load, failure, opening, close and reward
 * callbacks. A show request either shows an already loaded ad, or marks the show as pending and
 * starts a load. The SDK's loaded callback then shows it, while a failure callback or an optional
 * timeout drops the pending show and raises the request-failed event. Readiness is read straight
 * from the SDK, so the ready-change events here are raised around loading and opening rather than
 * from a stored flag.
 */
using GoogleMobileAds.Api;
using MEC;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.GameFramework.Ads
{
    [Serializable]
    public class GoogleAdMobProvider : IAdsProvider
    {
        /// <summary>
        /// Key recorded when a load starts without a current key, which happens when a show method
        /// got a null or empty key.
        /// </summary>
        private const string PRELOADED_AD_KEY = "cachedAd";

        /// <summary>
        /// Created in Init only for the enabled ad types and left null otherwise; the rewarded one
        /// is the plugin's shared RewardBasedVideoAd instance rather than a new object.
        /// </summary>
        private InterstitialAd _interstitialAd;
        private RewardBasedVideoAd _rewardedAd;

        private bool _interstitialAdIsLoading;
        private bool _rewardedAdIsLoading;
        private bool _showInterstitialAdOnReady;
        private bool _showRewardedAdOnReady;
        private bool _rewarded;

        private string _currentInterstitialAdKey;
        private string _currentRewardedAdKey;
        private AdReward _currentAdReward;

        [SerializeField, HorizontalGroup]
        private bool _interstitialAdsActive = true;
        [SerializeField, HorizontalGroup]
        private bool _rewardedAdsActive = true;

        /// <summary>
        /// Ids are picked per platform: RuntimePlatform.IPhonePlayer uses the iOS fields, and every
        /// other platform, the editor included, uses the Android fields. The interstitial id is
        /// fixed when the ad object is created in Init, while the rewarded id is passed on every
        /// load.
        /// </summary>
        [SerializeField, BoxGroup("Android Settings")]
        string _androidAppId = string.Empty;

        [SerializeField, BoxGroup("Android Settings"), ShowIf("_interstitialAdsActive")]
        string _androidInterstitialAdId = "ca-app-pub-3940256099942544/1033173712";

        [SerializeField, BoxGroup("Android Settings"), ShowIf("_rewardedAdsActive")]
        string _androidRewardedAdId = "ca-app-pub-3940256099942544/5224354917";

        [SerializeField, BoxGroup("iOS Settings")]
        string _iosAppId = string.Empty;

        [SerializeField, BoxGroup("iOS Settings"), ShowIf("_interstitialAdsActive")]
        string _iosInterstitialAdId = "ca-app-pub-3940256099942544/4411468910";

        [SerializeField, BoxGroup("iOS Settings"), ShowIf("_rewardedAdsActive")]
        string _iosRewardedAdId = "ca-app-pub-3940256099942544/1712485313";

        /// <summary>
        /// Seconds a pending show waits for its load before it is reported as failed; 0 or less
        /// disables the timeout.
        /// </summary>
        [SerializeField]
        float _loadAdTimeout = 3f;


        #region IAdsProvider implementation

        public bool InterstitialAdsActive { get { return _interstitialAdsActive; } }
        public bool RewardedAdsActive { get { return _rewardedAdsActive; } }

        /// <summary>
        /// Readiness comes from the SDK's IsLoaded; a disabled ad type has no ad object and reads
        /// as not ready.
        /// </summary>
        public bool IsInterstitialAdReady { get { return _interstitialAd != null && _interstitialAd.IsLoaded(); } }
        public bool IsRewardedAdReady { get { return _rewardedAd != null && _rewardedAd.IsLoaded(); } }

        public string CurrentInterstitialAdKey { get { return _currentInterstitialAdKey; } }
        public string CurrentRewardedAdKey { get { return _currentRewardedAdKey; } }
        public AdReward CurrentAdReward { get { return _currentAdReward; } }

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
        /// Mirrors the subscriptions made in Init; an ad object that was never created is skipped.
        /// </summary>
        public void Destroy()
        {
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

        /// <summary>
        /// Shared by the SDK failure callback and the timeout: drops the pending show, logs, raises
        /// the failure event and clears the key after listeners have seen it.
        /// </summary>
        private void InterstitialAdFail(string message)
        {
            _showInterstitialAdOnReady = false;
            Debug.LogWarning(message);
            if (OnInterstitialAdRequestFail != null)
                OnInterstitialAdRequestFail.Invoke(message);
            _currentInterstitialAdKey = string.Empty;
        }

        /// <summary>
        /// Same steps as InterstitialAdFail, but also clears the reward passed to ShowRewardedAd.
        /// </summary>
        private void RewardAdFail(string message)
        {
            _showRewardedAdOnReady = false;
            Debug.LogWarning(message);
            if (OnRewardedAdRequestFail != null)
                OnRewardedAdRequestFail.Invoke(message);
            _currentRewardedAdKey = string.Empty;
            _currentAdReward = null;
        }

        /// <summary>
        /// Load Interstitial Ad.
        /// </summary>
        private void LoadInterstitialAd()
        {
            // Only one load runs at a time; a second show request during a load just sets the
            // pending flag, and the running load's callback shows the ad.
            if (!_interstitialAdIsLoading)
            {
                _interstitialAdIsLoading = true;

                if (String.IsNullOrEmpty(_currentInterstitialAdKey))
                    _currentInterstitialAdKey = PRELOADED_AD_KEY;

                var request = new AdRequest.Builder().Build();
                _interstitialAd.LoadAd(request);

                // The timeout is armed only when a show is waiting. It leaves the loading flag
                // set, so until the SDK reports loaded or failed, further show requests only set
                // the pending flag and start no new load. A late successful load is then shown if
                // such a request came in meanwhile.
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

                if (String.IsNullOrEmpty(_currentRewardedAdKey))
                    _currentRewardedAdKey = PRELOADED_AD_KEY;

                var request = new AdRequest.Builder().Build();
                // RewardBasedVideoAd takes the ad unit id with each load request, chosen with the
                // same platform rule as Init.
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
        /// Raises the ready-change event because IsInterstitialAdReady now reads true from the SDK,
        /// then shows the ad at once if a request is pending.
        /// </summary>
        private void InterstitialAd_OnAdLoaded(object sender, EventArgs e)
        {
            _interstitialAdIsLoading = false;

            if (OnInterstitialAdIsReadyChange != null)
                OnInterstitialAdIsReadyChange.Invoke();

            if (_showInterstitialAdOnReady)
            {
                _showInterstitialAdOnReady = false;
                _interstitialAd.Show();
            }
        }

        /// <summary>
        /// Every interstitial load failure is reported, whether or not a show was pending.
        /// </summary>
        private void InterstitialAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _interstitialAdIsLoading = false;
            InterstitialAdFail(e.Message);
        }

        /// <summary>
        /// The ready-change event is raised on opening as well, so listeners re-read
        /// IsInterstitialAdReady once the ad starts showing.
        /// </summary>
        private void InterstitialAd_OnAdOpening(object sender, EventArgs e)
        {
            if (OnInterstitialAdIsReadyChange != null)
                OnInterstitialAdIsReadyChange.Invoke();

            if (OnInterstitialAdStart != null)
                OnInterstitialAdStart.Invoke();
        }

        private void InterstitialAd_OnAdClosed(object sender, EventArgs e)
        {
            if (OnInterstitialAdClose != null)
                OnInterstitialAdClose.Invoke();

            // Cleared only after the close event, so listeners can still read
            // CurrentInterstitialAdKey there.
            _currentInterstitialAdKey = string.Empty;
        }

        private void RewardedAd_OnAdLoaded(object sender, EventArgs e)
        {
            _rewardedAdIsLoading = false;

            if (OnRewardedAdIsReadyChange != null)
                OnRewardedAdIsReadyChange.Invoke();

            if (_showRewardedAdOnReady)
            {
                _showRewardedAdOnReady = false;
                _rewardedAd.Show();
            }
        }

        /// <summary>
        /// A rewarded load failure is reported as a request failure only when a show was waiting;
        /// otherwise it is only logged.
        /// </summary>
        private void RewardedAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _rewardedAdIsLoading = false;
            if (_showRewardedAdOnReady)
                RewardAdFail(e.Message);
            else
                Debug.LogWarning(e.Message);
        }

        private void RewardedAd_OnAdOpening(object sender, EventArgs e)
        {
            if (OnRewardedAdIsReadyChange != null)
                OnRewardedAdIsReadyChange.Invoke();

            if (OnRewardedAdStart != null)
                OnRewardedAdStart.Invoke();
        }

        /// <summary>
        /// Records that the reward was earned; the close callback reports and resets this flag, so
        /// it covers one showing.
        /// </summary>
        private void RewardedAd_OnAdRewarded(object sender, Reward e)
        {
            _rewarded = true;

            if (OnRewardedAdComplete != null)
                OnRewardedAdComplete.Invoke();
        }

        /// <summary>
        /// The close event carries whether OnAdRewarded fired during this ad; reward and key are
        /// cleared only after listeners have seen them.
        /// </summary>
        private void RewardedAd_OnAdClosed(object sender, EventArgs e)
        {
            if (OnRewardedAdClose != null)
                OnRewardedAdClose.Invoke(_rewarded);
            _rewarded = false;

            _currentAdReward = null;
            _currentRewardedAdKey = string.Empty;
        }
        #endregion IAdsProvider implementation

        /// <summary>
        /// This method shoud be called ones per application launch.
        /// </summary>
        public void Init()
        {
            // MobileAds.Initialize runs before any ad object is created or loaded. No load is
            // started here; the first show request triggers it.
            MobileAds.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? _iosAppId : _androidAppId);

            if (_interstitialAdsActive)
            {
                _interstitialAd = new InterstitialAd(Application.platform == RuntimePlatform.IPhonePlayer ? _iosInterstitialAdId : _androidInterstitialAdId);
                _interstitialAd.OnAdLoaded += InterstitialAd_OnAdLoaded;
                _interstitialAd.OnAdFailedToLoad += InterstitialAd_OnAdFailedToLoad;
                _interstitialAd.OnAdOpening += InterstitialAd_OnAdOpening;
                _interstitialAd.OnAdClosed += InterstitialAd_OnAdClosed;
            }

            if (_rewardedAdsActive)
            {
                // Handlers are added to the shared instance, which is why Destroy removes them
                // again.
                _rewardedAd = RewardBasedVideoAd.Instance;
                _rewardedAd.OnAdLoaded += RewardedAd_OnAdLoaded;
                _rewardedAd.OnAdFailedToLoad += RewardedAd_OnAdFailedToLoad;
                _rewardedAd.OnAdOpening += RewardedAd_OnAdOpening;
                _rewardedAd.OnAdClosed += RewardedAd_OnAdClosed;
                _rewardedAd.OnAdRewarded += RewardedAd_OnAdRewarded;
            }
        }

        /// <summary>
        /// Show interstitial ad (if ready).
        /// </summary>
        public void ShowInterstitialAd(string adKey)
        {
            // Does nothing when interstitials are disabled, since no ad object exists then.
            if (_interstitialAdsActive)
            {
                _currentInterstitialAdKey = adKey;

                if (OnInterstitialAdRequest != null)
                    OnInterstitialAdRequest.Invoke();

                if (_interstitialAd.IsLoaded())
                {
                    // The ready-change event follows Show so listeners can re-read
                    // IsInterstitialAdReady.
                    _interstitialAd.Show();
                    if (OnInterstitialAdIsReadyChange != null)
                        OnInterstitialAdIsReadyChange.Invoke();
                }
                else
                {
                    _showInterstitialAdOnReady = true;
                    LoadInterstitialAd();
                }
            }
        }

        /// <summary>
        /// Show rewarded ad (if ready).
        /// </summary>
        public void ShowRewardedAd(string adKey, AdReward adReward = null)
        {
            if (_rewardedAdsActive)
            {
                _currentRewardedAdKey = adKey;
                _currentAdReward = adReward;

                if (OnRewardedAdRequest != null)
                    OnRewardedAdRequest.Invoke();

                // Same flow as ShowInterstitialAd, except no ready-change event is raised here;
                // RewardedAd_OnAdOpening raises it instead.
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


        #region EDITOR ONLY

        /// <summary>
        /// Inspector buttons that write back the same ad unit ids the fields start with.
        /// </summary>
        [Button, BoxGroup("Android Settings")]
        void SetAndroidDebugIds()
        {
            _androidInterstitialAdId = "ca-app-pub-3940256099942544/1033173712";
            _androidRewardedAdId = "ca-app-pub-3940256099942544/5224354917";
        }

        [Button, BoxGroup("iOS Settings")]
        void SetIosDebugIds()
        {
            _iosInterstitialAdId = "ca-app-pub-3940256099942544/4411468910";
            _iosRewardedAdId = "ca-app-pub-3940256099942544/1712485313";
        }
        #endregion EDITOR ONLY
    }
}
