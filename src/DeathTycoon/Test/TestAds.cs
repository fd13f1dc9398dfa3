/*
 * Test harness for rewarded ads. Start initializes the ads module. GiveMeAd shows the request
 * screen, subscribes to start and fail, and then requests a rewarded ad for "testAds". Each
 * handler removes itself: start swaps to the close handler, and close writes whether the ad paid
 * out.
 */
using com.RalleVel.GameFramework.Ads;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Test
{
    public class TestAds : MonoBehaviour
    {
        [SerializeField] private AdsModule _adsModule = null;
        [SerializeField] private RequestAdView _requestAdView = null;
        [SerializeField] private TMP_Text _testText = null;
        [SerializeField] private Button _button = null;

        void Start()
        {
            _adsModule.Init();
        }

        private void AdsLocator_OnRewardedAdRequestFail(string errorMessage)
        {
            // A failed request ends the attempt, so both handlers are removed and the next
            // GiveMeAd can subscribe again.
            _adsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _adsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
        }

        private void AdsLocator_OnRewardedAdStart()
        {
            _adsModule.Controller.OnRewardedAdStart -= AdsLocator_OnRewardedAdStart;
            _adsModule.Controller.OnRewardedAdRequestFail -= AdsLocator_OnRewardedAdRequestFail;
            // The close handler is attached only once the ad starts, so it reports only for an ad
            // that was shown.
            _adsModule.Controller.OnRewardedAdClose += AdsLocator_OnRewardedAdClose;
        }

        private void AdsLocator_OnRewardedAdClose(bool rewarded)
        {
            _adsModule.Controller.OnRewardedAdClose -= AdsLocator_OnRewardedAdClose;
            if (rewarded)
            {
                _testText.text = "Rewarded!";
            }
            else
            {
                _testText.text = "Closed without reward :(";
            }
        }

        private void AdsLocator_OnRewardedAdIsReadyChange()
        {
            // Keeps the button enabled only while the controller reports a rewarded ad ready.
            _button.Enabled = _adsModule.Controller.IsRewardedAdReady;
        }

        public void GiveMeAd()
        {
            _requestAdView.Show();

            // The handlers are attached before the request so an immediate start or failure is not
            // missed.
            _adsModule.Controller.OnRewardedAdStart += AdsLocator_OnRewardedAdStart;
            _adsModule.Controller.OnRewardedAdRequestFail += AdsLocator_OnRewardedAdRequestFail;

            _adsModule.Controller.ShowRewardedAd("testAds", null);
        }
    }
}
