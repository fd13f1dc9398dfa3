/*
 * Holds the daily-reward event's controller and persistence, and exposes them, with the badges and
 * cards-packs modules they depend on, as their shared context. Setup hands this module to both
 * components and then clears the persistence. InitComponents starts the controller, whose Init
 * reads that context.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Badges;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class EventDailyRewardModule : Module
    {
        [SerializeField, BoxGroup("Components")]
        private EventDailyRewardController _controller;

        [SerializeField, BoxGroup("Components")]
        private EventDailyRewardPersistenceManager _persistence;

        [SerializeField, BoxGroup("Dependencies")]
        private BadgesModule _badges;

        [SerializeField, BoxGroup("Dependencies")]
        private CardsPacksModule _cardsPacks;

        public EventDailyRewardController Controller
        {
            get
            {
                return _controller;
            }
        }

        public EventDailyRewardPersistenceManager Persistence
        {
            get
            {
                return _persistence;
            }
        }

        public BadgesModule Badges
        {
            get
            {
                return _badges;
            }
        }

        public CardsPacksModule CardsPacks
        {
            get
            {
                return _cardsPacks;
            }
        }

        protected override void InitComponents()
        {
            _controller.Init();
        }

        /// <summary>
        /// The controller's Init dereferences the context set here, so it depends on this method
        /// running first.
        /// </summary>
        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _controller.Setup(this);

            _persistence.Clear();
        }
    }

    /// <summary>
    /// Closes the generic persistence manager over this module and its save data, giving the
    /// serialized _persistence field a concrete type.
    /// </summary>
    public class EventDailyRewardPersistenceManager : GameFramework.Persistence.PersistenceManager<EventDailyRewardModule, EventDailyRewardSaveData> { }
}
