/*
 * Panel prefab for AdsTestProvider's simulated rewarded ad. It counts down the given duration each
 * frame, shows the time left in a Text and reports completion when the time runs out; Close
 * reports the close and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.GameFramework.Ads
{
    public class RewardedAdPanel : MonoBehaviour
    {
        [SerializeField]
        Text _timer;

        private AdsTestProvider _provider = null;

        private bool _adCompleted = false;
        private float _adTimeLeft = 0f;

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


        void Update()
        {
            if (_adTimeLeft > 0)
            {
                _adTimeLeft -= Time.deltaTime;
                // Crossing zero happens in exactly one frame, so CompleteRewardedAd is called once
                // and the outer check skips the block afterwards; for example 0.02 left and a 0.03
                // frame gives -0.01.
                if (_adTimeLeft <= 0)
                {
                    _timer.text = "Completed!";
                    _provider.CompleteRewardedAd();
                }
                else
                {
                    // Formats with one decimal, e.g. 12.345 becomes "12.3 s.".
                    _timer.text = $"{_adTimeLeft:0.0} s.";
                }
            }
        }
    }

}
