/*
 * Asset that describes one kind of generator and is created from the editor menu. It holds a key,
 * an icon and a prefab, plus four IEquation fields exposed read-only. It derives from Odin's
 * serialized asset type, which lets the interface-typed equation fields be stored. The display
 * name is looked up from localization by key on first read and then cached.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using I2.Loc;

namespace com.RalleVel.GameFramework.Generators
{
    [Serializable]
    [CreateAssetMenu(menuName = "[Game Framework] Generators/GeneratorModel")]
    public class GeneratorModel : SerializedScriptableObject
    {
        #region Constants
        #endregion

        #region Inspector Serialize Fields
        /// <summary>
        /// The key also builds the localization term Generator.{key}.Name, so renaming it changes
        /// which name is found.
        /// </summary>
        [Header("Generator Info")]
        [SerializeField] private string _key;
        [SerializeField] private Sprite _icon;
        [SerializeField] private Transform _prefab;

        /// <summary>
        /// These are interface-typed fields, which plain Unity serialization cannot hold.
        /// </summary>
        [Header("Generator Behaviour")]
        [SerializeField] private IEquation _rateEquation;
        [SerializeField] private IEquation _powerEquation;
        [SerializeField] private IEquation _upgradeCostEquation;
        [SerializeField] private IEquation _maxLevelsUpgradeEquation;
        #endregion

        #region Serialize Fields
        #endregion

        #region Public Fields
        #endregion

        #region Private Fields
        /// <summary>
        /// Cache for the localized name. It is not serialized and is filled on the first read of
        /// Name.
        /// </summary>
        private string _name;
        #endregion

        #region Accessors
        public string Key => _key;
        public string Name
        {
            get
            {
                // An empty lookup result is not cached, so a missing term is looked up again on
                // every read.
                if (string.IsNullOrEmpty(_name))
                    _name = ScriptLocalization.Get($"Generator.{_key}.Name");

                return _name;
            }
        }
        public Sprite Icon => _icon;
        public Transform Prefab => _prefab;
        public IEquation RateEquation => _rateEquation;
        public IEquation PowerEquation => _powerEquation;
        public IEquation UpgradeCostEquation => _upgradeCostEquation;
        public IEquation MaxLevelsUpgradeEquation => _maxLevelsUpgradeEquation;
        #endregion

        #region Events
        #endregion
    }
}
