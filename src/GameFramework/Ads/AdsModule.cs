/*
 * Requires an AdsLocator on its GameObject and calls Init on its assigned locator when the module
 * initializes its components.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework.Ads
{
    [RequireComponent(typeof(AdsLocator))]
    public class AdsModule : Module
    {
        [SerializeField]
        [Sirenix.OdinInspector.BoxGroup("Components")]
        private AdsLocator _controller;
        public AdsLocator Controller => _controller;

        protected override void InitComponents()
        {
            _controller.Init();
        }
    }
}
