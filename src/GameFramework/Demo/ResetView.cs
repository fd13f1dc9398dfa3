using TMPro;
using UnityEngine;

namespace com.RalleVel.GameFramework.Demo
{
    /// <summary>
    /// Resets progression, then reloads the game scene so that every view rebuilds from the reset
    /// state.
    /// </summary>
    public class ResetView : Singleton<MoneyView>
    {
        public void Reset()
        {
            // ResetProgression is initialized before ResetController.Reset is called.
            Singleton<GameFramework.Reset.ResetProgression>.Instance.Initialize();
            Singleton<GameFramework.Reset.ResetController>.Instance.Reset();
            GlobalSingleton<ScenesManager>.Instance.LoadScene(ScenesManager.Scene.GameScene);
        }
    }
}
