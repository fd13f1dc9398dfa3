/*
 * Shows or hides a daily missions notification by toggling its own GameObject. If the module is
 * not initialized at Start, it hides itself and waits for OnInitialize. Only then does it
 * subscribe to the controller, mission, reward and view events. A reset, any mission completion or
 * full completion shows it. A reward claim or the view closing sets it again from the controller's
 * completed and claimed flags. OnDestroy removes every subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon
{
    public class DailyMissionsNotification : BetterBehaviour
    {
        [BoxGroup("Views Dependencies"), SerializeField] private DailyMissionsView _dailyMissionsView;

        /// <summary>
        /// Instance events are removed only if the view, module and controller still exist; the
        /// static events are removed in every case.
        /// </summary>
        private void OnDestroy()
        {
            if (_dailyMissionsView != null && _dailyMissionsView.DailyMissionsModule != null)
            {
                _dailyMissionsView.DailyMissionsModule.OnInitialize -= DailyMissionsModule_OnInitialize;

                if(_dailyMissionsView.DailyMissionsModule.Controller != null)
                {
                    _dailyMissionsView.DailyMissionsModule.Controller.OnDailyMissionsReset -= DailyMissionsController_OnDailyMissionsReset;
                    _dailyMissionsView.DailyMissionsModule.Controller.OnAllMissionsComplete -= DailyMissionsController_OnAllMissionsComplete;
                }
            }

            if (_dailyMissionsView != null)
            {
                _dailyMissionsView.OnHide -= DailyMissionsView_OnHide;
            }

            DailyMissionsController.OnRewardClaim -= DailyMissionsController_OnRewardClaim;
            Mission.OnComplete -= Mission_OnMissionComplete;
        }

        private void Start()
        {
            if (_dailyMissionsView.DailyMissionsModule.IsInitialized)
            {
                SetDailyMissionsNotification();
            }
            else
            {
                // Stays hidden until the module finishes initializing; the handler below then sets
                // visibility.
                gameObject.SetActive(false);
                _dailyMissionsView.DailyMissionsModule.OnInitialize += DailyMissionsModule_OnInitialize;
            }
        }

        private void SetDailyMissionsNotification()
        {
            _dailyMissionsView.DailyMissionsModule.Controller.OnDailyMissionsReset += DailyMissionsController_OnDailyMissionsReset;
            _dailyMissionsView.DailyMissionsModule.Controller.OnAllMissionsComplete += DailyMissionsController_OnAllMissionsComplete;
            DailyMissionsController.OnRewardClaim += DailyMissionsController_OnRewardClaim;
            _dailyMissionsView.OnHide += DailyMissionsView_OnHide;
            Mission.OnComplete += Mission_OnMissionComplete;

            // Visible while missions remain unfinished or the reward is unclaimed; hidden only
            // when the set is complete and claimed.
            gameObject.SetActive(!_dailyMissionsView.DailyMissionsModule.Controller.AllDailyMissionsCompleted || 
                !_dailyMissionsView.DailyMissionsModule.Controller.RewardClaimed);
        }

        private void DailyMissionsModule_OnInitialize()
        {
            // Unsubscribes first, so a later initialize event does not subscribe the handlers a
            // second time.
            _dailyMissionsView.DailyMissionsModule.OnInitialize -= DailyMissionsModule_OnInitialize;

            SetDailyMissionsNotification();
        }
        private void DailyMissionsController_OnDailyMissionsReset()
        {
            gameObject.SetActive(true);
        }
        private void DailyMissionsController_OnAllMissionsComplete()
        {
            gameObject.SetActive(true);
        }
        private void Mission_OnMissionComplete(Mission mission)
        {
            gameObject.SetActive(true);
        }
        private void DailyMissionsController_OnRewardClaim(CardsPack cardsPack, Dictionary<CardModel, int> cardsQuantity)
        {
            gameObject.SetActive(!_dailyMissionsView.DailyMissionsModule.Controller.AllDailyMissionsCompleted ||
                !_dailyMissionsView.DailyMissionsModule.Controller.RewardClaimed);
        }
        /// <summary>
        /// On hide the rule narrows: the notification stays only when all missions are complete and
        /// the reward is unclaimed. Two of three done hides it; three done and unclaimed keeps it.
        /// </summary>
        private void DailyMissionsView_OnHide()
        {
            gameObject.SetActive(_dailyMissionsView.DailyMissionsModule.Controller.AllDailyMissionsCompleted && 
                !_dailyMissionsView.DailyMissionsModule.Controller.RewardClaimed);
        }
    }
}
