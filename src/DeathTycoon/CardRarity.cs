/*
 * Rarity asset holding the card visuals, the new-card sound event and the currency cost curve for
 * card upgrades. The length of the cost equation's list defines the rarity's maximum level, and
 * GetUpgradeCurrencyCost evaluates that same equation for a given level.
 */
using com.RalleVel.GameFramework;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  [CreateAssetMenu(menuName = "[Death Tycoon] Cards/Card Rarity")]
  public class CardRarity : SerializedScriptableObject
  {
    [SerializeField] private string _key;
    [SerializeField] private Sprite _iconSprite;
    [SerializeField] private Sprite _backSprite;
    [SerializeField] private Material _textMaterial;
    [SerializeField, FMODUnity.EventRef] private string _newSoundKey;
    [SerializeField] private ListEquation _levelUpgradeCurrencyCostEquation;
    [SerializeField] private bool _isLegendary;

    private string _name;
    #region Properties

    public string Key => _key;
    public string Name
    {
      get
      {
        if (string.IsNullOrEmpty(_name))
        {
          // Cached after the first non-empty lookup of "Rarity.<key>.Name".
          _name = ScriptLocalization.Get($"Rarity.{_key}.Name");
        }
        return _name;
      }
    }
    public Sprite IconSprite => _iconSprite;
    public Sprite BackSprite => _backSprite;
    public Material TextMaterial => _textMaterial;
    public string NewSoundKey => _newSoundKey;
    /// <summary>
    /// One list entry per level, so a list of 5 entries gives a MaxLevel of 5.
    /// </summary>
    public int MaxLevel => _levelUpgradeCurrencyCostEquation.List.Length;
    public bool IsLegendary => _isLegendary;

    #endregion

    #region Methods
    public double GetUpgradeCurrencyCost(int level)
    {
      return _levelUpgradeCurrencyCostEquation.Calc(level);
    }
    #endregion
  }
}
