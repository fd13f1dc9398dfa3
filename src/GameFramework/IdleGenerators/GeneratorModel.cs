/*
 * Inspector-configured description of a single generator: its key, icon and prefab, plus the
 * numbers that feed its rate, power and cost equations. The equation properties stay null until
 * PreInitialize builds them, so it must be called before they are used. Name is read lazily from
 * the localization term and updated whenever the localization event fires.
 */
using System;

using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    [Serializable]
    public class GeneratorModel
    {
        [SerializeField]
        [Header("Generator Info")]
        private string _key;
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private Transform _prefab;

        [SerializeField]
        [Header("Generator Rate Equation")]
        private float _rateValue;

        [SerializeField]
        [Header("Generator Power Equation")]
        private double _baseIncomeValue;

        [SerializeField]
        [Header("Generator Upgrade Cost Equation")]
        private double _startingCost;
        [SerializeField]
        private float _factorMultCost;

        private string _name;
        private IEquation _rateEquation;
        private IEquation _powerEquation;
        private IEquation _upgradeCostEquation;
        private IEquation _maxLevelsUpgradeEquation;

        public string Key { get { return _key; } }
        /// <summary>
        /// For example, the key "Mine" produces the term "Generator.Mine.Name".
        /// </summary>
        public string Term { get { return "Generator." + _key + ".Name"; } }
        public string Name
        {
            get
            {
                // The first read fetches the translation and subscribes to language changes, so
                // the cached name follows any later language switch.
                if(string.IsNullOrEmpty(_name))
                {
                    _name = I2.Loc.ScriptLocalization.Get(Term);
                    I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
                }
                return _name;
            }
        }
        public Sprite Icon { get { return _icon; } }
        public Transform Prefab { get { return _prefab; } }
        public IEquation RateEquation { get { return _rateEquation; } }
        public IEquation PowerEquation { get { return _powerEquation; } }
        public IEquation UpgradeCostEquation { get { return _upgradeCostEquation; } }
        public IEquation MaxLevelsUpgradeEquation { get { return _maxLevelsUpgradeEquation; } }

        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        private void SetEquations()
        {
            // The rate is a single configured value, while the power scales with the level.
            _rateEquation = new SimpleValueEquation(_rateValue);
            _powerEquation = new GeneratorPowerEquation(_baseIncomeValue);
            // The cost and max-level equations share the same starting cost and factor, so their
            // results stay consistent with each other.
            _upgradeCostEquation = new GeneratorCostEquation(_startingCost, _factorMultCost);
            _maxLevelsUpgradeEquation = new GeneratorMaxUpgradeEquation(_startingCost, _factorMultCost);
        }

        private void LocalizationManager_OnLocalizeEvent()
        {
            _name = I2.Loc.ScriptLocalization.Get(Term);
        }

        public void PreInitialize()
        {
            SetEquations();
        }
    }
}
