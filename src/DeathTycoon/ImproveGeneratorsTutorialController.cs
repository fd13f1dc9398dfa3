/*
 * Drives the tutorial step that teaches buying the first improvement. Init looks up the currency
 * view for the improvements' purchase currency and watches it. Whenever entry 0 of
 * CurrentImprovements becomes affordable, the tutorial begins: it enables the improves button and
 * view, then shows a story followed by a pointing hand on the first panel's purchase button. If
 * that cost becomes unaffordable again, the tutorial stops. Applying an improvement ends it and
 * tells the module to complete. Setup must run before Init, because Init reads the module that
 * Setup stores.
 */
using com.RalleVel.GameFramework.Generators.Currencies;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Game;
using UnityEngine;
using Sirenix.OdinInspector;
using I2.Loc;

namespace com.RalleVel.DeathTycoon {
  public class ImproveGeneratorsTutorialController:MonoBehaviour {
    #region Serialized
    [SerializeField, BoxGroup("UI")] private Button _improvesButton;
    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _improveGeneratorStoryText;
    [SerializeField, BoxGroup("Texts"), TermsPopup] private string _improveGeneratorActionTextKey;
    #endregion

    #region Properties
    #endregion

    #region Fields
    /// <summary>
    /// True from BeginTutorial until StopTutorial. The currency handler checks it so that begin and
    /// stop each run once each time the balance crosses the cost.
    /// </summary>
    private bool _isActive;
    private ImproveGeneratorsTutorialModule _context;
    private CurrencyView _purchaseCurrencyView;
    #endregion

    #region Unity functions
    /// <summary>
    /// Unsubscribes in case the component is destroyed before EndTutorial has removed these
    /// handlers. Removing a handler that was never added does nothing.
    /// </summary>
    private void OnDestroy() {
      if(_purchaseCurrencyView != null) {
        _purchaseCurrencyView.OnCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;
      }
      if(_context != null && _context.ImprovesView != null) {
        if(_context.ImproveGeneratorsModule != null && _context.ImproveGeneratorsModule.Progression != null) {
          _context.ImproveGeneratorsModule.Progression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementApplied;
        }
        _context.ImprovesView.OnShow -= ImprovesView_OnShow;
        _context.ImprovesView.OnHide -= ImprovesView_OnHide;
      }
    }

    #endregion

    #region Functions
    /// <summary>
    /// Both subscriptions are made before the affordability check, so later currency changes or an
    /// applied improvement still reach this component. The cost comes from entry 0 of
    /// CurrentImprovements, so that list must not be empty. When the cost is unaffordable, the
    /// improves button stays disabled until the currency handler begins the tutorial.
    /// </summary>
    private void WaitForSoftCurrency() {
      _purchaseCurrencyView.OnCurrencyChange += SoftCurrencyView_OnSoftCurrencyChange;
      _context.ImproveGeneratorsModule.Progression.OnImprovementApplied += ImproveGeneratorsProgression_OnImprovementApplied;

      if(_purchaseCurrencyView.CanSpend(_context.ImproveGeneratorsModule.Progression.CurrentImprovements[0].PurchaseCost)) {
        BeginTutorial();
      }
      else {
        _improvesButton.Enabled = false;
      }
    }

    /// <summary>
    /// Show and hide handlers are attached here rather than in Init, so reopening the improves view
    /// replays the tutorial only while it is active. If the view is already open, the tutorial is
    /// shown at once.
    /// </summary>
    private void BeginTutorial() {
      _isActive = true;

      _improvesButton.Enabled = true;
      _context.ImprovesView.Enabled = true;
      _context.ImprovesView.OnShow += ImprovesView_OnShow;
      _context.ImprovesView.OnHide += ImprovesView_OnHide;

      if(_context.ImprovesView.IsVisible) {
        ShowTutorial();
      }
    }

