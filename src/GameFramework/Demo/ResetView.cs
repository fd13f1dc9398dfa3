/*
 * Runs a prestige through the prestige module's controller first, and only then reloads the game
 * scene.
 */
using TMPro;
using UnityEngine;

namespace com.RalleVel.GameFramework.Demo
{
    public class ResetView : Singleton<ResetView>
    {
        public void Reset()
        {
            FindObjectOfType<Prestige.PrestigeModule>().Controller.Prestige();
            GlobalSingleton<ScenesManager>.Instance.LoadScene(ScenesManager.Scene.GameScene);
        }
    }
}
