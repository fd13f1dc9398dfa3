/*
 * Wires the improve-generators tutorial. Setup loads the saved completion flag and then hands the
 * module to its controller, and InitComponents starts the controller. Complete saves the finished
 * state, raises OnComplete and then destroys the controller and persistence components.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators.Improves;
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon {
  public class ImproveGeneratorsTutorialModule:TutorialModule {
    #region Serialized
    [SerializeField, BoxGroup("Components")] private ImproveGeneratorsTutorialController _controller;
    [SerializeField, BoxGroup("Components")] private ImproveGeneratorsTutorialPersistenceManager _persistence;

    [SerializeField, BoxGroup("Views Dependencies")] private ImprovesView _improvesView;
    [SerializeField, BoxGroup("Views Dependencies")] private EconomyView _economyView;
    [SerializeField, BoxGroup("Views Dependencies")] private TutorialView _tutorialView;
    #endregion

    #region Properties
    public ImproveGeneratorsModule ImproveGeneratorsModule => _improvesView.ImproveGeneratorsModule;
    public ImprovesView ImprovesView => _improvesView;
    public EconomyView EconomyView => _economyView;
    public TutorialView TutorialView => _tutorialView;
    #endregion

    #region Events
    public override event Action OnComplete;
    #endregion
    #region Module
    protected override void InitComponents() {
      _controller.Init();
    }

    protected override void Dispose() {
      Destroy(_controller);
      Destroy(_persistence);
    }

    /// <summary>
    /// The completion flag is read before the controller's Setup, because the controller enables or
    /// disables the improves view and button from IsCompleted.
    /// </summary>
    public override void Setup(ModulesManager gameManager) {
      base.Setup(gameManager);
      _persistence.Setup(this);
      _isCompleted = _persistence.Data.IsComplete;
      _controller.Setup(this);
      _persistence.Clear();
    }

    /// <summary>
    /// The flag is set before SaveAsync, since Fill copies IsCompleted into the save data.
    /// OnComplete is raised before Dispose, so listeners run while the components still exist.
    /// </summary>
    public override void Complete() {
      _isCompleted = true;
      _persistence.SaveAsync();
      _persistence.Clear();
      OnComplete?.Invoke();
      Dispose();
    }
    #endregion
  }
}