    /// <summary>
    /// Scrolling is turned off so the first panel, taken as child 0 of the panels content, stays
    /// under the hand. The hand and action prompt appear only after the story is dismissed, through
    /// the callback.
    /// </summary>
    private void ShowTutorial() {
      ImprovePanel improve0Panel = _context.ImprovesView.Screen.ImprovesPanelsContent.GetChild(0).GetComponent<ImprovePanel>();

      _context.ImprovesView.Screen.ImprovesScrollRect.enabled = false;
      GameStateManager.IsTutorialActive = true;

      _context.TutorialView.ShowStory(_improveGeneratorStoryText, () => {
        _context.TutorialView.ShowUiHand(improve0Panel.PurchaseButton.RectTransform, new Vector3(0.1f, 0.1f, 0f), 125f, new Vector3(0.6f, 0.6f, 1f));
        _context.TutorialView.HideStory();
        _context.TutorialView.ShowAction(_improveGeneratorActionTextKey, false);
      }, false);
    }

    /// <summary>
    /// Undoes BeginTutorial and ShowTutorial but keeps the currency and progression subscriptions,
    /// so the tutorial can begin again once the cost is affordable. Scrolling is restored here only
    /// if the view is visible.
    /// </summary>
    private void StopTutorial() {
      _isActive = false;

      _improvesButton.Enabled = false;
      if(_context.ImprovesView.IsVisible) {
        _context.ImprovesView.Screen.ImprovesScrollRect.enabled = true;
      }
      GameStateManager.IsTutorialActive = false;
      _context.ImprovesView.OnShow -= ImprovesView_OnShow;
      _context.ImprovesView.OnHide -= ImprovesView_OnHide;
      _context.TutorialView.HideStory();
      _context.TutorialView.HideUiHand();
      _context.TutorialView.HideAction();
    }

    /// <summary>
    /// StopTutorial disables the improves button, so it is enabled again here, and scrolling is
    /// restored even if the view is hidden. Complete disposes the module, which destroys this
    /// component.
    /// </summary>
    private void EndTutorial() {
      StopTutorial();
      _improvesButton.Enabled = true;
      _context.ImprovesView.Screen.ImprovesScrollRect.enabled = true;
      _purchaseCurrencyView.OnCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;
      _context.ImproveGeneratorsModule.Progression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementApplied;
      GameStateManager.IsTutorialActive = false;
      _context.TutorialView.Clean();
      _context.Complete();
    }
    #endregion

    #region Events
    /// <summary>
    /// An applied improvement finishes the tutorial even while it is stopped, because this
    /// subscription survives StopTutorial.
    /// </summary>
    private void ImproveGeneratorsProgression_OnImprovementApplied(Improve improve, Improve createdImprove) {
      EndTutorial();
    }

    /// <summary>
    /// Example: with a cost of 100, a balance rising from 80 to 120 begins the tutorial, and a
    /// later drop to 90 stops it. Further changes on the same side of the cost do nothing because
    /// of _isActive.
    /// </summary>
    private void SoftCurrencyView_OnSoftCurrencyChange() {
      if(_purchaseCurrencyView.CanSpend(_context.ImproveGeneratorsModule.Progression.CurrentImprovements[0].PurchaseCost)) {
        if(!_isActive) {
          BeginTutorial();
        }
      }
      else if(_isActive) {
        StopTutorial();
      }
    }

    /// <summary>
    /// Clears any hand left from an earlier showing before ShowTutorial replays the story.
    /// </summary>
    private void ImprovesView_OnShow() {
      _context.TutorialView.HideUiHand();
      ShowTutorial();
    }

    private void ImprovesView_OnHide() {
      _context.TutorialView.HideStory();
    }
    #endregion

    #region Public
    /// <summary>
    /// Until the tutorial is completed, the improves view and its button start disabled.
    /// IsCompleted must already be loaded from persistence when this runs.
    /// </summary>
    public void Setup(ImproveGeneratorsTutorialModule context) {
      _context = context;
      _context.ImprovesView.Enabled = context.IsCompleted;
      _improvesButton.Enabled = context.IsCompleted;
    }
    
    public void Init() {
      _purchaseCurrencyView = _context.EconomyView.GetCurrencyView(_context.ImproveGeneratorsModule.PurchaseCurrency);
      WaitForSoftCurrency();
    }

    #endregion
  }
}
