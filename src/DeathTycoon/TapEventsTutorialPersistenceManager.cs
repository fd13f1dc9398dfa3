/*
 * Binds the tap-events tutorial module to its save data type.
 */
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Abilities;

namespace com.RalleVel.DeathTycoon {
  public class TapEventsTutorialPersistenceManager:PersistenceManager<TapEventsTutorialModule, TapEventsTutorialSaveData> {
  }
}
