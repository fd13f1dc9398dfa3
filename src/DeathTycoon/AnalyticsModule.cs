/*
 * Makes a set of inspector-assigned game modules, controllers and notice panels available to a
 * sibling AnalyticsController. The controller gets this module in Setup and can read those
 * references through the read-only properties. InitComponents initialises the controller. Setup
 * first runs the base Module setup with the ModulesManager, then hands the controller this module.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.IdleNumbers;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Prestige;
using com.RalleVel.GameFramework.Ads;

namespace com.RalleVel.DeathTycoon
{
    /// <summary>
    /// Unity adds an AnalyticsController to the GameObject when one is missing, so the object that
    /// owns this module always carries the controller type that _controller refers to.
    /// </summary>
    [RequireComponent(typeof(AnalyticsController))]
    public class AnalyticsModule : Module
    {
        /// <summary>
        /// Must be assigned in the inspector, because InitComponents and Setup both call it without
        /// a null check.
        /// </summary>
        [SerializeField, BoxGroup("Components")]
        private AnalyticsController _controller;

        /// <summary>
        /// Any field in this group may be left empty. Nothing here checks these fields for null, so
        /// a field left empty reaches readers of the matching property as null.
        /// </summary>
        [SerializeField, BoxGroup("Optional Dependencies")]
        private GameStateModule _gameState;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private GeneratorsModule _generators;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private ImproveGeneratorsModule _improveGenerators;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private PrestigeModule _prestige;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private PrestigeLocationsModule _prestigeLocations;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private TemporaryBoostModule _temporaryBoost;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private PiggyBankModule _piggyBank;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private AdsModule _adsModule;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private InAppPurchasesModule _inAppPurchases;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private CurrencyController _hardCurrency;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private NotificationsModule _notifications;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private GameAudioController _gameAudio;

        /// <summary>
        /// Notice panels are optional in the same way and are exposed through their own properties
        /// below.
        /// </summary>
        [SerializeField, BoxGroup("Optional Dependencies")]
        private DailyMissionsNoticePanel _dailyMissionsNotice;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private ExpandGeneratorNoticePanel _expandGeneratorNotice;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private PiggyBankNoticePanel _piggyBankNotice;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private PrestigeNoticePanel _prestigeNotice;
        [SerializeField, BoxGroup("Optional Dependencies")]
        private TapEventNoticePanel _tapEventNotice;

        /// <summary>
        /// Getters only, so these references can change only through the serialized fields, not
        /// through code that holds this module.
        /// </summary>
        public GameStateModule GameState => _gameState;
        public GeneratorsModule Generators => _generators;
        public ImproveGeneratorsModule ImproveGenerators => _improveGenerators;
        public PrestigeModule Prestige => _prestige;
        public PrestigeLocationsModule PrestigeLocations => _prestigeLocations;
        public TemporaryBoostModule TemporaryBoost => _temporaryBoost;
        public PiggyBankModule PiggyBank => _piggyBank;
        public AdsModule AdsModule => _adsModule;
        public InAppPurchasesModule InAppPurchases => _inAppPurchases;
        public CurrencyController HardCurrency => _hardCurrency;
        public NotificationsModule Notifications => _notifications;
        public GameAudioController GameAudio => _gameAudio;

        public DailyMissionsNoticePanel DailyMissionsNotice => _dailyMissionsNotice;
        public ExpandGeneratorNoticePanel ExpandGeneratorNotice => _expandGeneratorNotice;
        public PiggyBankNoticePanel PiggyBankNotice => _piggyBankNotice;
        public PrestigeNoticePanel PrestigeNotice => _prestigeNotice;
        public TapEventNoticePanel TapEventNotice => _tapEventNotice;

        protected override void InitComponents()
        {
            // Only initialises the controller; wiring it to this module happens later, in Setup.
            _controller.Init();
        }
        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);
            // Runs after base.Setup, so whatever the base class does with the manager is done
            // before the controller receives this module.
            _controller.Setup(this);
        }
    }
}
