/*
 * A store deal asset set up in the editor: a key, a duration in seconds, the rewards and a panel
 * prefab. The product id and localization keys are built from the key; for example, key "Sample"
 * gives product id "Deal.Sample" and term "Deal.Sample.Name".
 */
using I2.Loc;
using com.RalleVel.GameFramework;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Deal")]
    public class Deal : ScriptableObject
    {
        [SerializeField]
        private string _key;
        [SerializeField, Sirenix.OdinInspector.SuffixLabel("$DealDurationDescriptionEditor", false)]
        private int _dealDuration = 86400;

        [SerializeField]
        private int _currencyReward;
        [SerializeField]
        private TimeJump _timeJumpReward;
        [SerializeField]
        private TemporaryBoost _temporaryBoostReward;
        [SerializeField]
        private CardsPack _cardsPackReward;

        [SerializeField]
        private DealPanel _dealPanelPrefab;

        #region Properties

        public string Key { get { return _key; } }

        public string ProductId { get { return $"Deal.{_key}"; } }

        public string Term { get { return $"Deal.{_key}.Name"; } }

        public int DealDuration { get { return _dealDuration; } }
        /// <summary>
        /// Formats the duration with the store's localized unit strings.
        /// </summary>
        public string DealDurationDescription { get { return BigNumbersHelper.FormatAsTime(_dealDuration, false, StoreView.SecondsString, StoreView.MinutesString, StoreView.HoursString, StoreView.DaysString); } }

        #region Rewards

        public int CurrencyReward { get { return _currencyReward; } }
        public TimeJump TimeJumpReward { get { return _timeJumpReward; } }
        public TemporaryBoost TemporaryBoostReward { get { return _temporaryBoostReward; } }
        public CardsPack CardsPackReward { get { return _cardsPackReward; } }

        #endregion

        #region UI

        public DealPanel DealPanelPrefab { get { return _dealPanelPrefab; } }

        /// <summary>
        /// Both description strings are looked up on every access, so they follow the current
        /// language.
        /// </summary>
        public string TimeBoostDescription { get { return ScriptLocalization.Get($"Deal.{_key}.TimeBoostDescription"); } }
        public string TimeJumpDescription { get { return ScriptLocalization.Get($"Deal.{_key}.TimeJumpDescription"); } }

        #endregion
        #endregion
    }
}
