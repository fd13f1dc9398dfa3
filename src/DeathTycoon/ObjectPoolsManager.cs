/*
 * Singleton that holds the effect pools assigned in the inspector and exposes each through a
 * read-only property, so other code reaches any pool through the single manager instance.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon {
    public class ObjectPoolsManager : Singleton<ObjectPoolsManager>
    {
        [SerializeField] private CurrencyTextEffectPool _currencyTextEffectPool;
        /// <summary>
        /// Soft and hard currency use two separate pools of the same type. The caller picks one by
        /// the property it reads.
        /// </summary>
        [SerializeField] private CurrencyExplossionEffectPool _softCurrencyExplossionEffectPool;
        [SerializeField] private CurrencyExplossionEffectPool _hardCurrencyExplossionEffectPool;
        [SerializeField] private TapEffectPool _tapEffectsPool;

        [SerializeField] private UpgradeGeneratorEffectPool _upgradeGeneratorEffectPool;

        [SerializeField] private SparksPool _sparksPool;

        public CurrencyTextEffectPool CurrencyTextEffectPool => _currencyTextEffectPool;

        public CurrencyExplossionEffectPool SoftCurrencyExplossionEffectPool => _softCurrencyExplossionEffectPool;

        public CurrencyExplossionEffectPool HardCurrencyExplossionEffectPool => _hardCurrencyExplossionEffectPool;

        public TapEffectPool TapEffectsPool => _tapEffectsPool;

        public UpgradeGeneratorEffectPool UpgradeGeneratorEffectPool => _upgradeGeneratorEffectPool;

        public SparksPool SparksPool => _sparksPool;
    }
}
