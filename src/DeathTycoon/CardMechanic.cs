/*
 * Describes one stat effect of a card and pushes it into the card's CardsController. The effect's
 * value grows linearly with card level through GetValue. Apply adds the full value for a level in
 * one step. ApplyUpgrade adds only the step from the previous level, so upgrades applied at levels
 * 1 through n add the same total as Apply(n). Setup must bind the owning Card first, because every
 * apply path reaches the controller through it. A mechanic targets one generator or tap event by
 * index, or all of them when the index is negative.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using FMOD.Studio;

namespace com.RalleVel.DeathTycoon
{
  [Serializable]
  public class CardMechanic
  {
    /// <summary>
    /// Picks the controller method that the Apply and ApplyUpgrade switches route to.
    /// </summary>
    public enum EMechanic
    {
      GeneratorPowerMultiplier,
      GeneratorRateMultiplier,
      GeneratorUpgradeCostMultiplier,
      GeneratorImprovesUpgradeCostMultiplier,

      TapEventPowerMultiplier,
      TapEventDurationIncrement,
      TapEventChanceIncrement,
      TapEventWaitDurationDecrement,

      OfflineRewardMultiplier,

      PrestigeSoftCurrencyIncrement,
    }

    [SerializeField] private CardMechanic.EMechanic _mechanic;
    /// <summary>
    /// Value at level 1; GetValue adds _levelIncrement for each level above 1.
    /// </summary>
    [SerializeField] private float _baseValue;
    /// <summary>
    /// Amount added per level beyond the first, and the amount that each ApplyUpgrade call above
    /// level 1 adds.
    /// </summary>
    [SerializeField] private float _levelIncrement;
    [SerializeField] private Sprite _icon;
    /// <summary>
    /// Localized text cached on first read; not serialized, so each load looks it up again.
    /// </summary>
    [ShowInInspector, HideInEditorMode] [NonSerialized] private string _description;
    /// <summary>
    /// Negative means the mechanic affects every generator or tap event; otherwise it indexes the
    /// controller's modifier arrays and must be in range.
    /// </summary>
    [SerializeField] [ValueDropdown("TargetList")] [ShowIf("EditorNeedsTarget")] private int _targetIndex = -1;

    /// <summary>
    /// Owning card, bound by Setup; null until then.
    /// </summary>
    private Card _card;

    #region Properties

    public Card Card => _card;
    public CardMechanic.EMechanic Mechanic => _mechanic;
    /// <summary>
    /// Target index if the mechanic aims at a single target. -1 if it's a global mechanic.
    /// </summary>
    public int TargetIndex => _targetIndex;

    /// <summary>
    /// Widened from the stored float.
    /// </summary>
    public double BaseValue => _baseValue;
    public float LevelIncrement => _levelIncrement;

    public Sprite Icon => _icon;

    /// <summary>
    /// Looks up the key "Mechanic.&lt;name&gt;.Description". An empty result is not cached, so the
    /// lookup is retried on the next read.
    /// </summary>
    public string Description
    {
      get
      {
        if (string.IsNullOrEmpty(_description))
        {
          _description = I2.Loc.ScriptLocalization.Get($"Mechanic.{_mechanic.ToString()}.Description");
        }
        return _description;
      }
    }

    #endregion

    #region Methods

    #region Apply Card Methods

    /// <summary>
    /// Adds the full level value. A negative target sends it to every generator through the global
    /// method, otherwise to the single indexed generator. Power values stay double, while the other
    /// generator and tap paths cast to float to match the controller's parameters.
    /// </summary>
    private void ApplyGeneratorPowerMultiplier(byte level)
    {
      var value = this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalPowerMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorPowerMultiplier(value, _targetIndex);
    }
    private void ApplyGeneratorRateMultiplier(byte level)
    {
      var value = (float)this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalRateMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorRateMultiplier(value, _targetIndex);
    }
    private void ApplyGeneratorUpgradeCostMultiplier(byte level)
    {
      var value = (float)this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalUpgradeCostMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorUpgradeCostMultiplier(value, _targetIndex);
    }

    private void ApplyTapEventPowerMultiplier(byte level)
    {
      var value = this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalPowerMultiplier(value);
      else
        _card.Context.Controller.AddTapEventPowerMultiplier(value, _targetIndex);
    }
    private void ApplyTapEventDurationIncrement(byte level)
    {
      var value = (float)this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalDurationIncrement(value);
      else
        _card.Context.Controller.AddTapEventDurationIncrement(value, _targetIndex);
    }
    private void ApplyTapEventChanceIncrement(byte level)
    {
      var value = (float)this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalChanceIncrement(value);
      else
        _card.Context.Controller.AddTapEventChanceIncrement(value, _targetIndex);
    }
    private void ApplyTapEventWaitDurationIncrement(byte level)
    {
      var value = (float)this.GetValue(level);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalWaitDurationIncrement(value);
      else
        _card.Context.Controller.AddTapEventWaitDurationIncrement(value, _targetIndex);
    }

    /// <summary>
    /// Offline and prestige mechanics ignore the target index because the controller has no
    /// per-item variant for them.
    /// </summary>
    private void ApplyOfflineRewardMultiplier(byte level)
    {
      var value = (float)this.GetValue(level);

      _card.Context.Controller.AddOfflineRewardMultiplier(value);
    }

    private void ApplyPrestigeRewardIncrement(byte level)
    {
      var value = (float)this.GetValue(level);

      _card.Context.Controller.AddPrestigeRewardIncrement(value);
    }

    #endregion

    #region Apply Upgrade Methods

    /// <summary>
    /// Adds only the change for reaching this level: the base value at level 1, the increment at
    /// any higher level. For example, with base 0.5 and increment 0.1, upgrades at levels 1, 2 and
    /// 3 add 0.5, 0.1 and 0.1, totalling 0.7, which equals GetValue(3). The level is not compared
    /// with any previous one, so each call must match exactly one level step.
    /// </summary>
    private void ApplyGeneratorPowerMultiplierUpgrade(byte level)
    {
      var value = level == 1 ? _baseValue : _levelIncrement;

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalPowerMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorPowerMultiplier(value, _targetIndex);
    }
    private void ApplyGeneratorRateMultiplierUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalRateMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorRateMultiplier(value, _targetIndex);
    }
    private void ApplyGeneratorUpgradeCostMultiplierUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      if (_targetIndex < 0)
        _card.Context.Controller.AddGeneratorsGlobalUpgradeCostMultiplier(value);
      else
        _card.Context.Controller.AddGeneratorUpgradeCostMultiplier(value, _targetIndex);
    }

    private void ApplyTapEventPowerMultiplierUpgrade(byte level)
    {
      var value = level == 1 ? _baseValue : _levelIncrement;

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalPowerMultiplier(value);
      else
        _card.Context.Controller.AddTapEventPowerMultiplier(value, _targetIndex);
    }
    private void ApplyTapEventDurationIncrementUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalDurationIncrement(value);
      else
        _card.Context.Controller.AddTapEventDurationIncrement(value, _targetIndex);
    }
    private void ApplyTapEventChanceIncrementUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalChanceIncrement(value);
      else
        _card.Context.Controller.AddTapEventChanceIncrement(value, _targetIndex);
    }
    private void ApplyTapEventWaitDurationIncrementUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      if (_targetIndex < 0)
        _card.Context.Controller.AddTapEventsGlobalWaitDurationIncrement(value);
      else
        _card.Context.Controller.AddTapEventWaitDurationIncrement(value, _targetIndex);
    }

    private void ApplyOfflineRewardMultiplierUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      _card.Context.Controller.AddOfflineRewardMultiplier(value);
    }

    private void ApplyResetRewardIncrementUpgrade(byte level)
    {
      var value = (float)(level == 1 ? _baseValue : _levelIncrement);

      _card.Context.Controller.AddPrestigeRewardIncrement(value);
    }

    #endregion

    /// <summary>
    /// Must be called before Apply or ApplyUpgrade.
    /// </summary>
    public void Setup(Card card)
    {
      _card = card;
    }

    /// <summary>
    /// Applies the cumulative value for the given level in one call. Controller totals accumulate,
    /// so calling Apply twice for the same level adds the value twice. Level 0 applies nothing.
    /// </summary>
    public void Apply(byte level)
    {
      if (level <= 0)
        return;

      switch (_mechanic)
      {
        case EMechanic.GeneratorPowerMultiplier:
          this.ApplyGeneratorPowerMultiplier(level); break;
        case EMechanic.GeneratorRateMultiplier:
          this.ApplyGeneratorRateMultiplier(level); break;
        case EMechanic.GeneratorUpgradeCostMultiplier:
          this.ApplyGeneratorUpgradeCostMultiplier(level); break;
        case EMechanic.TapEventPowerMultiplier:
          this.ApplyTapEventPowerMultiplier(level); break;
        case EMechanic.TapEventDurationIncrement:
          this.ApplyTapEventDurationIncrement(level); break;
        case EMechanic.TapEventChanceIncrement:
          this.ApplyTapEventChanceIncrement(level); break;
        case EMechanic.TapEventWaitDurationDecrement:
          this.ApplyTapEventWaitDurationIncrement(level); break;
        case EMechanic.OfflineRewardMultiplier:
          this.ApplyOfflineRewardMultiplier(level); break;
        case EMechanic.PrestigeSoftCurrencyIncrement:
          this.ApplyPrestigeRewardIncrement(level); break;
        default:
          break;
      }
    }
    /// <summary>
    /// Upgrade counterpart of Apply that routes the same mechanics to their per-step methods.
    /// </summary>
    public void ApplyUpgrade(byte level)
    {
      if (level <= 0)
        return;

      switch (_mechanic)
      {
        case EMechanic.GeneratorPowerMultiplier:
          this.ApplyGeneratorPowerMultiplierUpgrade(level); break;
        case EMechanic.GeneratorRateMultiplier:
          this.ApplyGeneratorRateMultiplierUpgrade(level); break;
        case EMechanic.GeneratorUpgradeCostMultiplier:
          this.ApplyGeneratorUpgradeCostMultiplierUpgrade(level); break;
        case EMechanic.TapEventPowerMultiplier:
          this.ApplyTapEventPowerMultiplierUpgrade(level); break;
        case EMechanic.TapEventDurationIncrement:
          this.ApplyTapEventDurationIncrementUpgrade(level); break;
        case EMechanic.TapEventChanceIncrement:
          this.ApplyTapEventChanceIncrementUpgrade(level); break;
        case EMechanic.TapEventWaitDurationDecrement:
          this.ApplyTapEventWaitDurationIncrementUpgrade(level); break;
        case EMechanic.OfflineRewardMultiplier:
          this.ApplyOfflineRewardMultiplierUpgrade(level); break;
        case EMechanic.PrestigeSoftCurrencyIncrement:
          this.ApplyResetRewardIncrementUpgrade(level); break;
        default:
          break;
      }
    }

    /// <summary>
    /// Linear in level: 0 at level 0, otherwise base + increment × (level − 1). For example, base
    /// 1.5, increment 0.25 and level 4 give 1.5 + 0.75 = 2.25. The sum is computed in float
    /// arithmetic and widened to double on return.
    /// </summary>
    public double GetValue(byte level)
    {
      return level == 0 ? 0 : this._baseValue + (this._levelIncrement * (level - 1));
    }
    #endregion
  }
}
