/*
 * Keeps a notification object visible only while some expansion controller has a claimable reward.
 * Start syncs it to the shared flag and subscribes; OnDestroy unsubscribes.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    
    public class ExpandGeneratorNotification : BetterBehaviour
    {
        private void OnDestroy()
        {
            ExpandGeneratorController.OnCanClaimSomeRewardChange -= Building_OnCanClaimSomeRewardChange;
        }
        
        private void Start()
        {
            gameObject.SetActive(ExpandGeneratorController.CanClaimSomeReward);
            ExpandGeneratorController.OnCanClaimSomeRewardChange += Building_OnCanClaimSomeRewardChange;
        }

        private void Building_OnCanClaimSomeRewardChange(bool canClaimSomeReward)
        {
            gameObject.SetActive(canClaimSomeReward);
        }
    }

}
