/*
 * Groups the daily missions controller and persistence manager into a module and exposes them,
 * together with the cards packs module used for rewards. Setup hands the module to both
 * components. InitComponents then starts the controller, which reads the persisted data, and
 * afterwards clears the persistence manager.
 */
using com.RalleVel.GameFramework;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DailyMissionsModule : Module
    {
        [BoxGroup("Components"), SerializeField] private DailyMissionsController _controller;
        [BoxGroup("Components"), SerializeField] private DailyMissionsPersistenceManager _persistence;

        [BoxGroup("Dependencies"), SerializeField] private CardsPacksModule _cardsPackModule;

        public CardsPacksModule CardsPackModule
        {
            get
            {
                return _cardsPackModule;
            }
        }
        public DailyMissionsController Controller
        {
            get
            {
                return _controller;
            }
        }
        public DailyMissionsPersistenceManager Persistence
        {
            get
            {
                return _persistence;
            }
        }

        protected override void InitComponents()
        {
            _controller.Init();
            // Cleared only after the controller's Init has read the loaded data.
            _persistence.Clear();
        }

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _controller.Setup(this);
        }
    }
}
