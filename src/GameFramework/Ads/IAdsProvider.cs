/*
 * Declares what an ads network provides: flags to query, parallel events for interstitial and
 * rewarded ads, and calls to set up, tear down and show each kind.
 */
using System;

namespace com.RalleVel.GameFramework.Ads
{
    /// <summary>
    /// An ads network behind AdsLocator: loads and shows interstitial and rewarded ads and reports
    /// each step through its events.
    /// </summary>
    public interface IAdsProvider
    {
        #region Properties
        /// <summary>
        /// The Active flags and the IsReady flags are separate properties, so a caller can check
        /// both before showing an ad.
        /// </summary>
        bool InterstitialAdsActive { get; }
        bool RewardedAdsActive { get; }
        bool IsInterstitialAdReady { get; }
        bool IsRewardedAdReady { get; }
        string CurrentInterstitialAdKey { get; }
        string CurrentRewardedAdKey { get; }
        AdReward CurrentAdReward { get; }
        #endregion

        #region Events
        event Action OnInterstitialAdRequest;
        event Action<string> OnInterstitialAdRequestFail;
        event Action OnInterstitialAdIsReadyChange;
        event Action OnInterstitialAdStart;
        event Action OnInterstitialAdClose;

        event Action OnRewardedAdRequest;
        event Action<string> OnRewardedAdRequestFail;
        event Action OnRewardedAdIsReadyChange;
        event Action OnRewardedAdStart;
        event Action OnRewardedAdComplete;
        /// <summary>
        /// Unlike the interstitial close event, this one carries a bool with each close.
        /// </summary>
        event Action<bool> OnRewardedAdClose;
        #endregion

        #region Methods
        void Init();
        void Destroy();
        void ShowInterstitialAd(string adKey);
        /// <summary>
        /// When adReward is left out, null is passed.
        /// </summary>
        void ShowRewardedAd(string adKey, AdReward adReward = null);
        #endregion
    }
}
