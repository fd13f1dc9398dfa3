/*
 * Holds the per-level card upgrade costs as inspector arrays. It wraps each array in a
 * ListEquation: one gives the card count needed, and one hard-currency table is kept for each
 * rarity. PreInitialize must run before any cost getter, because the equations stay null until
 * SetEquations builds them. A rarity's maximum level is the length of its hard-currency array.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CardsProgression : Singleton<CardsProgression>
    {
        [SerializeField] private double[] _levelUpgradeCardsQuantityCost;
        [SerializeField] private double[] _commonLevelUpgradeHardCurrencyCost;
        [SerializeField] private double[] _rareLevelUpgradeHardCurrencyCost;
        [SerializeField] private double[] _epicLevelUpgradeHardCurrencyCost;
        [SerializeField] private double[] _legendaryLevelUpgradeHardCurrencyCost;

        private com.RalleVel.GameFramework.IEquation _levelUpgradeCardsQuantityCostEquation;
        private com.RalleVel.GameFramework.IEquation _commonLevelUpgradeHardCurrencyCostEquation;
        private com.RalleVel.GameFramework.IEquation _rareLevelUpgradeHardCurrencyCostEquation;
        private com.RalleVel.GameFramework.IEquation _epicLevelUpgradeHardCurrencyCostEquation;
        private com.RalleVel.GameFramework.IEquation _legendaryLevelUpgradeHardCurrencyCostEquation;

        /// <summary>
        /// The maximum level equals the number of entries, so a 10-entry common table gives 10.
        /// </summary>
        public int CommonCardMaxLevel { get { return _commonLevelUpgradeHardCurrencyCost.Length; } }
        public int RareCardMaxLevel { get { return _rareLevelUpgradeHardCurrencyCost.Length; } }
        public int EpicCardMaxLevel { get { return _epicLevelUpgradeHardCurrencyCost.Length; } }
        public int LegendaryCardMaxLevel { get { return _legendaryLevelUpgradeHardCurrencyCost.Length; } }

        private void SetEquations()
        {
            _levelUpgradeCardsQuantityCostEquation = new com.RalleVel.GameFramework.ListEquation(
                _levelUpgradeCardsQuantityCost);

            _commonLevelUpgradeHardCurrencyCostEquation = new com.RalleVel.GameFramework.ListEquation(
                _commonLevelUpgradeHardCurrencyCost);

            _rareLevelUpgradeHardCurrencyCostEquation = new com.RalleVel.GameFramework.ListEquation(
                _rareLevelUpgradeHardCurrencyCost);

            _epicLevelUpgradeHardCurrencyCostEquation = new com.RalleVel.GameFramework.ListEquation(
                _epicLevelUpgradeHardCurrencyCost);

            _legendaryLevelUpgradeHardCurrencyCostEquation = new com.RalleVel.GameFramework.ListEquation(
                _legendaryLevelUpgradeHardCurrencyCost);
        }

        public void PreInitialize()
        {
            SetEquations();
        }

        /// <summary>
        /// The equation result is truncated to int, so 12.7 becomes 12.
        /// </summary>
        public int GetUpgradeCardsQuantityCost(int cardLevel)
        {
            return (int)(_levelUpgradeCardsQuantityCostEquation.Calc(cardLevel));
        }

        /// <summary>
        /// The table is chosen by the rarity's Key string, which must match one of the four names
        /// exactly, including case.
        /// </summary>
        public double GetUpgradeHardCurrencyCost(CardRarity rarity, int cardLevel)
        {
            switch (rarity.Key)
            {
                case "Common":
                    return _commonLevelUpgradeHardCurrencyCostEquation.Calc(cardLevel);

                case "Rare":
                    return _rareLevelUpgradeHardCurrencyCostEquation.Calc(cardLevel);

                case "Epic":
                    return _epicLevelUpgradeHardCurrencyCostEquation.Calc(cardLevel);

                case "Legendary":
                    return _legendaryLevelUpgradeHardCurrencyCostEquation.Calc(cardLevel);
            }

            // This -1 is returned for any key other than the four handled.
            return -1;
        }
    }
}
