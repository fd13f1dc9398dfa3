/*
 * Keeps its game object visible only once the prestige controller reports that a prestige is
 * available. If the module is not yet initialized, it waits for initialization. If no prestige is
 * available yet, it waits for the availability event. Each handler unsubscribes itself after
 * firing, so every wait happens at most once.
 */
using com.RalleVel.GameFramework.Prestige;
using DG.Tweening;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PrestigeNotification : BetterBehaviour
    {
        [SerializeField]
        private PrestigeModule _prestigeModule;

        private void OnDestroy()
        {
            // The check skips unsubscribing when there is no controller to detach from.
            if (_prestigeModule.Controller != null)
            {
                _prestigeModule.OnInitialize -= PrestigeModule_OnInitialize;
                _prestigeModule.Controller.OnPrestigeAvailable -= PrestigeController_OnPrestigeAvailable;
            }
        }

        private void Start()
        {
            if (_prestigeModule.IsInitialized)
            {
                SetResetNotification();
            }
            else
            {
                // The object is hidden while waiting. The subscription lives on the module, so the
                // handler can still reactivate it.
                gameObject.SetActive(false);
                _prestigeModule.OnInitialize += PrestigeModule_OnInitialize;
            }
        }

        private void SetResetNotification()
        {
            if (_prestigeModule.Controller.PrestigeAvailable)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
                _prestigeModule.Controller.OnPrestigeAvailable += PrestigeController_OnPrestigeAvailable;
            }
        }

        private void PrestigeModule_OnInitialize()
        {
            _prestigeModule.OnInitialize -= PrestigeModule_OnInitialize;

            SetResetNotification();
        }

        private void PrestigeController_OnPrestigeAvailable()
        {
            // Once shown, this class never hides the object again.
            _prestigeModule.Controller.OnPrestigeAvailable -= PrestigeController_OnPrestigeAvailable;

            gameObject.SetActive(true);
        }
    }
}
