/*
 * Fills one location-set panel as a coroutine. It sets the location name, binds the legendary card
 * slot, then instantiates an InteractableCardPanel for each card in the set into the container.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class CardsSetPanel : BetterBehaviour
    {
        [SerializeField] private RectTransform _cardsContainer;

        [SerializeField] private RectTransform _locationNamePanel;
        [SerializeField] private TMP_Text _locationNameText;

        [SerializeField] private InteractableCardPanel _legendaryCardPanel;

        private bool _isUnlocked;

        private CardsScreen _screen;
        private CardsSet _cardsSet;

        public RectTransform CardsContainer => _cardsContainer;
        public RectTransform LocationNamePanel => _locationNamePanel;

        public IEnumerator<float> Setup(CardsScreen screen, CardsSet cardsSet)
        {
            _screen = screen;
            _cardsSet = cardsSet;

            _locationNameText.text = _cardsSet.Location.Name;

            // The legendary slot is part of the panel itself, so it is only bound, not
            // instantiated.
            _legendaryCardPanel.Setup(screen.Context.CardsModule.Controller.Cards[_cardsSet.LegendaryCard], _screen.Context.CardInfoView);

            for (int i = 0; i < _cardsSet.Cards.Length; i++)
            {
                InteractableCardPanel cardPanel = Instantiate(_screen.InteractableCardPrefab, _cardsContainer);
                cardPanel.Setup(screen.Context.CardsModule.Controller.Cards[cardsSet.Cards[i]], _screen.Context.CardInfoView);
                // Yielding 0f after each card spreads the instantiation over frames, one card per
                // frame.
                yield return 0f;
            }
        }
    }
}
