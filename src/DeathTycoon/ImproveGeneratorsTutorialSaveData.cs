/*
 * Saved state of the improve-generators tutorial: a single completion flag, serialized with
 * MessagePack and copied from the module by Fill.
 */
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Abilities;
using MessagePack;

namespace com.RalleVel.DeathTycoon {
  [MessagePackObject]
  public class ImproveGeneratorsTutorialSaveData:ISaveData<ImproveGeneratorsTutorialModule> {
    #region Core fields
    private bool _isComplete;

    #endregion
    #region Properties
    /// <summary>
    /// Key 0 is the serialized slot for this flag; changing it would stop older saves from mapping
    /// onto it.
    /// </summary>
    [Key(0)] public bool IsComplete { get => _isComplete; set => _isComplete = value; }
    #endregion
    #region Public
    public void Fill(ImproveGeneratorsTutorialModule context) {
      _isComplete = context.IsCompleted;
    }
    #endregion
  }
}
