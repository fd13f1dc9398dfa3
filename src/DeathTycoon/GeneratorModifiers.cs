/*
 * Holds three MessagePack-serializable multipliers for a generator's power, rate and upgrade cost;
 * each starts at 1, so an unmodified generator keeps its base values.
 */
using MessagePack;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    [MessagePackObject(false)]
    public class GeneratorModifiers
    {
        private double _powerMultiplier = 1;
        private float _rateMultiplier = 1;
        private float _upgradeCostMultiplier = 1;

        [Key(0)]
        public double PowerMultiplier { get => _powerMultiplier; set => _powerMultiplier = value; }
        [Key(1)]
        public float RateMultiplier { get => _rateMultiplier; set => _rateMultiplier = value; }
        [Key(2)]
        public float UpgradeCostMultiplier { get => _upgradeCostMultiplier; set => _upgradeCostMultiplier = value; }
    }
}
