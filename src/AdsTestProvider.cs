/*
 * Simulates an ad network for testing. A show call either spawns a panel prefab at once if a fake
 * ad is ready, or starts a fake load that waits a random delay and fails with probability
 * _adLoadFailChance. On success the load shows the ad if a show is waiting. The spawned panels
 * call back into CloseInterstitialAd, CompleteRewardedAd and CloseRewardedAd, which raise the
 * provider events. Initialize preloads a rewarded ad, each rewarded close starts the next preload,
 * and failed rewarded loads retry after _adLoadRetryTime.
 */
using System;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace com.RalleVel
{
	[Serializable]
	public class AdsTestProvider : IAdsProvider
	{
		#region SerializeFields
		[SerializeField, HorizontalGroup] private bool _interstitialAdsActive = true;

		[SerializeField, HorizontalGroup] private bool _rewardedAdsActive = true;

		/// <summary>
		/// Compared with UnityEngine.Random.value, which lies in 0..1: 0.25 fails roughly a quarter
		/// of fake loads, and 1 fails all of them.
		/// </summary>
		[SerializeField] private float _adLoadFailChance;

		[SerializeField, ShowIf("_interstitialAdsActive")] private InterstitialAdPanel _interstitialAdCanvasPrefab;

		[SerializeField, ShowIf("_rewardedAdsActive")] private RewardedAdPanel _rewardedAdCanvasPrefab;

		/// <summary>
		/// Each rewarded panel's countdown is drawn with Random.Range between this and
		/// _rewardedAdMaxDuration, so 15 to 60 seconds by default.
		/// </summary>
		[SerializeField] private float _rewardedAdMinDuration = 15f;

		[SerializeField] private float _rewardedAdMaxDuration = 60f;

		/// <summary>
		/// Fake load delays are drawn from this range. With the defaults (1 to 2 s) a load always
		/// finishes before the 3 s _loadAdTimeout, so the timeout path only runs when the maximum
		/// delay exceeds the timeout.
		/// </summary>
		[SerializeField] private float _minAdLoadDelay = 1f;

		[SerializeField] private float _maxAdLoadDelay = 2f;

		[SerializeField] private float _loadAdTimeout = 3f;

		[SerializeField] private float _adLoadRetryTime = 5f;
		#endregion

		#region Private Fields
		/// <summary>
		/// Used as the current key whenever a load starts with no key set, and after each rewarded
		/// close.
		/// </summary>
		private const string PRELOADED_AD_KEY = "cachedAd";

		private bool _isInterstitialAdReady;

		private bool _isRewardedAdReady;

		private bool _interstitialAdIsLoading;

		private bool _rewardedAdIsLoading;

		/// <summary>
		/// Set when a show is requested before an ad is ready. The delayed load callback consumes
		/// it to spawn the panel on success, and the timeout clears it so a late load only marks
		/// the ad ready.
		/// </summary>
		private bool _showInterstitialAdOnReady;

		private bool _showRewardedAdOnReady;

		/// <summary>
		/// Becomes true once the rewarded countdown finishes. It is passed to OnRewardedAdClose so
		/// listeners can tell a finished view from an early close, and is then cleared.
		/// </summary>
		private bool _rewarded;

		private string _currentInterstitialAdKey;

		private string _currentRewardedAdKey;

		private AdReward _currentAdReward;
		#endregion

		#region Events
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

		public bool IsInterstitialAdReady
		{
			get { return _isInterstitialAdReady; }
			// Raises the change event only when the value really changes, so setting true when it
			// is already true is silent.
			private set
			{
				if (_isInterstitialAdReady != value)
				{
					_isInterstitialAdReady = value;

					if (OnInterstitialAdIsReadyChange != null)
						OnInterstitialAdIsReadyChange();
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
						OnRewardedAdIsReadyChange();
				}
			}
		}

		public string CurrentInterstitialAdKey => _currentInterstitialAdKey;

		public string CurrentRewardedAdKey => _currentRewardedAdKey;

		public AdReward CurrentAdReward => _currentAdReward;
		#endregion

		#region Private Methods
		private void LoadInterstitialAd()
		{
			_interstitialAdIsLoading = true;

			if (string.IsNullOrEmpty(_currentInterstitialAdKey))
				_currentInterstitialAdKey = PRELOADED_AD_KEY;

			// Example: with a drawn delay of 1.4 s and Random.value 0.6 against a fail chance of
			// 0.25, the ad becomes ready. On failure the key is cleared and no retry is scheduled;
			// the next ShowInterstitialAd starts a new load.
			Timing.CallDelayed(UnityEngine.Random.Range(_minAdLoadDelay, _maxAdLoadDelay), () =>
			{
				_interstitialAdIsLoading = false;

				if (UnityEngine.Random.value > _adLoadFailChance)
				{
					IsInterstitialAdReady = true;

					if (_showInterstitialAdOnReady)
					{
						_showInterstitialAdOnReady = false;

						// Spawning the panel and setting readiness back to false in the same
						// callback consumes the ad, so listeners see ready go true and then false.
						UnityEngine.Object.Instantiate(_interstitialAdCanvasPrefab).Initialize(this);

						IsInterstitialAdReady = false;

						if (OnInterstitialAdStart != null)
							OnInterstitialAdStart();
					}
				}
				else
				{
					if (OnInterstitialAdRequestFail != null)
						OnInterstitialAdRequestFail("Test interstitial ad failed!");

					_currentInterstitialAdKey = string.Empty;
				}
			});

			// The timeout only reports failure and cancels the waiting show. The delayed load
			// still completes later and can still mark the ad ready.
			if (_loadAdTimeout > 0)
			{
				Timing.CallDelayed(_loadAdTimeout, () =>
				{
					if (_interstitialAdIsLoading)
					{
						_showInterstitialAdOnReady = false;

						if (OnInterstitialAdRequestFail != null)
							OnInterstitialAdRequestFail("Internal timeout: Ad loaded too late");
					}
				});
			}
		}

		private void LoadRewardedAd()
		{
			_rewardedAdIsLoading = true;

			if (string.IsNullOrEmpty(_currentRewardedAdKey))
				_currentRewardedAdKey = PRELOADED_AD_KEY;

			Timing.CallDelayed(UnityEngine.Random.Range(_minAdLoadDelay, _maxAdLoadDelay), () =>
			{
				_rewardedAdIsLoading = false;

				if (UnityEngine.Random.value > _adLoadFailChance)
				{
					IsRewardedAdReady = true;

					if (_showRewardedAdOnReady)
					{
						_showRewardedAdOnReady = false;

						UnityEngine.Object.Instantiate(_rewardedAdCanvasPrefab).Initialize(this,
							UnityEngine.Random.Range(_rewardedAdMinDuration, _rewardedAdMaxDuration));

						IsRewardedAdReady = false;

						if (OnRewardedAdStart != null)
							OnRewardedAdStart();
					}
				}
				else
				{
					if (OnRewardedAdRequestFail != null)
						OnRewardedAdRequestFail("Test rewarded ad failed!");

					_showRewardedAdOnReady = false;
					_currentRewardedAdKey = string.Empty;

					// Each retry may fail again, so rewarded loading keeps retrying until one load
					// succeeds.
					Timing.CallDelayed(_adLoadRetryTime, () => { LoadRewardedAd(); });
				}
			});

			if (_loadAdTimeout > 0)
			{
				Timing.CallDelayed(_loadAdTimeout, () =>
				{
					if (_rewardedAdIsLoading)
					{
						_showRewardedAdOnReady = false;

						if (OnRewardedAdRequestFail != null)
							OnRewardedAdRequestFail("Internal timeout: Ad loaded too late");
					}
				});
			}
		}
		#endregion

		#region Public Methods
		public void Destroy()
		{
			
		}

		/// <summary>
		/// Only rewarded ads are preloaded here; interstitials load on the first
		/// ShowInterstitialAd.
		/// </summary>
		public void Initialize()
		{
			if (_rewardedAdsActive)
			{
				_currentRewardedAdKey = PRELOADED_AD_KEY;
				LoadRewardedAd();
			}
		}

		public void ShowInterstitialAd(string adKey)
		{
			_currentInterstitialAdKey = adKey;

			if (OnInterstitialAdRequest != null)
				OnInterstitialAdRequest();

			if (_isInterstitialAdReady)
			{
				UnityEngine.Object.Instantiate(_interstitialAdCanvasPrefab).Initialize(this);

				IsInterstitialAdReady = false;

				if (OnInterstitialAdStart != null)
					OnInterstitialAdStart();
			}
			else
			{
				_showInterstitialAdOnReady = true;
				LoadInterstitialAd();
			}
		}

		/// <summary>
		/// Resetting _rewarded stops a previous view's completion from counting for this one.
		/// adReward stays readable through CurrentAdReward until CloseRewardedAd clears it.
		/// </summary>
		public void ShowRewardedAd(string adKey, AdReward adReward = null)
		{
			_currentRewardedAdKey = adKey;
			_currentAdReward = adReward;
			_rewarded = false;

			if (OnRewardedAdRequest != null)
				OnRewardedAdRequest();

			if (_isRewardedAdReady)
			{
				UnityEngine.Object.Instantiate(_rewardedAdCanvasPrefab).Initialize(this,
					UnityEngine.Random.Range(_rewardedAdMinDuration, _rewardedAdMaxDuration));

				IsRewardedAdReady = false;

				if (OnRewardedAdStart != null)
					OnRewardedAdStart();
			}
			else
			{
				_showRewardedAdOnReady = true;
				LoadRewardedAd();
			}
		}

		public void CloseInterstitialAd()
		{
			if (OnInterstitialAdClose != null)
				OnInterstitialAdClose();

			_currentInterstitialAdKey = string.Empty;
		}

		public void CompleteRewardedAd()
		{
			_rewarded = true;

			if (OnRewardedAdComplete != null)
				OnRewardedAdComplete();
		}

		/// <summary>
		/// Raises the close event with the completion flag before clearing state, then immediately
		/// preloads the next rewarded ad under PRELOADED_AD_KEY.
		/// </summary>
		public void CloseRewardedAd()
		{
			if (OnRewardedAdClose != null)
				OnRewardedAdClose(_rewarded);

			_rewarded = false;
			_currentAdReward = null;

			_currentRewardedAdKey = PRELOADED_AD_KEY;
			LoadRewardedAd();
		}
		#endregion
	}

	/// <summary>
	/// Spawned by AdsTestProvider for an interstitial. Initialize must run before Close, which
	/// reports the close and then destroys the panel's GameObject.
	/// </summary>
	public class InterstitialAdPanel : MonoBehaviour
	{
		#region Private Fields
		private AdsTestProvider _provider;
		#endregion

		#region MonoBehaviour API
		public void Initialize(AdsTestProvider provider)
		{
			_provider = provider;
		}
		#endregion

		#region Public Methods
		public void Close()
		{
			_provider.CloseInterstitialAd();

			Destroy(gameObject);
		}
		#endregion
	}

	public class RewardedAdPanel : MonoBehaviour
	{
		#region SerializeField
		/// <summary>
		/// Shows the remaining seconds to one decimal; for example, 12.345 is displayed as "12.3
		/// s.".
		/// </summary>
		[SerializeField] private Text _timer;
		#endregion

		#region Private Fields
		private AdsTestProvider _provider;
		private bool _adCompleted;
		private float _adTimeLeft;
		#endregion

		#region Public Methods
		public void Initialize(AdsTestProvider provider, float adDuration)
		{
			_provider = provider;
			_adTimeLeft = adDuration;
		}

		public void Close()
		{
			_provider.CloseRewardedAd();

			Destroy(gameObject);
		}
		#endregion
		
		#region Private Methods
		/// <summary>
		/// Counts down from the duration given to Initialize, and the &gt; 0 guard makes completion
		/// fire once. With 0.05 s left and a deltaTime of 0.1, the time becomes -0.05, the text
		/// reads "Completed!" and CompleteRewardedAd runs; later frames skip the block. A duration
		/// of zero or less never completes.
		/// </summary>
		private void Update()
		{
			if (_adTimeLeft > 0)
			{
				_adTimeLeft -= Time.deltaTime;

				if (_adTimeLeft <= 0)
				{
					_timer.text = "Completed!";

					_provider.CompleteRewardedAd();
				}
				else
				{
					_timer.text = string.Format("{0:0.0} s.", _adTimeLeft);
				}
			}
		}
		#endregion
	}
}
