/*
 * Describes an ad reward as a category, a type string, a key string and a quantity. All four are
 * set in the constructor and then only read through getter-only properties.
 */
namespace com.RalleVel.GameFramework.Ads
{
    public class AdReward
    {
        public enum ECategory
        {
            VirtualCurrency,
            Item
        }

        private ECategory _rewardCategory;
        private string _rewardType;
        private string _rewardKey;
        private long _rewardQuantity;

        public ECategory RewardCategory
        {
            get => _rewardCategory;
        }

        public string RewardType
        {
            get => _rewardType;
        }

        public string RewardKey
        {
            get => _rewardKey;
        }

        public long RewardQuantity
        {
            get => _rewardQuantity;
        }

        /// <summary>
        /// When rewardQuantity is left out it defaults to 0, so a reward built from only the
        /// category, type and key has a quantity of zero.
        /// </summary>
        public AdReward(ECategory rewardCategory, string rewardType, string rewardKey, long rewardQuantity = 0)
        {
            _rewardCategory = rewardCategory;
            _rewardType = rewardType;
            _rewardKey = rewardKey;
            _rewardQuantity = rewardQuantity;
        }
    }
}
