/*
 * Holds the runtime effect of all cards: one modifier record per generator and per tap event, plus
 * offline and prestige totals, and the Card instances built for every location set. Setup sizes
 * the modifier arrays from the generator and tap event counts and creates the cards from saved
 * data. Init then hooks the static generator events so that generators scale their power and rate
 * by the matching modifier. Card mechanics call the Add methods, which update the stored total and
 * pass the change on to the generator, tap event, offline or prestige system.
 */
using System;
using System.Collections.Generic;
using com.RalleVel.GameFramework.Generators;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  public class CardsController : SerializedBetterBehaviour
  {
    [SerializeField] private GameFramework.IEquation _levelUpgradeCardsQuantityCostEquation;

    private CardsModule _context;
    private GeneratorModifiers[] _generatorsModifiers;
    private TapEventModifiers[] _tapEventsModifiers;

    private double _resetRewardIncrement;
    /// <summary>
    /// Starts at 1 so that the first addition gives a finite ratio in AddOfflineRewardMultiplier.
    /// </summary>
    private float _offlineRewardMultiplier = 1f;

    /// <summary>
    /// Keyed by card model; Dictionary.Add throws if two sets contain the same model.
    /// </summary>
    private Dictionary<CardModel, Card> _cards = new Dictionary<CardModel, Card>();

    #region Properties

    public GeneratorModifiers[] GeneratorsModifiers => _generatorsModifiers;
    public TapEventModifiers[] TapEventsModifiers => _tapEventsModifiers;
    public float OfflineRewardMultiplier => _offlineRewardMultiplier;
    public double ResetRewardIncrement => _resetRewardIncrement;
    public Dictionary<CardModel, Card> Cards => _cards;

    #endregion

    #region Methods

    /// <summary>
    /// Builds a Card for each regular card in the set and then one for its legendary card. When the
    /// saved data has no card list, every card gets default data. Otherwise each card's data is
    /// looked up by model key, and a card missing from the save falls back to defaults.
    /// </summary>
    private void AddLocationSetCards(CardsSet cardLocationSet, CardsSaveData cardsSaveData = null)
    {
      CardData cardData;

      for (var i = 0; i < cardLocationSet.Cards.Length; i++)
      {
        var card = new Card(_context, cardLocationSet.Cards[i]);
        if (cardsSaveData.Cards == null)
        {
          card.SetData();
        }
        else
        {
          cardData = cardsSaveData.GetCardDataByKey(card.Model.Key);
          if (cardData == null)
            card.SetData();
          else
            card.SetData(cardData);
        }

        _cards.Add(cardLocationSet.Cards[i], card);
      }

      var legendaryCard = new Card(_context, cardLocationSet.LegendaryCard);
      if (cardsSaveData.Cards == null)
      {
        legendaryCard.SetData();
      }
      else
      {
        cardData = cardsSaveData.GetCardDataByKey(legendaryCard.Model.Key);
        if (cardData == null)
          legendaryCard.SetData();
        else
          legendaryCard.SetData(cardData);
      }

      _cards.Add(cardLocationSet.LegendaryCard, legendaryCard);
    }

    /// <summary>
    /// Scales the value in place by this generator's power modifier and returns it. The generator's
    /// Index must lie within the array built in Setup.
    /// </summary>
    private double Generator_OnSetPowerMultiplier(GameFramework.Generators.Generator generator, ref double value)
    {
      value *= _generatorsModifiers[generator.Index].PowerMultiplier;
      return value;
    }

    private float Generator_OnSetRateMultiplier(GameFramework.Generators.Generator generator, ref float value)
    {
      value *= _generatorsModifiers[generator.Index].RateMultiplier;
      return value;
    }

    /// <summary>
    /// The arrays are sized from the current generator and tap event counts, so items added later
    /// have no modifier slot. Cards are built from Persistence.Data, which CardsModule sets up
    /// before calling this.
    /// </summary>
    public void Setup(CardsModule context)
    {
      _context = context;

      // Generators modifiers
      _generatorsModifiers = new GeneratorModifiers[_context.Generators.Controller.Generators.Length];
      for (int i = 0; i < _generatorsModifiers.Length; i++)
      {
        _generatorsModifiers[i] = new GeneratorModifiers();
      }

      // Taps modifiers
      _tapEventsModifiers = new TapEventModifiers[_context.TapEvents.Controller.TapEvents.Length];
      for (int i = 0; i < _tapEventsModifiers.Length; i++)
      {
        _tapEventsModifiers[i] = new TapEventModifiers();
      }

      // Cards
      var cardsSaveData = _context.Persistence.Data;
      for (int i = 0; i < _context.Manager.CardsLocationSets.Length; i++)
      {
        AddLocationSetCards(_context.Manager.CardsLocationSets[i], cardsSaveData);
      }
    }

    /// <summary>
    /// Subscribes to static generator events. The handlers index _generatorsModifiers, so Setup
    /// must have run first.
    /// </summary>
    public void Init()
    {
      Generator.OnSetPowerMultiplier += Generator_OnSetPowerMultiplier;
      Generator.OnSetRateMultiplier += Generator_OnSetRateMultiplier;
    }

    /// <summary>
    /// The int cast truncates the equation result toward zero, so 3.9 becomes 3.
    /// </summary>
    public int GetUpgradeCardsQuantityCost(int level)
    {
      return (int)_levelUpgradeCardsQuantityCostEquation.Calc(level);
    }

    /// <summary>
    /// Adds the same amount to each generator's own total, one index at a time.
    /// </summary>
    public void AddGeneratorsGlobalPowerMultiplier(double multiplier)
    {
      for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
      {
        AddGeneratorPowerMultiplier(multiplier, i);
      }
    }
    public void AddGeneratorsGlobalRateMultiplier(float multiplier)
    {
      for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
      {
        AddGeneratorRateMultiplier(multiplier, i);
      }
    }
    public void AddGeneratorsGlobalUpgradeCostMultiplier(float multiplier)
    {
      for (int i = 0; i < _context.Generators.Controller.Generators.Length; i++)
      {
        AddGeneratorUpgradeCostMultiplier(multiplier, i);
      }
    }
    /// <summary>
    /// Modifier totals add up, but the generator receives the ratio of the new total to the
    /// previous one. For example, a total of 2 plus 0.5 gives 2.5 and passes 1.25. The previous
    /// total must be nonzero for the ratio to be finite.
    /// </summary>
    public void AddGeneratorPowerMultiplier(double multiplier, int generatorIndex)
    {
      var prevPowerMultiplier = _generatorsModifiers[generatorIndex].PowerMultiplier;
      _generatorsModifiers[generatorIndex].PowerMultiplier += multiplier;

      var powerMultiplierIncrement = _generatorsModifiers[generatorIndex].PowerMultiplier / prevPowerMultiplier;

      _context.Generators.Controller.Generators[generatorIndex].ImprovePowerMultiplier(powerMultiplierIncrement);
    }
    public void AddGeneratorRateMultiplier(float multiplier, int generatorIndex)
    {
      var prevRateMultiplier = _generatorsModifiers[generatorIndex].RateMultiplier;
      _generatorsModifiers[generatorIndex].RateMultiplier += multiplier;

      var rateMultiplierIncrement = _generatorsModifiers[generatorIndex].RateMultiplier / prevRateMultiplier;

      _context.Generators.Controller.Generators[generatorIndex].ImproveRateMultiplier(rateMultiplierIncrement);
    }
    public void AddGeneratorUpgradeCostMultiplier(float multiplier, int generatorIndex)
    {
      var prevUpgradeCostMultiplier = _generatorsModifiers[generatorIndex].UpgradeCostMultiplier;
      _generatorsModifiers[generatorIndex].UpgradeCostMultiplier += multiplier;

      var upgradeCostMultiplierIncrement = _generatorsModifiers[generatorIndex].UpgradeCostMultiplier / prevUpgradeCostMultiplier;

      _context.Generators.Controller.Generators[generatorIndex].ImproveUpgradeCostMultiplier(upgradeCostMultiplierIncrement);
    }

    public void AddTapEventsGlobalPowerMultiplier(double multiplier)
    {
      for (int i = 0; i < _context.TapEvents.Controller.TapEvents.Length; i++)
      {
        AddTapEventPowerMultiplier(multiplier, i);
      }
    }
    public void AddTapEventsGlobalChanceIncrement(float multiplier)
    {
      for (int i = 0; i < _context.TapEvents.Controller.TapEvents.Length; i++)
      {
        AddTapEventChanceIncrement(multiplier, i);
      }
    }
    public void AddTapEventsGlobalDurationIncrement(float multiplier)
    {
      for (int i = 0; i < _context.TapEvents.Controller.TapEvents.Length; i++)
      {
        AddTapEventDurationIncrement(multiplier, i);
      }
    }
    public void AddTapEventsGlobalWaitDurationIncrement(float multiplier)
    {
      for (int i = 0; i < _context.TapEvents.Controller.TapEvents.Length; i++)
      {
        AddTapEventWaitDurationIncrement(multiplier, i);
      }
    }
    public void AddTapEventPowerMultiplier(double multiplier, int tapEventIndex)
    {
      var prevPowerMultiplier = this.TapEventsModifiers[tapEventIndex].PowerMultiplier;
      this.TapEventsModifiers[tapEventIndex].PowerMultiplier += multiplier;

      var powerMultiplierIncrement = this.TapEventsModifiers[tapEventIndex].PowerMultiplier / prevPowerMultiplier;

      _context.TapEvents.Controller.TapEvents[tapEventIndex].ImprovePowerMultiplier(powerMultiplierIncrement);
    }
    /// <summary>
    /// Increments add up, and the same increment is passed on unchanged, unlike the multiplier
    /// methods, which pass a ratio.
    /// </summary>
    public void AddTapEventChanceIncrement(float increment, int tapEventIndex)
    {
      this.TapEventsModifiers[tapEventIndex].ChanceIncrement += increment;

      _context.TapEvents.Controller.TapEvents[tapEventIndex].ImproveChanceIncrement(increment);
    }
    public void AddTapEventDurationIncrement(float increment, int tapEventIndex)
    {
      this.TapEventsModifiers[tapEventIndex].DurationIncrement += increment;

      _context.TapEvents.Controller.TapEvents[tapEventIndex].ImproveEventDurationIncrement(increment);
    }
    public void AddTapEventWaitDurationIncrement(float increment, int tapEventIndex)
    {
      this.TapEventsModifiers[tapEventIndex].WaitDurationIncrement += increment;

      _context.TapEvents.Controller.TapEvents[tapEventIndex].ImproveWaitDurationIncrement(increment);
    }

    /// <summary>
    /// Uses the same ratio scheme as the generator multipliers. Starting from 1, adding 0.5 gives
    /// 1.5 and passes 1.5; adding 0.5 again gives 2.0 and passes about 1.333.
    /// </summary>
    public void AddOfflineRewardMultiplier(float increment)
    {
      var prevOfflineMultiplier = this._offlineRewardMultiplier;
      this._offlineRewardMultiplier += increment;

      var offlineMultiplierIncrement = this._offlineRewardMultiplier / prevOfflineMultiplier;

      _context.Generators.Offline.ImproveOfflineRewardMultiplier(offlineMultiplierIncrement);
    }

    /// <summary>
    /// Kept as a running sum, and the raw increment is forwarded to the prestige controller.
    /// </summary>
    public void AddPrestigeRewardIncrement(double increment)
    {
      this._resetRewardIncrement += increment;

      _context.Prestige.Controller.ImprovePrestigeRewardIncrement(increment);
    }

    #endregion
  }
}
