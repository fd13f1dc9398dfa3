/*
 * Panel prefab for AdsTestProvider's simulated interstitial: Initialize stores the provider, and
 * Close reports the close to it and destroys the panel.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework.Ads
{
    public class InterstitialAdPanel : MonoBehaviour
    {
        private AdsTestProvider _provider = null;

        public void Initialize(AdsTestProvider provider)
        {
            _provider = provider;
        }

        public void Close()
        {
            _provider.CloseInterstitialAd();
            Destroy(gameObject);
        }
    }
}
