/*
 * Plays a pooled currency burst effect at a given position and adds the same amount to the
 * matching currency view. The scene's EconomyView is looked up anew on each call.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public static class EconomyViewHelper
    {
        public static void HardCurrencyExplossion(double hardCurrency, Vector3 explossionPosition)
        {
            ObjectPoolsManager.Instance.HardCurrencyExplossionEffectPool.
                Activate(hardCurrency, Camera.main.transform, explossionPosition);

            EconomyView view = Object.FindObjectOfType<EconomyView>();
            // The amount is added to the hard-currency view found through the EconomyView's own
            // EconomyModule.
            view.GetCurrencyView(view.EconomyModule.HardCurrency).Add(hardCurrency);
        }

        public static void SoftCurrencyExplossion(double softCurrency, Vector3 explossionPosition)
        {
            ObjectPoolsManager.Instance.SoftCurrencyExplossionEffectPool.
                Activate(softCurrency, Camera.main.transform, explossionPosition);

            EconomyView view = Object.FindObjectOfType<EconomyView>();
            view.GetCurrencyView(view.EconomyModule.SoftCurrency).Add(softCurrency);
        }
    }
}
