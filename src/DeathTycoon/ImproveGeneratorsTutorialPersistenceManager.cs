/*
 * Binds the generic persistence manager to this tutorial module and its save data type.
 */
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Abilities;

namespace com.RalleVel.DeathTycoon {
  public class ImproveGeneratorsTutorialPersistenceManager:PersistenceManager<ImproveGeneratorsTutorialModule, ImproveGeneratorsTutorialSaveData> {
  }
}
