/*
 * Keeps its game object active while any objectives controller has a claimable reward, driven by
 * the static count and event of GeneratorObjectivesController.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesNotification : BetterBehaviour
    {
        //UNITY METHODS
        private void OnDestroy()
        {
            // Removed only on destroy, because the handler itself reactivates the object after it
            // has been hidden.
            GeneratorObjectivesController.OnCanClaimSomeRewardChange -= GeneratorObjectivesController_OnCanClaimSomeRewardChange;
        }

        private void Start()
        {
            gameObject.SetActive(GeneratorObjectivesController.CanClaimSomeReward);
            GeneratorObjectivesController.OnCanClaimSomeRewardChange += GeneratorObjectivesController_OnCanClaimSomeRewardChange;
        }

        //SIGNALS LISTENER
        private void GeneratorObjectivesController_OnCanClaimSomeRewardChange(bool canClaimSomeReward)
        {
            gameObject.SetActive(canClaimSomeReward);
        }
    }
}
