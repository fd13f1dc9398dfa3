/*
 * Store asset for one gem pack. It holds a key, the hard-currency amount the pack grants, a free
 * flag with a cooldown, an optional display tag and an icon. The key is used both for the pack's
 * localization term and for its store product id. Panels read these values to build their UI, and
 * the countdown controller uses the cooldown and key to run and restore timers.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Gems Pack")]
    public class GemsPack : ScriptableObject
    {
        #region Nested Classes
        /// <summary>
        /// Banner label for the pack's panel; only values other than None turn the banner on.
        /// </summary>
        public enum ETag : int
        {
            None = default,
            MostPopular = 1,
            BestValue = 2
        }
        #endregion

        #region Varibles
        [SerializeField] private string _key = default;
        [SerializeField] private int _hardCurrencyReward = default;
        [SerializeField] private bool _isFree = default;
        /// <summary>
        /// Cooldown after a free pack is claimed, counted down by real delta time; the inspector
        /// shows it only while _isFree is set.
        /// </summary>
        [SerializeField, ShowIf("_isFree", true)] private int _countdownTime = default;
        [SerializeField] private ETag _tag = default;
        [SerializeField, PreviewField(150f, ObjectFieldAlignment.Left)] private Sprite _icon = default;
        private string _name;
        private string _productId = default;
        #endregion

        #region Properties
        public string Key { get => _key; }
        public string Term { get => string.Format("GemsPack.{0}.Name", _key); }
        /// <summary>
        /// Built on first read and cached; for key Small the id is GemsPack.Small.
        /// </summary>
        public string ProductId { get { if (string.IsNullOrEmpty(_productId)) { _productId = string.Format("GemsPack.{0}", _key); } return _productId; } }
        public int HardCurrencyReward { get => _hardCurrencyReward; }
        public bool IsFree { get => _isFree; }
        public int CountdownTime { get => _countdownTime; }
        public ETag Tag { get => _tag; }
        public Sprite Icon { get => _icon; }
        #endregion
    }
}
