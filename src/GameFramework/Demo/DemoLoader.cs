/*
 * Supplies the demo's steps to the idle-game loader as MEC coroutines. It points the persistence
 * manager at the demo persistence provider, runs the base controller setup to completion before
 * initializing meta progression, and then initializes the five demo views.
 */
using System.Collections.Generic;
using com.RalleVel;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Demo;
using MEC;

namespace com.RalleVel.GameFramework.Demo
{
    public class DemoLoader : IdleGameLoader
    {
        protected override IEnumerator<float> InitializePersistence()
        {
            GlobalSingleton<PersistenceManager>.Instance.Initialize<DemoPersistenceProvider>();
            yield return 0f;
        }

        protected override IEnumerator<float> InitializeControllers()
        {
            // Waiting here means MetaProgression.Initialize only runs after the base controller
            // coroutine has fully finished.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(base.InitializeControllers()));

            Singleton<MetaProgression>.Instance.Initialize();
            yield return 0f;
        }

        protected override IEnumerator<float> InitializeViews()
        {
            Singleton<StatsView>.Instance.Initialize();
            Singleton<MoneyView>.Instance.Initialize();
            Singleton<UpgradesView>.Instance.Initialize();
            Singleton<ImprovesView>.Instance.Initialize();
            Singleton<MetaView>.Instance.Initialize();
            yield return 0f;
        }
    }
}
