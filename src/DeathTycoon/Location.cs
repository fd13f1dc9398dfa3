using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Location Scriptable Object
    /// </summary>
    [CreateAssetMenu(menuName = "[Death Tycoon] Prestige Locations/Location")]
    public class Location : ScriptableObject
    {
        /// <summary>
        /// Identifier that is also used to build the localization term Location.{key}.Name.
        /// </summary>
        [SerializeField] private string _key = string.Empty;
        /// <summary>
        /// Cache of the localized name; it is not serialized and is filled on the first read of
        /// Name.
        /// </summary>
        private string _name;

        /// <summary>
        /// Number of prestiges needed to complete this location; it is exposed as
        /// PrestigesToComplete and consumed in turn by PrestigeLocationsManager.
        /// </summary>
        [SerializeField] private int _resetsToComplete = 3;

        [SerializeField] private Sprite _entranceSprite;

        public string Key
        {
            get
            {
                return _key;
            }
        }

        public int PrestigesToComplete
        {
            get
            {
                return _resetsToComplete;
            }
        }

        public Sprite EntranceSprite
        {
            get
            {
                return _entranceSprite;
            }
        }

        public string Name
        {
            get
            {
                // The lookup is repeated only while the cache is null or empty. Once set, the
                // cached name is kept even if the language changes later.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get(string.Format("Location.{0}.Name", _key));
                }

                return _name;
            }
        }
    }
}
