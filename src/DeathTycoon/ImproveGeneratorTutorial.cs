/*
 * Walks the player through buying the first generator improvement once they can afford it, after
 * the tap-event tutorial is done. Initialize reads the saved flags, disables the improves button
 * if this tutorial is unfinished, and either waits for TapEventTutorial.OnOver or goes straight to
 * WaitForSoftCurrency. After that, soft-currency changes start or stop the tutorial depending on
 * whether the first current improvement is affordable. While the tutorial is active, each opening
 * of ImprovesView shows a story and then a pointing hand on a purchase button. Any applied
 * improvement ends it, re-enables the button, drops the subscriptions and raises OnOver.
 */
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.IdleGenerators.Improves;
using com.RalleVel.GameFramework.Localization;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Reset;
using com.RalleVel.GameFramework.UI.Animations;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
  public class ImproveGeneratorTutorial : Singleton<ImproveGeneratorTutorial>
  {
    [SerializeField, BoxGroup("UI")] private Button _improvesButton = null;
    [SerializeField, BoxGroup("UI")] private ScrollRect _scrollRect = null;

    [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _improveGeneratorStoryText = null;
    [SerializeField, BoxGroup("Texts")] private string _improveGeneratorActionTextKey = null;

    private bool _isOver = false;
    public bool IsOver { get { return _isOver; } }

    /// <summary>
    /// True between BeginTutorial and StopTutorial, so the currency handler acts only when
    /// affordability changes.
    /// </summary>
    private bool _isActive = false;

    private RectTransform _hand = null;

    public event System.Action OnOver;

    /// <summary>
    /// The static OnImprovementApplied is removed unconditionally; the instance events are removed
    /// only when their views still exist.
    /// </summary>
    private void OnDestroy()
    {
      if (EconomyView.HasInstance)
      {
        EconomyView.Instance.OnSoftCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;
      }

      ImproveGeneratorsProgression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementApplied;

      if (ImprovesView.HasInstance)
      {
        ImprovesView.Instance.OnShow -= ImprovesView_OnShow;
        ImprovesView.Instance.OnHide -= ImprovesView_OnHide;
      }
    }

    private void WaitForSoftCurrency()
    {
      EconomyView.Instance.OnSoftCurrencyChange += SoftCurrencyView_OnSoftCurrencyChange;
      // Attached before the affordability check, so any improvement applied from now on ends the
      // tutorial.
      ImproveGeneratorsProgression.OnImprovementApplied += ImproveGeneratorsProgression_OnImprovementApplied;

      if (ImproveGeneratorsProgression.Instance.CurrentImprovements[0].PurchaseCost <= EconomyController.Instance.SoftCurrency)
      {
        BeginTutorial();
      }
      else
      {
        // While the improvement is unaffordable, the button and the notification stay off until
        // the currency handler finds enough currency.
        _improvesButton.Interactable = false;

        ImprovesView.Instance.Notify(false);
      }
    }

    private void BeginTutorial()
    {
      _isActive = true;

      _improvesButton.Interactable = true;

      ImprovesView.Instance.Notify(true);

      ImprovesView.Instance.OnShow += ImprovesView_OnShow;
      ImprovesView.Instance.OnHide += ImprovesView_OnHide;

      // If the view is already open, no OnShow event will come, so the story is shown here
      // directly.
      if (ImprovesView.Instance.IsVisible)
      {
        ShowTutorial();
      }
    }

    private void ShowTutorial()
    {
      // ImprovesView is disabled while the story plays and re-enabled in the story callback, once
      // the hand and action text are in place.
      ImprovesView.Instance.Enabled = false;

      ImprovePanel improveSpeedPanel = ImprovesView.Instance.ImprovesPanelsContent.GetChild(0).GetComponent<ImprovePanel>();

      // Scrolling is locked so the targeted panel stays under the hand; StopTutorial unlocks it.
      _scrollRect.enabled = false;

      GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;
      
      Singleton<TutorialView>.Instance.ShowStory(_improveGeneratorStoryText, () =>
      {
        _hand = Singleton<TutorialView>.Instance.ShowHand(improveSpeedPanel.PurchaseButton.RectTransform, new Vector3(0.1f, 0.1f, 0f),
          125f, new Vector3(0.6f, 0.6f, 1f));

        Singleton<TutorialView>.Instance.HideStory();

        ImprovesView.Instance.Enabled = true;

        Singleton<TutorialView>.Instance.ShowAction(_improveGeneratorActionTextKey, false);
      }, false);
    }

    /// <summary>
    /// Reverses BeginTutorial and ShowTutorial when currency falls below the cost, but keeps the
    /// currency and improvement handlers so the tutorial can start again.
    /// </summary>
    private void StopTutorial()
    {
      _isActive = false;

      _improvesButton.Interactable = false;

      ImprovesView.Instance.Notify(false);

      ImprovesView.Instance.OnShow -= ImprovesView_OnShow;
      ImprovesView.Instance.OnHide -= ImprovesView_OnHide;

      if (_hand != null)
      {
        Destroy(_hand.gameObject);
        _hand = null;
      }

      Singleton<TutorialView>.Instance.HideStory();

      Singleton<TutorialView>.Instance.HideAction();

      _scrollRect.enabled = true;

      GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;
    }

    private void EndTutorial()
    {
      StopTutorial();

      // StopTutorial turned the button and the notification off; they are turned back on because
      // the tutorial is finished.
      _improvesButton.Interactable = true;

      ImprovesView.Instance.Notify(true);

      _isOver = true;

      _scrollRect.enabled = true;

      // Only at the end are these handlers removed for good.
      EconomyView.Instance.OnSoftCurrencyChange -= SoftCurrencyView_OnSoftCurrencyChange;
      ImproveGeneratorsProgression.OnImprovementApplied -= ImproveGeneratorsProgression_OnImprovementApplied;

      GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;

      if (OnOver != null)
      {
        OnOver();
      }
    }

    private void TapEventTutorial_OnOver()
    {
      Singleton<TapEventTutorial>.Instance.OnOver -= TapEventTutorial_OnOver;

      WaitForSoftCurrency();
    }

    private void ImproveGeneratorsProgression_OnImprovementApplied(Improve improve, Improve createdImprove)
    {
      EndTutorial();
    }

    /// <summary>
    /// Starts only when both the real and the displayed balances cover the cost; if either falls
    /// short, an active tutorial is stopped.
    /// </summary>
    private void SoftCurrencyView_OnSoftCurrencyChange()
    {
      // Verificar o ouro na tela e o real
      if (ImproveGeneratorsProgression.Instance.CurrentImprovements[0].PurchaseCost <= EconomyController.Instance.SoftCurrency &&
        ImproveGeneratorsProgression.Instance.CurrentImprovements[0].PurchaseCost <= EconomyView.Instance.SoftCurrency)
      {
        if (!_isActive)
        {
          BeginTutorial();
        }
      }
      else if (_isActive)
      {
        StopTutorial();
      }
    }

    private void ImprovesView_OnShow()
    {
      // Removes the hand from an earlier opening before ShowTutorial creates a new one, so hands
      // don't pile up.
      if (_hand != null)
      {
        Destroy(_hand.gameObject);
        _hand = null;
      }

      ShowTutorial();
    }

    private void ImprovesView_OnHide()
    {
      Singleton<TutorialView>.Instance.HideStory();
    }

    public void Initialize()
    {
      _isOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.ImproveTutorialOver;

      if (!_isOver && ResetController.Instance.ResetCount >= 0)
      {
        _improvesButton.Interactable = false;

        bool tapEventTutorialIsOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.TapEventTutorialOver;

        // Waits for the tap-event tutorial first if its saved flag is unset; its OnOver handler
        // then calls WaitForSoftCurrency.
        if (tapEventTutorialIsOver)
        {
          WaitForSoftCurrency();
        }
        else
        {
          ImprovesView.Instance.Notify(false);

          Singleton<TapEventTutorial>.Instance.OnOver += TapEventTutorial_OnOver;
        }
      }
      else
      {
        // With the tutorial already over, ImprovesView is simply enabled and no handlers are
        // attached.
        ImprovesView.Instance.Enabled = true;
      }
    }
  }
}
