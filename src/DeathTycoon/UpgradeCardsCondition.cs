/*
 * Mission condition that counts card upgrades. UpgradeCardsCondition is the serialized definition
 * and creates a controller in one of two ways: fresh, with its target taken from the equation, or
 * restored, with a saved target and progress. The controller listens to level changes of every
 * card that exists when it is built and counts each change that leaves a card above level 1. It
 * raises OnComplete once the count reaches the target, and Dispose detaches it from the cards and
 * clears its listeners.
 */
using System;
using com.RalleVel.GameFramework;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  [Serializable]
  public class UpgradeCardsCondition : ICondition
  {
    [SerializeField] private IEquation _upgradesNeededEquation;

    #region Properties
    public IEquation UpgradesNeededEquation => _upgradesNeededEquation;
    #endregion

    public IConditionController GetController(ModulesManager gameManager)
    {
      return new UpgradeCardsConditionController(this, gameManager);
    }
    public IConditionController GetController(ModulesManager gameManager, double completeValue, double progress)
    {
      return new UpgradeCardsConditionController(this, gameManager, completeValue, progress);
    }
  }

  public class UpgradeCardsConditionController : IConditionController
  {
    private CardsModule _context;
    private UpgradeCardsCondition _condition;
    private bool _completed;
    private double _completeValue;
    private double _progress;

    #region Properties
    public string Description => string.Format(I2.Loc.ScriptLocalization.Get("Mission.CardUpgrades.Description"), _completeValue);
    public double CompleteValue => _completeValue;
    public double Progress => _progress;

    #endregion

    #region Events
    public event Action<IConditionController> OnProgress;
    public event Action<IConditionController> OnComplete;

    #endregion

    #region Constructors
    public UpgradeCardsConditionController(UpgradeCardsCondition condition, ModulesManager gameManager)
    {
      this._context = gameManager.GetModule<CardsModule>();

      this._condition = condition;

      this._completeValue = _condition.UpgradesNeededEquation.Calc();

      // Only cards present now are watched; cards added to the controller later don't count.
      foreach (var card in this._context.Controller.Cards.Values)
        card.OnLevelChange += Card_OnLevelChange;
    }
    public UpgradeCardsConditionController(UpgradeCardsCondition condition, ModulesManager gameManager, double completeValue, double progress)
    {
      this._context = gameManager.GetModule<CardsModule>();

      this._condition = condition;

      this._completeValue = completeValue;
      this._progress = progress;

      foreach (var card in this._context.Controller.Cards.Values)
        card.OnLevelChange += Card_OnLevelChange;
    }
    ~UpgradeCardsConditionController()
    {
      Dispose();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Each event adds exactly 1, however many levels changed. A card at level 1 or lower is
    /// ignored, so its first level doesn't count.
    /// </summary>
    private void Card_OnLevelChange(Card card)
    {
      if (card.Level <= 1)
        return;

      _progress++;
      OnProgress?.Invoke(this);

      Check();
    }
    /// <summary>
    /// Completion latches: once reached, Check returns true without raising OnComplete again. A
    /// target of 0 completes on the first Check.
    /// </summary>
    public bool Check()
    {
      if (this._completed)
        return true;

      if (_progress >= _completeValue)
      {
        _completed = true;
        OnComplete?.Invoke(this);
      }

      return _completed;
    }

    /// <summary>
    /// Draws a new target from the equation and zeroes progress; card subscriptions stay in place.
    /// </summary>
    public void Reset()
    {
      this._completed = false;
      this._completeValue = _condition.UpgradesNeededEquation.Calc();
      this._progress = 0;
    }

    /// <summary>
    /// Clears both events and then unsubscribes from every current card. The finalizer also calls
    /// this method.
    /// </summary>
    public void Dispose()
    {
      OnProgress = null;
      OnComplete = null;

      if (this._context != null && this._context.Controller != null)
        foreach (var card in this._context.Controller.Cards.Values)
          card.OnLevelChange -= Card_OnLevelChange;
    }

    #endregion
  }
}
