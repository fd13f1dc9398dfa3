/*
 * Defines a store currency pack as an asset created from the editor menu. It holds a key, a
 * hard-currency reward, a free flag with a countdown, a display tag and an icon. Its localization
 * term and product id are derived from the key.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Store/Currency Pack")]
    public class CurrencyPack : ScriptableObject
    {
        /// <summary>
        /// Display tag for the pack; a newly created asset starts at None, the enum's zero value.
        /// </summary>
        public enum ETag
        {
            None,
            MostPopular,
            BestValue
        }

        [SerializeField] private string _key;
        [SerializeField] private int _currencyReward;
        [SerializeField] private bool _isFree;
        /// <summary>
        /// ShowIf only hides the field in the inspector when _isFree is off; the value is still
        /// serialized and returned by CountdownTime.
        /// </summary>
        [SerializeField, ShowIf("_isFree", true)] private int _countdownTime;
        [SerializeField] private ETag _tag;
        [SerializeField, PreviewField(150, ObjectFieldAlignment.Left)] private Sprite _icon;

        private string _name;
        private string _productId;

        public string Key
        {
            get
            {
                return _key;
            }
        }
        public string Term
        {
            get
            {
                // Built on every read; a key of Small gives GemsPack.Small.Name.
                return string.Format("GemsPack.{0}.Name", _key);
            }
        }
        public string ProductId
        {
            get
            {
                // Built on the first read and cached, so a later change to _key in the same
                // session does not change the returned id.
                if (string.IsNullOrEmpty(_productId))
                {
                    _productId = string.Format("GemsPack.{0}", _key);
                }

                return _productId;
            }
        }
        public int HardCurrencyReward
        {
            get
            {
                return _currencyReward;
            }
        }
        public bool IsFree
        {
            get
            {
                return _isFree;
            }
        }
        public int CountdownTime
        {
            get
            {
                return _countdownTime;
            }
        }
        public ETag Tag
        {
            get
            {
                return _tag;
            }
        }
        public Sprite Icon
        {
            get
            {
                return _icon;
            }
        }
    }
}
