/*
 * Card definition asset holding a localization key, a rarity, a picture and the mechanics the card
 * grants. Name and Sentence are looked up from the key on first read and cached. The owning
 * location set is assigned at runtime through Setup rather than stored in the asset.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  [CreateAssetMenu(menuName = "[Death Tycoon] Cards/Card")]
  public class CardModel : ScriptableObject
  {
    [SerializeField] private string _key;

    [SerializeField] private CardRarity _rarity;

    [SerializeField] private Sprite _picture;

    [SerializeField] private CardMechanic[] _mechanics;

    [ShowInInspector, HideInEditorMode] [NonSerialized] private string _name;
    [ShowInInspector, HideInEditorMode] [NonSerialized] private string _sentence;
    /// <summary>
    /// Runtime-only; stays null until Setup is called.
    /// </summary>
    [ShowInInspector, HideInEditorMode] [NonSerialized] private CardsSet _cardsLocationSet;


    #region Properties

    public string Key => _key;
    public CardRarity Rarity => _rarity;
    /// <summary>
    /// Reads "Card.&lt;key&gt;.Name". An empty result is not kept, so the lookup runs again on each
    /// access.
    /// </summary>
    public string Name
    {
      get
      {
        if (string.IsNullOrEmpty(_name))
        {
          _name = ScriptLocalization.Get($"Card.{_key}.Name");
        }
        return _name;
      }
    }
    public string Sentence
    {
      get
      {
        if (string.IsNullOrEmpty(_sentence))
        {
          _sentence = ScriptLocalization.Get($"Card.{_key}.Sentence");
        }
        return _sentence;
      }
    }
    public Sprite Picture => _picture;
    public CardMechanic[] Mechanics => _mechanics;
    public CardsSet CardsLocationSet => _cardsLocationSet;

    #endregion

    #region Methods
    public virtual void Setup(CardsSet cardLocationSet)
    {
      this._cardsLocationSet = cardLocationSet;
    }
    #endregion
  }
}
