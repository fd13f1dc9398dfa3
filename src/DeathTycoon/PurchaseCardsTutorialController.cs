/*
 * Walks the player through buying a first cards pack as a chain of event-driven steps. Setup
 * enables the cards button and the store's packs only for a completed tutorial; BeginTutorial then
 * enables the cards view and waits for it to show. DeckStep tells a story and points at the store
 * button, opening the store leads to GetHardCurrencyStep, which gifts the first pack's price, and
 * PurchaseCardsPackStep points at a purchase button. After the open-packs view shows and hides, a
 * final story leads to EndTutorial, which restores hidden components and completes the module.
 * Each handler detaches itself before moving on.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class PurchaseCardsTutorialController : MonoBehaviour
    {
        /// <summary>
        /// Canvases shown from the end of the deck story until the open-packs view appears.
        /// </summary>
        [SerializeField]
        [BoxGroup("UI")]
        private Canvas[]                         _showCanvas;
        [SerializeField]
        [BoxGroup("UI")]
        private CardsNotification                _cardsNotification;

        [SerializeField]
        [BoxGroup("UI")]
        private Button                           _cardsButton;
        [SerializeField]
        [BoxGroup("UI")]
        private Button                           _storeButton;

        /// <summary>
        /// Hidden in ShowTutorial and shown again in EndTutorial.
        /// </summary>
        [SerializeField]
        [BoxGroup("UI")]
        private Transform[]                      _hideComponents;

        /// <summary>
        /// Story pages for the first step, shown before the store button is highlighted.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        private StoryText.StoryTextInfo[]        _deckStoryText;
        [SerializeField]
        [BoxGroup("Texts")]
        private StoryText.StoryTextInfo[]        _getHardCurrencyStoryTexts;
        /// <summary>
        /// Localization term for the prompt shown while the currency gift plays.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        [TermsPopup]
        private string                           _getHardCurrencyActionTextKey;
        [SerializeField]
        [BoxGroup("Texts")]
        private StoryText.StoryTextInfo[]        _purchaseCardsPackStoryText;
        /// <summary>
        /// Localization term for the prompt shown while the hand points at the purchase button.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        [TermsPopup]
        private string                           _purchaseCardsPackActionTextKey;
        /// <summary>
        /// Story shown after the open-packs view hides; its completion callback is EndTutorial.
        /// </summary>
        [SerializeField]
        [BoxGroup("Texts")]
        private StoryText.StoryTextInfo[]        _endStoryText;

        private PurchaseCardsTutorialModule      _context;
        private bool                             _isActive;
        
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PRIVATE FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        private void BeginTutorial()
        {
            _isActive              = true;
            _cardsButton.Enabled   = true;
            _context.CardsView.Enabled = true;
            _cardsNotification.gameObject.SetActive(true);
            // Subscribes before the visibility check; if the view is already visible, the handler
            // is called directly and detaches itself, so ShowTutorial runs only once.
            _context.CardsView.OnShow += CardsView_OnShow;
            if(_context.CardsView.IsVisible)
            {
                CardsView_OnShow();
            }
        }
        private void ShowTutorial()
        {
            GameStateManager.IsTutorialActive = true;

            _cardsNotification.gameObject.SetActive(true);
            _context.TutorialView.HideComponents(_hideComponents);

            // Turns packs on even when Setup left them off, so they can be bought during the
            // tutorial.
            _context.StoreView.CardsPacksEnabled = true;
            
            DeckStep();
        }
        private void DeckStep()
        {
            // The store subscription is added only in this callback, after the deck story ends, so
            // opening the store earlier does not advance the tutorial.
            _context.TutorialView.ShowStory(_deckStoryText, () =>
            {
                _context.TutorialView.HideStory();

                _context.TutorialView.ShowCanvas(_showCanvas);

                _context.TutorialView.ShowRectTransform(_storeButton.RectTransform);
                _context.TutorialView.ShowUiHand(_storeButton.RectTransform, new Vector3(-0.1f, 0.15f, 0f), 215f, new Vector3(0.6f, 0.6f, 1f));

                _context.StoreView.OnShow               += StoreView_OnShow;
            }, false);
        }
        private void GetHardCurrencyStep()
        {
            _context.TutorialView.ShowStory(_getHardCurrencyStoryTexts, () =>
            {
                _context.TutorialView.HideStory();
                _context.TutorialView.ShowAction(_getHardCurrencyActionTextKey, true);
                
                // Gifts exactly the PurchaseCost of the first cards pack, shown on the currency
                // view for the cards packs' purchase currency. Example: if that pack costs 50, the
                // gift is 50. The gift's callback hides the prompt and moves to the purchase step.
                _context.TutorialView.ShowCurrencyGift(_context.EconomyView.GetCurrencyView(_context.StoreView.CardsPacksModule.PurchaseCurrency), _context.StoreView.CardsPacksModule.StoreManager.CardsPacks[0].PurchaseCost, () =>
                {
                    _context.TutorialView.HideAction();
                    
                    PurchaseCardsPackStep();
                });
            });
        }
        private void PurchaseCardsPackStep()
        {
            _context.TutorialView.Hide();
            _context.TutorialView.ShowAction(_purchaseCardsPackActionTextKey, false);

            // The hand points at the purchase button of card panel 0 on the store screen.
            _context.TutorialView.ShowUiHand(_context.StoreView.Screen.GetCardPanel(0).PurchaseButton.RectTransform, new Vector3(0.2f, -0.3f, 0f), 30f, Vector3.one);

            // The next step waits for the open-packs view to show.
            _context.OpenCardsPacksView.OnShow += OpenCardsPacksView_OnShow;
        }
        private void EndTutorial()
        {
            _context.TutorialView.HideUiHand();
            _context.TutorialView.HideStory();
            _context.TutorialView.Hide();

            // Turns the store view back on after StoreView_OnShow set it off.
            _context.StoreView.Enabled  = true;

            _context.TutorialView.ShowComponents(_hideComponents);

            GameStateManager.IsTutorialActive = false;

            // Clean runs before Complete, which destroys this controller.
            _context.TutorialView.Clean();
            _context.Complete();
        }
        private void CardsView_OnShow()
        {
            _context.CardsView.OnShow -= CardsView_OnShow;
            
            ShowTutorial();
        }
        private void StoreView_OnShow()
        {
            // Detaching first keeps later store openings from restarting the currency step.
            _context.StoreView.OnShow         -= StoreView_OnShow;
            
            // The store view stays off until EndTutorial turns it back on.
            _context.StoreView.Enabled         = false;
            _context.TutorialView.HideRectTransform(_storeButton.RectTransform);
            _context.TutorialView.HideUiHand();

            GetHardCurrencyStep();
        }
        private void OpenCardsPacksView_OnShow()
        {
            // Removes the hand, canvases and prompt, then waits for the view to hide before the
            // final story.
            _context.OpenCardsPacksView.OnShow -= OpenCardsPacksView_OnShow;

            _context.TutorialView.HideUiHand();
            _context.TutorialView.HideCanvas(_showCanvas);

            _context.TutorialView.HideAction();

            _context.OpenCardsPacksView.OnHide += OpenCardsPacksView_OnHide;
        }
        private void OpenCardsPacksView_OnHide()
        {
            _context.OpenCardsPacksView.OnHide -= OpenCardsPacksView_OnHide;

            // EndTutorial runs when the final story finishes.
            _context.TutorialView.ShowStory(_endStoryText, EndTutorial);
        }
        
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        // PUBLIC FUNCTIONS
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        public void Setup(PurchaseCardsTutorialModule context)
        {
            _context                              = context;

            // Both stay off for an unfinished tutorial until BeginTutorial enables the button and
            // ShowTutorial enables the packs; a completed tutorial starts with both on.
            _cardsButton.Enabled                  = context.IsCompleted;
            _context.StoreView.CardsPacksEnabled  = context.IsCompleted;
        }
        public void Init()
        {
            BeginTutorial();
        }
    }
}
