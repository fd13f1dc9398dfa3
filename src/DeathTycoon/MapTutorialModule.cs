/*
 * Holds the map tutorial's view and game-state dependencies and passes itself to its controller in
 * Setup. InitComponents then starts the controller, which shows the intro view.
 */
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Snaps;
using com.RalleVel.GameFramework.Generators.Improves;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon {
  public class MapTutorialModule:Module {
    #region Serialized
    [SerializeField, BoxGroup("Components")] private MapTutorialController _controller;
    [SerializeField, BoxGroup("Modules Dependencies")] private GameStateModule _gameStateModule;
    
    [SerializeField, BoxGroup("Views Dependencies")] private IntroView _introView;
    [SerializeField, BoxGroup("Views Dependencies")] private PrestigeView _prestigeView;
    #endregion

    #region Properties
    public MapTutorialController Controller => _controller;
    public GameStateModule GameStateModule => _gameStateModule;

    public IntroView IntroView => _introView;
    public PrestigeView PrestigeView => _prestigeView;
    #endregion

    #region Controller
    protected override void InitComponents() {
      _controller.Init();
    }

    /// <summary>
    /// This must run before InitComponents, because the controller's Init reads the module stored
    /// here.
    /// </summary>
    public override void Setup(ModulesManager gameManager) {
      base.Setup(gameManager);
      _controller.Setup(this);
    }
    #endregion
  }
}
