/*
 * Builds and drives the deck screen. Setup stores the CardsView context and starts DoSetup as a
 * MEC coroutine. DoSetup creates one CardsSetPanel per location set, stacks them downward, sizes
 * the scroll content, and then fills each panel in turn. Show and Hide flip _isVisible; Hide kills
 * both setup coroutines between the context's HideStart and HideEnd calls. OnScrollRectMove keeps
 * the title bar in step with scrolling by tweening each set's name panel into or out of it. Show
 * indexes _cardsSetPanels[0], so it relies on DoSetup having created the panels and on at least
 * one location set existing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
    public class CardsScreen : ScreenBehaviour
    {
        [SerializeField, BoxGroup("Deck Menu")] private RectTransform _cardsPanel;
        [SerializeField, BoxGroup("Deck Menu")] private RectTransform _characterPanel;
        [SerializeField, BoxGroup("Deck Menu")] private ScrollRect _cardsScrollRect;
        [SerializeField, BoxGroup("Deck Menu")] private RectTransform _titlePanel;
        [SerializeField, BoxGroup("Deck Menu")] private TMP_Text _titleText;

        [SerializeField, BoxGroup("Deck Menu")] private RectTransform _cardSetPanelsContainer;
        [SerializeField, BoxGroup("Deck Menu")] private CardsSetPanel _cardsSetPanelPrefab;
        [SerializeField, BoxGroup("Deck Menu")] private InteractableCardPanel _interactableCardPrefab;

        private CardsView _context;
        private bool _isVisible;
        private CardsSetPanel[] _cardsSetPanels;
        private CoroutineHandle _setupCoroutine;
        private CoroutineHandle _setupSubCoroutine;

        public override event Action OnShow;
        public override event Action OnHide;

        public CardsView Context => _context;
        public bool IsVisible => _isVisible;
        public InteractableCardPanel InteractableCardPrefab => _interactableCardPrefab;

        private IEnumerator<float> DoSetup()
        {
            // Y anchor for the next panel; it starts at 0 and only grows more negative as panels
            // stack downward.
            float top = 0;

            _cardsSetPanels = new CardsSetPanel[_context.CardsModule.Manager.CardsLocationSets.Length];
            for (int i = 0; i < _context.CardsModule.Manager.CardsLocationSets.Length; i++)
            {
                CardsSetPanel panel = Instantiate(_cardsSetPanelPrefab, _cardSetPanelsContainer);
                panel.RectTransform.anchoredPosition = new Vector2(0, top);
                _cardsSetPanels[i] = panel;

                // Each row holds 4 cards at 420 units high, with a 120 gap after the set. For
                // example, with the container at y = -150 and 10 cards, ceil(2.5) = 3 rows, so top
                // = 0 - 150 - 1260 - 120 = -1530.
                top = panel.RectTransform.anchoredPosition.y + panel.CardsContainer.anchoredPosition.y - Mathf.CeilToInt(_context.CardsModule.Manager.CardsLocationSets[i].Cards.Length / 4f) * 420f - 120f;

                // Content height is the stacked depth plus 196, so the example above gives 1726;
                // it is refreshed after each panel.
                _cardSetPanelsContainer.sizeDelta = new Vector2(_cardSetPanelsContainer.sizeDelta.x, -top + 196);
            }

            _cardSetPanelsContainer.sizeDelta = new Vector2(_cardSetPanelsContainer.sizeDelta.x, -top + 196);

            // Panels are filled one after another. _setupSubCoroutine always holds the one
            // currently running so that Hide can stop it.
            for (int i = 0; i < _context.CardsModule.Manager.CardsLocationSets.Length; i++)
            {
                _setupSubCoroutine = Timing.RunCoroutine(_cardsSetPanels[i].Setup(this, _context.CardsModule.Manager.CardsLocationSets[i]));
                yield return Timing.WaitUntilDone(_setupSubCoroutine);
            }
        }

        public override bool Show()
        {
            // Returns true only when the screen goes from hidden to shown; repeated calls do
            // nothing and return false.
            if (!_isVisible)
            {
                _isVisible = true;
                // Setup initial position
                _characterPanel.anchoredPosition = new Vector2(_characterPanel.anchoredPosition.x, -_characterPanel.sizeDelta.y);
                // A value of 1 scrolls to the top. The title starts on the first location, so set
                // 0's own name panel is hidden to avoid showing that name twice.
                _cardsScrollRect.verticalNormalizedPosition = 1;
                _titleText.text = _context.PrestigeLocationsModule.Manager.GetLocation(0).Name;
                _cardsSetPanels[0].LocationNamePanel.gameObject.SetActive(false);
                _cardsPanel.gameObject.SetActive(true);

                Timing.CallDelayed(0.25f, () =>
                {
                    // Show character after 250 milliseconds, because it lags the animation when the cards are generated
                    _characterPanel.gameObject.SetActive(true);
                    // The panel was parked one full height below, so this tween slides it up to y
                    // = -50.
                    _characterPanel.DOAnchorPosY(-50, 0.2f).SetEase(Ease.OutBack);
                }, gameObject);

                if (OnShow != null)
                {
                    OnShow();
                }

                return true;
            }
            return false;
        }

        public override void Hide()
        {
            // Hide is a no-op when the screen is not visible, so HideStart and HideEnd run once
            // per show.
            if (_isVisible)
            {
                _isVisible = false;
                // Call this before the object destroys
                _context.HideStart();

                _cardsPanel.gameObject.SetActive(false);

                // Stops any panel setup still instantiating cards before HideEnd destroys this
                // screen.
                Timing.KillCoroutines(_setupSubCoroutine);
                Timing.KillCoroutines(_setupCoroutine);

                // Call this after the object destroys
                _context.HideEnd();

                if (OnHide != null)
                {
                    OnHide();
                }
            }
        }

        /// <summary>
        /// Must run before Show, because Show and OnScrollRectMove read the context and the panel
        /// array that DoSetup fills.
        /// </summary>
        public void Setup(CardsView context)
        {
            _context = context;
            _setupCoroutine = Timing.RunCoroutine(DoSetup());
        }

        /// <summary>
        /// Attached to the on value change scroll rect event and hides or shows the correct card set name
        /// Also animates setting the set name in the screen title
        /// </summary>
        /// <param name="normalizedPosition"></param>
        public void OnScrollRectMove(Vector2 normalizedPosition)
        {
            // Threshold in world units just below the title bar; a name panel at or above it
            // counts as having reached the title.
            float position = _titlePanel.position.y - 0.3f;
            for (int i = 0; i < _cardsSetPanels.Length; i++)
            {
                RectTransform locationName = _cardsSetPanels[i].LocationNamePanel;
                if (locationName.position.y >= position)
                {
                    // The name panel is only moved while it is shown and resting at zero, so a
                    // panel already mid-tween is not tweened again.
                    if (locationName.gameObject.activeSelf && locationName.anchoredPosition == Vector2.zero)
                    {
                        // The name is read before the tween so the callback sets the title for
                        // this set index.
                        string locationNameString = _context.PrestigeLocationsModule.Manager.GetLocation(i).Name;
                        locationName.DOMoveY(_titlePanel.position.y, 0.1f).OnComplete(() => {
                            locationName.anchoredPosition = Vector2.zero;
                            locationName.gameObject.SetActive(false);
                            _titleText.text = locationNameString;
                        });
                    }
                }
                else
                {
                    // The set has scrolled back below the title, so the title reverts to the
                    // previous set and this name slides from the title back into its slot. Set 0
                    // is skipped because nothing precedes it.
                    if (!locationName.gameObject.activeSelf && i > 0)
                    {
                        _titleText.text = _context.PrestigeLocationsModule.Manager.GetLocation(i - 1).Name;
                        locationName.position = _titlePanel.position;

                        locationName.gameObject.SetActive(true);
                        locationName.DOAnchorPosY(0, 0.1f).OnComplete(() => {
                            locationName.anchoredPosition = Vector2.zero;
                        });
                    }
                }
            }
        }
    }
}
