/*
 * A configurable piggy bank level holding a key, a reward multiplier and two sprites. Name is
 * localized on first access from the key "PiggyBank.{key}.Name" and then cached. An empty result
 * is looked up again on the next access. The controller uses Name as a format string for the level
 * number.
 */
using com.RalleVel.GameFramework;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Piggy Bank/Level")]
    public class PiggyBankLevel : ScriptableObject
    {
        [SerializeField]
        private string _key = string.Empty;

        [SerializeField]
        private float _rewardMultiplier = 0;

        [SerializeField]
        private Sprite _avatar = null;

        [SerializeField]
        private Sprite _noticeIcon = null;

        private string _name = string.Empty;

        public string Key { get => _key; }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get(string.Format("PiggyBank.{0}.Name", _key));
                }

                return _name;
            }
        }

        public float RewardMultiplier => _rewardMultiplier;
        public Sprite Avatar => _avatar;
        public Sprite NoticeIcon => _noticeIcon;
    }
}
