/*
 * Store item, created as an asset, that grants generator output for a fixed number of seconds.
 * GetReward multiplies the generators' total power per second by the configured seconds, and
 * TakeReward adds that amount to the generators' collect currency and returns it. The localized
 * name is looked up on demand from a term built from the key and cached until the next
 * localization event clears it.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Time Jump")]
    public class TimeJump : ScriptableObject
    {
        [SerializeField]
        private string           _key;
        /// <summary>
        /// Seconds of generator output granted; GetReward multiplies it by power per second.
        /// </summary>
        [SerializeField]
        [Tooltip("Time reward in seconds")]
        private int              _timeReward;
        [SerializeField]
        private double           _purchaseCost;
        [SerializeField]
        private Sprite           _icon;
        /// <summary>
        /// Cached localized name; null or empty means the next read looks it up again.
        /// </summary>
        private string           _name;

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PROPERTIES
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public string Key
        {
            get { return _key; }
        }
        public string Term
        {
            // Example: a key of "small" gives the term "TimeJump.small.Name".
            get { return string.Format("TimeJump.{0}.Name", _key); }
        }
        public string Name
        {
            get
            {
                // Each refill subscribes the handler, which clears the cache and removes itself on
                // the next localize event, so the name is then read again in the new language.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get(Term);
                    I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
                }

                return _name;
            }
        }
        public int TimeReward
        {
            get { return _timeReward; }
        }
        public double PurchaseCost
        {
            get { return _purchaseCost; }
        }
        public Sprite Icon
        {
            get { return _icon; }
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // EVENT FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void OnDestroy()
        {
            // Detaches from the static event when the asset is destroyed.
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }
        private void LocalizationManager_OnLocalizeEvent()
        {
            _name = null;
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public double GetReward(TimeJumpsModule context)
        {
            // Example: 12.5 power per second with a reward of 3600 seconds gives 45000.
            return context.Generators.Controller.TotalPowerPerSecond * _timeReward;
        }
        public double TakeReward(TimeJumpsModule context)
        {
            // Computed once, so the amount added and the value returned are the same.
            double reward = GetReward(context);
            context.Generators.CollectCurrency.Add(reward);
            return reward;
        }
    }
}
