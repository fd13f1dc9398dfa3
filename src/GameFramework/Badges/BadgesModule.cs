/*
 * Module exposing a BadgesPersistenceManager; Setup runs the base module setup, hands the manager
 * this module, then calls Clear on it, in that order.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.GameFramework.Badges
{
    public class BadgesModule : Module
    {
        [SerializeField]
        [BoxGroup("Components")]
        private BadgesPersistenceManager _persistence;
        public BadgesPersistenceManager Persistence => _persistence;

        public override void Setup(ModulesManager gameManager)
        {
            base.Setup(gameManager);

            _persistence.Setup(this);
            _persistence.Clear();
        }
    }
}
