/*
 * Asset describing one kind of element: its reward type and values, the ad offer's odds and
 * factor, the prefab variants to spawn, the weight for random selection and an optional unlock
 * condition.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "[Death Tycoon] Dynamic Interactive Element/Element Reward")]
    public class DynamicInteractiveElementModel : SerializedScriptableObject
    {
        public enum ERewardType { SoftCurrency, HardCurrency }

        [SerializeField] private ERewardType _rewardType;
        /// <summary>
        /// Inclusive lower bound for the integer hard-currency roll.
        /// </summary>
        [SerializeField, ShowIf("_rewardType", ERewardType.HardCurrency)] private int _rewardMinValue;
        /// <summary>
        /// Exclusive upper bound, because the roll uses integer Random.Range.
        /// </summary>
        [SerializeField, ShowIf("_rewardType", ERewardType.HardCurrency)] private int _rewardMaxValue;
        /// <summary>
        /// Multiplies total power per second to give the soft reward.
        /// </summary>
        [SerializeField, ShowIf("_rewardType", ERewardType.SoftCurrency)] private float _rewardMultiplier;
        /// <summary>
        /// Probability in the 0 to 1 range, compared against Random.value.
        /// </summary>
        [SerializeField, MinValue(0), MaxValue(1)] private float _adMultiplierChance;
        /// <summary>
        /// Factor on the whole reward when the ad is confirmed; 1 adds nothing.
        /// </summary>
        [SerializeField, MinValue(0)] private float _adMultiplierValue;
        [SerializeField] private DynamicInteractiveElement[] _possibleDynamicInteractiveElementsPrefabs;
        /// <summary>
        /// Relative weight among unlocked models only.
        /// </summary>
        [SerializeField] private float _chances;
        /// <summary>
        /// Null means the model is available from the start.
        /// </summary>
        [SerializeField] private ICondition _unlockCondition;

        public ERewardType RewardType => _rewardType;
        public int RewardMinValue => _rewardMinValue;
        public int RewardMaxValue => _rewardMaxValue;
        public float RewardMultiplier => _rewardMultiplier;
        public float AdMultiplierChance => _adMultiplierChance;
        public float AdMultiplierValue { get => _adMultiplierValue; set => _adMultiplierValue = value; }
        public DynamicInteractiveElement[] PossibleDynamicInteractiveElementsPrefabs { get => _possibleDynamicInteractiveElementsPrefabs; set => _possibleDynamicInteractiveElementsPrefabs = value; }
        public float Chances { get => _chances; set => _chances = value; }
        public ICondition UnlockCondition => _unlockCondition;
    }
}
