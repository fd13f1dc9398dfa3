/*
 * Teaches buying the first generator. It waits for the tutorial camera to finish its automatic
 * move, then locks camera movement and marks the tutorial as active. If the player lacks funds, a
 * story and a currency gift worth generator 0's upgrade cost come first; otherwise that part is
 * skipped. A second story then highlights generator panel 0 and points at its purchase button. The
 * first level change of that generator records the purchase, shows the building and completes the
 * module. Each stage records its first-time-flow step on the game state module.
 */
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Generators.Hires;
using com.RalleVel.GameFramework.Generators.Currencies;
using com.RalleVel.GameFramework.Abilities;
using com.RalleVel.GameFramework.Game;
using UnityEngine;
using Sirenix.OdinInspector;

namespace com.RalleVel.DeathTycoon {
  public class PurchaseGeneratorTutorialController:MonoBehaviour {
    #region Serialized
    [SerializeField, BoxGroup("UI")] private Canvas[] _showCanvas;
    [SerializeField, BoxGroup("UI")] private Transform[] _hideComponents;

    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _getSoftCurrencyStoryTexts;
    [SerializeField, BoxGroup("Texts"), I2.Loc.TermsPopup] private string _getSoftCurrencyActionTextKey;
    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _purchaseGeneratorStoryTexts;
    [SerializeField, BoxGroup("Texts"), I2.Loc.TermsPopup] private string _purchaseGeneratorActionTextKey;
    #endregion

    #region Properties
    #endregion

    #region Fields
    private PurchaseGeneratorTutorialModule _context;
    private GeneratorPanel _generator0Panel;
    #endregion

    #region Unity functions
    /// <summary>
    /// Removes the camera handler in case the component is destroyed before the automatic move
    /// ends.
    /// </summary>
    private void OnDestroy() {
      if(_context != null && _context.TutorialView != null) {
        _context.TutorialView.DraggableCamera.OnAutoMoveEnd -= DraggableCamera_OnAutoMoveEnd;
      }
    }

    #endregion

    #region Functions
    private void ShowTutorial() {
      _context.TutorialView.DraggableCamera.MovementLocked = true;
      GameStateManager.IsTutorialActive = true;
      GetPurchaseCurrencyStep();
    }

    private void GetPurchaseCurrencyStep() {
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_4);
      // Example: with a balance of 30 and an upgrade cost of 50, the gift path runs and grants 50.
      // With a balance of exactly 50 the check is false and the gift is skipped.
      if(_context.GeneratorsModule.PurchaseCurrency.Value < _context.GeneratorsModule.Controller.Generators[0].UpgradeCost) {
        _context.TutorialView.ShowStory(_getSoftCurrencyStoryTexts, () => {
          _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_4_1);
          _context.TutorialView.HideStory();
          _context.TutorialView.ShowAction(_getSoftCurrencyActionTextKey, true);
          _context.TutorialView.ShowCanvas(_showCanvas);
          // The gift callback moves on to the purchase step. Show_money is registered right after
          // the gift is set up, ahead of Press_money in the callback.
          _context.TutorialView.ShowCurrencyGift(
            _context.EconomyView.GetCurrencyView(_context.GeneratorsModule.PurchaseCurrency),
            _context.GeneratorsModule.Controller.Generators[0].UpgradeCost, 
            () => {
              _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_money);
              _context.TutorialView.HideAction();
              PurchaseGeneratorStep();
            }
          );
          
          _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_money);
        }, true);
      }
      else { /// Si ya tiene puntos anda directo al siguiente step
        // The three steps the gift path would have recorded are still registered in the same
        // order, so the step sequence stays complete.
        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_4_1);
        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_money);
        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_money);

        _context.TutorialView.ShowCanvas(_showCanvas);
        PurchaseGeneratorStep();
      }
    }

    private void PurchaseGeneratorStep() {
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_5);
      // The panel, hand and level listener are set up only after the story is dismissed.
      // _generator0Panel is stored so the level handler can reach the same panel.
      _context.TutorialView.ShowStory(_purchaseGeneratorStoryTexts, () => {
        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_5_1);
        _context.TutorialView.HideStory();
        _context.TutorialView.ShowAction(_purchaseGeneratorActionTextKey, true);

        _generator0Panel = _context.GeneratorsView.GeneratorsPanels[0];
        _context.TutorialView.ShowGeneratorPanel(_generator0Panel);
        _context.TutorialView.ShowUiHand((RectTransform)_generator0Panel.PurchaseButton.Transform, new Vector3(-0.4f, 0.12f, 0f), 330f, new Vector3(2.2f, 2.2f, 0f));
        _generator0Panel.Generator.OnLevelChange += Generator0_OnLevelChange;
      }, true);
    }

    private void Generator0_OnLevelChange(uint change) {
      // Unsubscribes first, so only the first level change ends the tutorial; normally that change
      // is the purchase.
      _generator0Panel.Generator.OnLevelChange -= Generator0_OnLevelChange;
      _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_bakery);
      _context.TutorialView.HideAction();
      _context.TutorialView.ShowBuilding(_generator0Panel);
      EndTutorial();
    }

    /// <summary>
    /// Complete disposes the module, which destroys this component.
    /// </summary>
    private void EndTutorial() {
      _context.TutorialView.HideUiHand();
      GameStateManager.IsTutorialActive = false;
      _context.Complete();
    }

    private void DraggableCamera_OnAutoMoveEnd() {
      // The handler removes itself before starting the tutorial, so it runs only once.
      _context.TutorialView.DraggableCamera.OnAutoMoveEnd -= DraggableCamera_OnAutoMoveEnd;
      ShowTutorial();
    }
    #endregion

    #region Public
    public void Setup(PurchaseGeneratorTutorialModule context) {
      _context = context;
    }
    
    /// <summary>
    /// Needs the module stored by Setup. Nothing else happens until the camera's automatic move
    /// ends.
    /// </summary>
    public void Init() {
      _context.TutorialView.DraggableCamera.OnAutoMoveEnd += DraggableCamera_OnAutoMoveEnd;
    }

    #endregion
  }
}
