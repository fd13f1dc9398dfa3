/*
 * Simulates an ad network inside the game so the ad flow can be exercised without a real SDK. A
 * show request that finds no ad ready marks the show as pending and starts a fake load. The load
 * completes after a random delay and either fails with a configurable chance, or marks the ad
 * ready and, because the show is pending, instantiates a panel prefab. The panels call back into
 * CloseInterstitialAd, CompleteRewardedAd and CloseRewardedAd, which raise the close and
 * completion events and reset the current key and reward. Loads are scheduled with MEC
 * Timing.CallDelayed, and a separate timeout callback reports failure if a load is still running.
 */
using MEC;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.GameFramework.Ads
{
    [Serializable]
    public class AdsTestProvider : IAdsProvider
    {
        /// <summary>
        /// Key recorded when a load starts while the current key is null or empty, which happens
        /// here only if the caller passed such a key to a show method.
        /// </summary>
        private const string PRELOADED_AD_KEY = "cachedAd";

        /// <summary>
        /// Probability in 0..1 that a simulated load fails, compared against
        /// UnityEngine.Random.value; 0.25 fails about one load in four, and for interstitials a
        /// value of 0 or below disables failures outright.
        /// </summary>
        [SerializeField]
        float _adLoadFailChance;

        [SerializeField, ShowIf("_interstitialAdsActive")]
        private InterstitialAdPanel _interstitialAdCanvasPrefab;

        [SerializeField, ShowIf("_rewardedAdsActive")]
        private RewardedAdPanel _rewardedAdCanvasPrefab;

        /// <summary>
        /// Ready flags are written through the IsInterstitialAdReady and IsRewardedAdReady setters
        /// so ready-change events fire. The loading flags tell the timeout callbacks whether the
        /// load finished in time, and the OnReady flags mark a show request waiting for the current
        /// load.
        /// </summary>
        private bool _isInterstitialAdReady;
        private bool _isRewardedAdReady;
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
        /// Bounds in seconds for the simulated rewarded ad length, drawn per show and passed to
        /// RewardedAdPanel as its countdown.
        /// </summary>
        [SerializeField]
        private float _rewardedAdMinDuration = 15f;
        [SerializeField]
        private float _rewardedAdMaxDuration = 60f;

        /// <summary>
        /// Bounds of the random delay before a simulated load completes; with the defaults a load
        /// takes between 1 and 2 seconds.
        /// </summary>
        [SerializeField]
        private float _minAdLoadDelay = 1f;
        [SerializeField]
        private float _maxAdLoadDelay = 2f;

        /// <summary>
        /// Seconds after which a still-running load is reported as failed; 0 or less disables the
        /// check. The default sits above the maximum load delay, so the timeout only triggers if
        /// that delay is raised past it.
        /// </summary>
        [SerializeField]
        private float _loadAdTimeout = 3f;



        #region IAdsProvider implementation

        public bool InterstitialAdsActive { get { return _interstitialAdsActive; } }
        public bool RewardedAdsActive { get { return _rewardedAdsActive; } }

        public bool IsInterstitialAdReady
        {
            get { return _isInterstitialAdReady; }
            // Raises the ready-change event only when the value actually changes, so setting true
            // and then false in the same callback still produces two events.
            private set
            {
                if (_isInterstitialAdReady != value)
                {
                    _isInterstitialAdReady = value;
                    if (OnInterstitialAdIsReadyChange != null)
                        OnInterstitialAdIsReadyChange.Invoke();
                }
            }
        }

        public bool IsRewardedAdReady
        {
            get { return _isRewardedAdReady; }
            private set
            {
                if (_isRewardedAdReady != value)
                {
                    _isRewardedAdReady = value;
                    if (OnRewardedAdIsReadyChange != null)
                        OnRewardedAdIsReadyChange.Invoke();
                }
            }
        }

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
        /// Load Interstitial Ad.
        /// </summary>
        private void LoadInterstitialAd()
        {
            _interstitialAdIsLoading = true;

            if (string.IsNullOrEmpty(_currentInterstitialAdKey))
                _currentInterstitialAdKey = PRELOADED_AD_KEY;

            // Worked example with defaults: a show at time 0 schedules this completion somewhere
            // between 1 and 2 seconds, and the timeout check below runs at 3 seconds, finds the
            // loading flag already cleared and does nothing.
            Timing.CallDelayed(
                UnityEngine.Random.Range(_minAdLoadDelay, _maxAdLoadDelay),
                () =>
                {
                    _interstitialAdIsLoading = false;
                    // Branch for a successful load: the ad becomes ready and is shown at once if a
                    // show request is still pending.
                    if (_adLoadFailChance <= 0f || UnityEngine.Random.value > _adLoadFailChance)
                    {
                        IsInterstitialAdReady = true;
                        if (_showInterstitialAdOnReady)
                        {
                            _showInterstitialAdOnReady = false;
                            UnityEngine.Object.Instantiate(_interstitialAdCanvasPrefab)
                                    .Initialize(this);
                            // An ad that is shown is used up, so ready drops back to false and the
                            // next show request starts another load.
                            IsInterstitialAdReady = false;

                            if (OnInterstitialAdStart != null)
                                OnInterstitialAdStart.Invoke();
                        }
                    }
                    else
                    {
                        if (OnInterstitialAdRequestFail != null)
                            OnInterstitialAdRequestFail.Invoke("Test interstitial ad failed!");
                        _currentInterstitialAdKey = string.Empty;
                    }
                }
            );

            // If the delay range is raised, say to 4 seconds with this 3-second timeout, the
            // timeout fires first: it drops the pending show and reports failure. When the load
            // then completes at 4 seconds the ad only becomes ready, and the next
            // ShowInterstitialAd shows it immediately.
            if (_loadAdTimeout > 0)
            {
                Timing.CallDelayed(_loadAdTimeout, () =>
               {
                   if (_interstitialAdIsLoading)
                   {
                       _showInterstitialAdOnReady = false;
                       if (OnInterstitialAdRequestFail != null)
                           OnInterstitialAdRequestFail.Invoke("Internal timeout: Ad loaded too late");
                   }
               });
            }
        }

        /// <summary>
        /// Load Rewarded Ad.
        /// </summary>
        private void LoadRewardedAd()
        {
            _rewardedAdIsLoading = true;

            if (String.IsNullOrEmpty(_currentRewardedAdKey))
                _currentRewardedAdKey = PRELOADED_AD_KEY;

            Timing.CallDelayed(
                UnityEngine.Random.Range(_minAdLoadDelay, _maxAdLoadDelay),
                () =>
                {
                    _rewardedAdIsLoading = false;
                    if (UnityEngine.Random.value > _adLoadFailChance)
                    {
                        IsRewardedAdReady = true;
                        if (_showRewardedAdOnReady)
                        {
                            _showRewardedAdOnReady = false;
                            UnityEngine.Object.Instantiate(_rewardedAdCanvasPrefab)
                                .Initialize(this, UnityEngine.Random.Range(_rewardedAdMinDuration, _rewardedAdMaxDuration));
                            IsRewardedAdReady = false;

                            if (OnRewardedAdStart != null)
                                OnRewardedAdStart.Invoke();
                        }
                    }
                    else
                    {
                        if (OnRewardedAdRequestFail != null)
                            OnRewardedAdRequestFail.Invoke("Test rewarded ad failed!");
                        _currentRewardedAdKey = string.Empty;
                    }

                }
            );
            if (_loadAdTimeout > 0)
            {
                Timing.CallDelayed(_loadAdTimeout, () =>
                {
                    if (_rewardedAdIsLoading)
                    {
                        _showRewardedAdOnReady = false;
                        if (OnRewardedAdRequestFail != null)
                            OnRewardedAdRequestFail.Invoke("Internal timeout: Ad loaded too late");
                    }
                });
            }
        }


        /// <summary>
        /// Both lifecycle methods are empty: no setup is needed, and loading happens only on demand
        /// from the show methods.
        /// </summary>
        public void Destroy()
        {
        }

        /// <summary>
        /// This method shoud be called ones per application launch.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Show interstitial ad (if ready).
        /// </summary>
        public void ShowInterstitialAd(string adKey)
        {
            _currentInterstitialAdKey = adKey;

            if (OnInterstitialAdRequest != null)
                OnInterstitialAdRequest.Invoke();

            // Ready is true here when an earlier load finished without a show pending, for
            // instance after its timeout dropped the request, and that ad is shown at once.
            // Otherwise the request is queued and a new load is started, even if one is already
            // running.
            if (_isInterstitialAdReady)
            {
                UnityEngine.Object.Instantiate(_interstitialAdCanvasPrefab).Initialize(this);
                IsInterstitialAdReady = false;

                if (OnInterstitialAdStart != null)
                    OnInterstitialAdStart.Invoke();
            }
            else
            {
                _showInterstitialAdOnReady = true;
                LoadInterstitialAd();
            }
        }

        /// <summary>
        /// Show rewarded ad (if ready).
        /// </summary>
        public void ShowRewardedAd(string adKey, AdReward adReward = null)
        {
            _currentRewardedAdKey = adKey;
            _currentAdReward = adReward;
            // Cleared per request so that only a CompleteRewardedAd during this ad makes the close
            // event report true.
            _rewarded = false;

            if (OnRewardedAdRequest != null)
                OnRewardedAdRequest.Invoke();

            if (_isRewardedAdReady)
            {
                UnityEngine.Object.Instantiate(_rewardedAdCanvasPrefab)
                    .Initialize(this, UnityEngine.Random.Range(_rewardedAdMinDuration, _rewardedAdMaxDuration));
                IsRewardedAdReady = false;
                if (OnRewardedAdStart != null)
                    OnRewardedAdStart.Invoke();
            }
            else
            {
                _showRewardedAdOnReady = true;
                LoadRewardedAd();
            }
        }

        #endregion IAdsProvider implementation

        #region canvas calls
        /// <summary>
        /// Called by InterstitialAdPanel.Close before the panel destroys itself.
        /// </summary>
        public void CloseInterstitialAd()
        {
            if (OnInterstitialAdClose != null)
                OnInterstitialAdClose.Invoke();

            _currentInterstitialAdKey = string.Empty;
        }

        /// <summary>
        /// Called by RewardedAdPanel when its countdown reaches zero; closing the panel before then
        /// leaves _rewarded false.
        /// </summary>
        public void CompleteRewardedAd()
        {
            _rewarded = true;
            if (OnRewardedAdComplete != null)
                OnRewardedAdComplete.Invoke();
        }

        /// <summary>
        /// Reports whether the countdown finished, then resets the flag, reward and key so the next
        /// request starts from empty state.
        /// </summary>
        public void CloseRewardedAd()
        {
            if (OnRewardedAdClose != null)
                OnRewardedAdClose.Invoke(_rewarded);
            _rewarded = false;

            _currentAdReward = null;
            _currentRewardedAdKey = string.Empty;
        }
        #endregion canvas calls
    }
}
