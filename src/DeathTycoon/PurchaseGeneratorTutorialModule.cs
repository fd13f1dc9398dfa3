/*
 * Wires the purchase-generator tutorial. Setup reads the saved completion flag and gives the
 * module to its controller. InitComponents makes the controller listen for the camera's automatic
 * move. Complete persists completion, notifies listeners and destroys the controller. The
 * properties expose the views and the generators module to the controller.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Translator;
using com.RalleVel.GameFramework.Snaps;
using com.RalleVel.GameFramework.Advises;
using com.RalleVel.GameFramework.Stores;
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon {
  public class PurchaseGeneratorTutorialModule:TutorialModule {
    #region Serialized
    [SerializeField, BoxGroup("Components")] private PurchaseGeneratorTutorialController _controller;
    [SerializeField, BoxGroup("Components")] private PurchaseGeneratorTutorialPersistenceManager _persistence;

    [SerializeField, BoxGroup("Modules Dependencies")] private GameStateModule _gameStateModule;
    [SerializeField, BoxGroup("Views Dependencies")] private GeneratorsView _generatorsView;
    [SerializeField, BoxGroup("Views Dependencies")] private EconomyView _economyView;
    [SerializeField, BoxGroup("Views Dependencies")] private TutorialView _tutorialView;
    #endregion

    #region Properties
    /// <summary>
    /// The generators module is reached through the generators view rather than through a
    /// serialized reference.
    /// </summary>
    public com.RalleVel.GameFramework.Generators.GeneratorsModule GeneratorsModule => _generatorsView.GeneratorsModule;
    public GameStateModule GameStateModule => _gameStateModule;
    public GeneratorsView GeneratorsView => _generatorsView;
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

    /// <summary>
    /// Destroys only the controller; the persistence component stays in place.
    /// </summary>
    protected override void Dispose() {
      Destroy(_controller);
    }

    /// <summary>
    /// The saved flag is loaded into _isCompleted before the controller receives the module.
    /// </summary>
    public override void Setup(ModulesManager gameManager) {
      base.Setup(gameManager);
      _persistence.Setup(this);
      _isCompleted = _persistence.Data.IsComplete;
      _controller.Setup(this);
      _persistence.Clear();
    }

    /// <summary>
    /// Completion is recorded and saved before OnComplete is raised, and disposal comes last so
    /// listeners run first.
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
