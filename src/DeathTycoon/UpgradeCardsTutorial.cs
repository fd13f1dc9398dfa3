/*
 * Initialize reads from the saved tutorial data whether the upgrade cards tutorial is over, and
 * IsOver exposes that flag.
 */
using UnityEngine;
using com.RalleVel.GameFramework.Reset;

namespace com.RalleVel.DeathTycoon
{
    public class UpgradeCardsTutorial : Singleton<UpgradeCardsTutorial>
    {
        private bool _isOver;

        public bool IsOver { get { return _isOver; } }

        public void Initialize()
        {
            _isOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.UpgradeCardsTutorialOver;

            if (!_isOver && ResetController.Instance.ResetCount == 0)
            {
            }
        }
    }
}
