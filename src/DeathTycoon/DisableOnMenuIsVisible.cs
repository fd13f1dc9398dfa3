/*
 * Deactivates its own GameObject whenever the MenuView singleton shows and reactivates it when
 * that view hides. It subscribes in Start and, on destroy, unsubscribes only if a MenuView
 * instance still exists.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class DisableOnMenuIsVisible : BetterBehaviour
    {
        private void OnDestroy()
        {
            if (Singleton<MenuView>.HasInstance)
            {
                Singleton<MenuView>.Instance.OnShow -= MenuView_OnShow;
                Singleton<MenuView>.Instance.OnHide -= MenuView_OnHide;
            }
        }

        private void Start()
        {
            Singleton<MenuView>.Instance.OnShow += MenuView_OnShow;
            Singleton<MenuView>.Instance.OnHide += MenuView_OnHide;
        }

        /// <summary>
        /// The handlers stay subscribed while this object is inactive, which is what lets
        /// MenuView_OnHide turn it back on.
        /// </summary>
        private void MenuView_OnShow()
        {
            gameObject.SetActive(false);
        }

        private void MenuView_OnHide()
        {
            gameObject.SetActive(true);
        }
    }
}
