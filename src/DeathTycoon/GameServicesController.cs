/*
 * Submits the player's prestige count to the PrestigeRanking leaderboard after each prestige, but
 * only while the game service is connected. Setup must run before Init, because both subscription
 * paths read the stored module. Init listens for connection changes and, on any later change,
 * subscribes on connect and unsubscribes otherwise.
 */
using SA.Common.Pattern;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class GameServicesController : MonoBehaviour
    {
        public const string PRESTIGE_RANKING = "PrestigeRanking";

        private GameServicesModule _context;

        /// <summary>
        /// Removing a delegate that was never added is a no-op in C#, so this cleanup is harmless
        /// even if the game never connected.
        /// </summary>
        private void OnDestroy()
        {
            UM_GameServiceManager.OnConnectionStateChnaged -= this.UM_GameServiceManager_OnConnectionStateChnaged;
            this.DesubscribeFromRankingEvents();
            this.DesubscribeFromAchievementsEvents();
        }

        private void SubscribeToRankingEvents()
        {
            this._context.Prestige.Controller.OnPrestige += this.PrestigeController_OnPrestige;
        }

        private void DesubscribeFromRankingEvents()
        {
            this._context.Prestige.Controller.OnPrestige -= this.PrestigeController_OnPrestige;
        }

        private void SubscribeToAchievementsEvents()
        {
        }

        private void DesubscribeFromAchievementsEvents()
        {
        }

        private void UM_GameServiceManager_OnConnectionStateChnaged(UM_ConnectionState connectionState)
        {
            if (connectionState == UM_ConnectionState.CONNECTED)
            {
                this.SubscribeToRankingEvents();
                this.SubscribeToAchievementsEvents();
                return;
            }
            this.DesubscribeFromRankingEvents();
            this.DesubscribeFromAchievementsEvents();
        }

        private void PrestigeController_OnPrestige()
        {
            // The score submitted is the total PrestigesCount after the prestige, not an increase.
            SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.SubmitScore(PRESTIGE_RANKING, this._context.Prestige.Controller.PrestigesCount, 0L);
        }

        public void Setup(GameServicesModule context)
        {
            this._context = context;
        }

        public void Init()
        {
            UM_GameServiceManager.OnConnectionStateChnaged += this.UM_GameServiceManager_OnConnectionStateChnaged;

            // When already connected, the subscriptions are made at once, because no connection
            // event will arrive to trigger them.
            if (SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                this.SubscribeToRankingEvents();
                this.SubscribeToAchievementsEvents();
            }
            else if (!this._context.ModulesManager.IsLoaded)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
            }
        }
    }
}
