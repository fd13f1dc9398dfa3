/*
 * Wires the upgrade-generator tutorial. Setup restores the saved completion flag and hands the
 * module to its controller. InitComponents starts the controller, which itself waits for the
 * modules manager to finish loading. Complete saves completion, notifies listeners and destroys
 * the controller.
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
  public class UpgradeGeneratorTutorialModule:TutorialModule {
    #region Serialized
    [SerializeField, BoxGroup("Components")] private UpgradeGeneratorTutorialController _controller;
    [SerializeField, BoxGroup("Components")] private UpgradeGeneratorTutorialPersistenceManager _persistence;

    [SerializeField, BoxGroup("Modules Dependencies")] private GameStateModule _gameStateModule;
    [SerializeField, BoxGroup("Views Dependencies")] private GeneratorsView _generatorsView;
    [SerializeField, BoxGroup("Views Dependencies")] private EconomyView _economyView;
    [SerializeField, BoxGroup("Views Dependencies")] private TutorialView _tutorialView;
    #endregion

    #region Properties
    /// <summary>
    /// Taken from the generators view, so that view must be assigned for the controller to reach
    /// generator data.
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
    /// Destroys only the controller; the persistence component is left alone.
    /// </summary>
    protected override void Dispose() {
      Destroy(_controller);
    }

    /// <summary>
    /// _isCompleted is filled from the saved data before the controller is given the module.
    /// </summary>
    public override void Setup(ModulesManager gameManager) {
      base.Setup(gameManager);
      _persistence.Setup(this);
      _isCompleted = _persistence.Data.IsComplete;
      _controller.Setup(this);
      _persistence.Clear();
    }

    /// <summary>
    /// The flag is set and saved first, listeners are notified next, and the controller is
    /// destroyed last.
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
