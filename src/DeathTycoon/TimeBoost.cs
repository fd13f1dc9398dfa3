/*
 * Store asset for a temporary boost. It holds a key from which its localization term is built, a
 * power multiplier, a duration, a hard-currency price and an icon. It caches its localized name
 * until the language changes.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Time Boost")]
    public class TimeBoost : ScriptableObject
    {
        #region Variables
        [SerializeField] private string _key = default;
        [SerializeField] private float _powerMultiplier = default;
        [SerializeField] private int _duration = default;
        [SerializeField] private float _hardCurrencyCost = default;
        [SerializeField] private Sprite _icon = default;
        private string _name;
        #endregion

        #region Properties
        public string Key { get => _key; }
        public string Term { get => string.Format("TimeBoost.{0}.Name", _key); }
        /// <summary>
        /// The first read localizes and caches the name and subscribes to language changes. The
        /// handler clears the cache and unsubscribes, so the next read localizes again in the new
        /// language and subscribes once more.
        /// </summary>
        public string Name { get { if (string.IsNullOrEmpty(_name)) { _name = I2.Loc.ScriptLocalization.Get(this.Term); I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent; } return _name; } }
        public float PowerMultiplier { get => _powerMultiplier; }
        public int Duration { get => _duration; }
        public float HardCurrencyCost { get => _hardCurrencyCost; }
        public Sprite Icon { get => _icon; }
        #endregion

        #region Pre-Registered
        /// <summary>
        /// Detaches a pending language handler when the asset is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= this.LocalizationManager_OnLocalizeEvent;
        }
        #endregion

        #region Localization Events
        private void LocalizationManager_OnLocalizeEvent()
        {
            _name = null;
            I2.Loc.LocalizationManager.OnLocalizeEvent -= this.LocalizationManager_OnLocalizeEvent;
        }
        #endregion
    }
}
