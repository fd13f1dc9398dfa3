/*
 * Teaches upgrading the first generator. Init waits until all modules have loaded, then looks up
 * the currency view for the generators' purchase currency. Once generator 0's upgrade cost is
 * affordable, the controller listens to that generator's level. The tutorial is shown when the
 * generator is owned at level 1. Once the level passes 1, the highlights are removed, a closing
 * story plays and the module completes. An unaffordable cost defers everything to the currency
 * handler, which removes itself as soon as the cost can be spent.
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
  public class UpgradeGeneratorTutorialController:MonoBehaviour {
    #region Serialized
    [SerializeField, BoxGroup("UI")] private Canvas[] _showCanvas;
    [SerializeField, BoxGroup("UI")] private Transform[] _hideComponents;

    [SerializeField, BoxGroup("Texts"), I2.Loc.TermsPopup] private string _upgradeGeneratorActionTextKey;
    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _upgradeGeneratorStoryTexts;
    #endregion

    #region Properties
    #endregion

    #region Fields
    private UpgradeGeneratorTutorialModule _context;
    private GeneratorPanel _generator0Panel;
    private CurrencyView _generatorPurchaseCurrency;
    #endregion

    #region Unity functions
    /// <summary>
    /// Drops every subscription this component may hold; removing a handler that was not added has
    /// no effect.
    /// </summary>
    private void OnDestroy() {
      if(_generatorPurchaseCurrency != null) {
        _generatorPurchaseCurrency.OnCurrencyChange -= GeneratorPurchaseCurrencyView_OnCurrencyChange;
      }
			if(_context != null) {
        if(_context.GeneratorsModule != null && _context.GeneratorsModule.Controller != null) {
				  _context.GeneratorsModule.Controller.Generators[0].OnLevelChange -= Generator0_OnLevelChange;
        }
        if(_context.ModulesManager != null) {
          _context.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
        }
			}
    }

    #endregion

    #region Functions
    /// <summary>
    /// When the cost is affordable, the controller listens for level changes and shows the tutorial
    /// at once if generator 0 is already owned; otherwise it waits for the currency to change.
    /// Example: at level 0 nothing is shown until the purchase raises the level to 1.
    /// </summary>
    private void BeginTutorial() {
      if(_generatorPurchaseCurrency.CanSpend(_context.GeneratorsModule.Controller.Generators[0].UpgradeCost)) {
        _context.GeneratorsModule.Controller.Generators[0].OnLevelChange += Generator0_OnLevelChange;
        if(_context.GeneratorsModule.Controller.Generators[0].Level > 0) {
          ShowTutorial();
        }
      }
      else {
        _generatorPurchaseCurrency.OnCurrencyChange += GeneratorPurchaseCurrencyView_OnCurrencyChange;
      }
    }

    /// <summary>
    /// Locks the camera and highlights panel 0 with its canvases, action text and a hand on the
    /// upgrade button. The panel is stored so the level handler can hide the same one.
    /// </summary>
    private void ShowTutorial() {
      _context.TutorialView.DraggableCamera.MovementLocked = true;
      GameStateManager.IsTutorialActive = true;

      _generator0Panel = _context.GeneratorsView.GeneratorsPanels[0];

      _context.TutorialView.ShowGeneratorPanel(_generator0Panel);
      _context.TutorialView.ShowCanvas(_showCanvas);
      _context.TutorialView.ShowAction(_upgradeGeneratorActionTextKey, true);
      _context.TutorialView.ShowUiHand((RectTransform)_generator0Panel.UpgradeButton.Transform, new Vector3(-0.4f, 0.12f, 0f), 330f, new Vector3(2.2f, 2.2f, 0f));
    }

    /// <summary>
    /// Releases the camera lock and clears the tutorial view before Complete, which disposes the
    /// module and destroys this component.
    /// </summary>
    private void EndTutorial() {
      _context.TutorialView.HideStory();
      _context.TutorialView.Hide();
      _context.TutorialView.DraggableCamera.MovementLocked = false;
      _context.TutorialView.Clean();
      GameStateManager.IsTutorialActive = false;
      _context.Complete();
    }
    #endregion

    #region Events
    private void ModulesManager_OnLoadComplete() {
      // Removes itself so it runs once, then takes the same path as the loaded branch of Init.
      _context.ModulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
      
      _generatorPurchaseCurrency = _context.EconomyView.GetCurrencyView(_context.GeneratorsModule.PurchaseCurrency);
      BeginTutorial();
    }

    private void Generator0_OnLevelChange(uint change) {
      // Level 1 means the generator has just been bought, so the tutorial is shown; any level
      // above 1 means an upgrade happened. Example: going from 1 to 2 removes the listener and
      // records Press_upgrade and Show_popUp_6, and EndTutorial follows once the story ends.
      if(_context.GeneratorsModule.Controller.Generators[0].Level == 1) {
        ShowTutorial();
      }
      else if(_context.GeneratorsModule.Controller.Generators[0].Level > 1) {
        _context.GeneratorsModule.Controller.Generators[0].OnLevelChange -= Generator0_OnLevelChange;
        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_upgrade);
        _context.TutorialView.HideAction();
        _context.TutorialView.HideUiHand();
        _context.TutorialView.HideGeneratorPanel(_generator0Panel);
        _context.TutorialView.HideCanvas(_showCanvas);

        _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Show_popUp_6);
        _context.TutorialView.ShowStory(_upgradeGeneratorStoryTexts, () => {
          _context.GameStateModule.FtueStateController.RegisterFirstTimeFlowStep(FtueStateController.EFirstTimeFlowStep.Press_popUp_6_1);
          EndTutorial();
        }, true);
      }
    }
    
    private void GeneratorPurchaseCurrencyView_OnCurrencyChange() {
      // Keeps listening while the cost stays unaffordable. On the first affordable change it
      // switches to the level listener, as BeginTutorial does.
      if(_generatorPurchaseCurrency.CanSpend(_context.GeneratorsModule.Controller.Generators[0].UpgradeCost)) {
        _generatorPurchaseCurrency.OnCurrencyChange -= GeneratorPurchaseCurrencyView_OnCurrencyChange;
        _context.GeneratorsModule.Controller.Generators[0].OnLevelChange += Generator0_OnLevelChange;
        if(_context.GeneratorsModule.Controller.Generators[0].Level > 0) {
          ShowTutorial();
        }
      }
    }
    #endregion

    #region Public
    public void Setup(UpgradeGeneratorTutorialModule context) {
      _context = context;
    }
    
    public void Init() {
      // If the modules manager has already loaded, the currency view is looked up straight away;
      // otherwise the same work waits for OnLoadComplete.
      if(_context.ModulesManager.IsLoaded) {
        _generatorPurchaseCurrency = _context.EconomyView.GetCurrencyView(_context.GeneratorsModule.PurchaseCurrency);
        BeginTutorial();
      }
      else {
        _context.ModulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
      }
    }

    #endregion
  }
}
