/*
 * Owns the configured card location sets, hands each one the module context, and collects the
 * cards from sets whose location has been reached.
 */
using System.Collections.Generic;
using UnityEngine;


namespace com.RalleVel.DeathTycoon
{
  public class CardsManager : MonoBehaviour
  {
    [SerializeField] private CardsSet[] _cardsLocationSets;
    [SerializeField] private CardRarity[] _rarities;

    private CardsModule _context;

    public CardsSet[] CardsLocationSets => _cardsLocationSets;

    #region Methods

    public void Setup(CardsModule context)
    {
      _context = context;
      for (int i = 0; i < _cardsLocationSets.Length; i++)
      {
        _cardsLocationSets[i].Setup(_context);
      }
    }

    /// <summary>
    /// A set counts as unlocked when its location index is at most the current prestige location
    /// index. Each unlocked set adds its cards into the caller's rarity map.
    /// </summary>
    public void GetUnlockedCards(ref Dictionary<CardRarity, List<CardModel>> rarityCards)
    {
      for (int i = 0; i < this.CardsLocationSets.Length; i++)
      {
        if (_cardsLocationSets[i].LocationIndex <= _context.PrestigeLocations.Manager.CurrentLocationIndex)
        {
          _cardsLocationSets[i].GetCards(ref rarityCards);
        }
      }
    }
    #endregion
  }
}
