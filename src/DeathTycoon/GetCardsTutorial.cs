/*
 * A guided tutorial that introduces cards and the store. It is gated in turn by save flags, by the
 * end of the tap event tutorial, and by a chosen generator reaching a set level. Each step
 * subscribes to one view event, unsubscribes inside the handler and starts the next step. The
 * steps are: the cards view opens, the store opens, a hard-currency gift covering the first cards
 * pack, the pack-opening view shows then hides, and a closing story. While it runs it marks the
 * game's tutorial as active and disables chosen canvases, and it restores both at the end.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using com.RalleVel.GameFramework.IdleGenerators;
using com.RalleVel.GameFramework.Reset;

namespace com.RalleVel.DeathTycoon
{
    public class GetCardsTutorial : Singleton<GetCardsTutorial>
    {
        [SerializeField, BoxGroup("UI")] private Canvas[] _showCanvas;
        [SerializeField, BoxGroup("UI")] private Button _cardsButton;
        [SerializeField, BoxGroup("UI")] private Button _storeButton;
        [SerializeField, BoxGroup("UI")] private RectTransform[] _storeCardsPacksPanels;
        [SerializeField, BoxGroup("UI")] private Canvas[] _disableCanvas;
        [SerializeField, BoxGroup("UI")] private Button _purchaseCardsPackButton;
        [SerializeField, BoxGroup("Conditions")] private int _generatorIndexCondition;
        [SerializeField, BoxGroup("Conditions")] private int _generatorLevelCondition;

        [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _deckStoryText;
        [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _getHardCurrencyStoryTexts;
        [SerializeField, BoxGroup("Texts")] private string _getHardCurrencyActionTextKey;
        [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _purchaseCardsPackStoryText;
        [SerializeField, BoxGroup("Texts")] private string _purchaseCardsPackActionTextKey;
        [SerializeField, BoxGroup("Texts")] private StoryText.StoryTextInfo[] _endStoryText;

        /// <summary>
        /// _isOver comes from save data in Initialize and is set again by EndTutorial. _isActive is
        /// set when the tutorial begins.
        /// </summary>
        private bool _isOver;
        private bool _isActive;
        /// <summary>
        /// This is the pointing hand made by TutorialView. Each step that finishes destroys it and
        /// clears it, so at most one exists.
        /// </summary>
        private RectTransform _hand;


        public bool IsOver { get { return _isOver; } }

        /// <summary>
        /// If the level condition already holds, the tutorial begins at once. Otherwise it waits
        /// for level changes, and Generator_OnLevelChange unsubscribes once the level is reached.
        /// </summary>
        private void WaitForGeneratorCondition()
        {
            if (GeneratorsController.Instance.Generators[_generatorIndexCondition].Level >= _generatorLevelCondition)
            {
                BeginTutorial();
            }
            else
            {
                GeneratorsController.Instance.Generators[_generatorIndexCondition].OnLevelChange += Generator_OnLevelChange;
            }
        }

        private void BeginTutorial()
        {
            _isActive = true;
            // This re-enables the cards button that Initialize switched off.
            _cardsButton.Interactable = true;

            CardsView.Instance.Notify(show: true);

            CardsView.Instance.OnShow += CardsView_OnShow;

            // If the cards view is already open, its OnShow will not fire for this opening, so the
            // handler is called directly, and it unsubscribes itself.
            if (CardsView.Instance.IsVisible)
            {
                CardsView_OnShow();
            }
        }

        private void ShowTutorial()
        {
            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = true;

            CardsView.Instance.Notify(show: false);

            TutorialView.Instance.DisableCanvas(_disableCanvas);

            // This brings back the store cards pack panels that Initialize hid.
            for (int i = 0; i < _storeCardsPacksPanels.Length; i++)
            {
                _storeCardsPacksPanels[i].gameObject.SetActive(true);
            }

            DeckStep();
        }

        private void DeckStep()
        {
            TutorialView.Instance.ShowStory(_deckStoryText, () =>
            {
                TutorialView.Instance.HideStory();
                TutorialView.Instance.ShowCanvas(_showCanvas);
                TutorialView.Instance.ShowRectTransform(_storeButton.RectTransform);
                _hand = TutorialView.Instance.ShowHand(_storeButton.RectTransform, new Vector3(-0.1f, 0.15f, 0f), 215f, new Vector3(0.6f, 0.6f, 1f));
                // The next step starts when the player opens the store.
                StoreView.Instance.OnShow += StoreView_OnShow;
            }, false);
        }

        private void GetHardCurrencyStep()
        {
            TutorialView.Instance.ShowStory(_getHardCurrencyStoryTexts, () =>
            {
                TutorialView.Instance.HideStory();

                TutorialView.Instance.ShowAction(_getHardCurrencyActionTextKey, true);
                // The gift equals the purchase cost of the first cards pack in the store. Closing
                // it leads to the purchase step.
                TutorialView.Instance.ShowHardCurrencyGift(StoreManager.Instance.CardsPacks[0].PurchaseCost, () =>
                {
                    TutorialView.Instance.HideAction();
                    PurchaseCardsPackStep();
                }, true);
            }, true);
        }

        private void PurchaseCardsPackStep()
        {
            TutorialView.Instance.Hide();

            TutorialView.Instance.ShowAction(_purchaseCardsPackActionTextKey, false);
            _hand = TutorialView.Instance.ShowHand(_purchaseCardsPackButton.RectTransform, new Vector3(0.2f, -0.3f, 0f), 30f, Vector3.one);

            // The next step starts when the pack-opening view shows.
            OpenCardsPacksView.Instance.OnShow += OpenCardsPacksView_OnShow;
        }

        private void EndTutorial()
        {
            if (_hand != null)
            {
                // This clears any hand left over from a step that was cut short.
                Destroy(_hand.gameObject);
                _hand = null;
            }

            TutorialView.Instance.HideStory();
            TutorialView.Instance.Hide();

            // This restores the store input that StoreView_OnShow turned off.
            StoreView.Instance.Enabled = true;

            TutorialView.Instance.EnableCanvas(_disableCanvas);

            GlobalSingleton<GameStateManager>.Instance.IsTutorialActive = false;

            _isOver = true;
        }

        private void TapEventTutorial_OnOver()
        {
            TapEventTutorial.Instance.OnOver -= TapEventTutorial_OnOver;
            WaitForGeneratorCondition();
        }

        private void Generator_OnLevelChange(uint change)
        {
            if (GeneratorsController.Instance.Generators[_generatorIndexCondition].Level >= _generatorLevelCondition)
            {
                GeneratorsController.Instance.Generators[_generatorIndexCondition].OnLevelChange -= Generator_OnLevelChange;
                BeginTutorial();
            }
        }

        private void CardsView_OnShow()
        {
            CardsView.Instance.OnShow -= CardsView_OnShow;
            ShowTutorial();
        }

        private void StoreView_OnShow()
        {
            StoreView.Instance.OnShow -= StoreView_OnShow;

            TutorialView.Instance.HideRectTransform(_storeButton.RectTransform);

            // Store input stays off through the gift and purchase steps until EndTutorial.
            StoreView.Instance.Enabled = false;

            if (_hand != null)
            {
                Destroy(_hand.gameObject);
                _hand = null;
            }

            GetHardCurrencyStep();
        }

        private void OpenCardsPacksView_OnShow()
        {
            OpenCardsPacksView.Instance.OnShow -= OpenCardsPacksView_OnShow;

            if (_hand != null)
            {
                Destroy(_hand.gameObject);
                _hand = null;
            }

            TutorialView.Instance.HideCanvas(_showCanvas);
            TutorialView.Instance.HideAction();

            // The closing story waits until the player leaves the pack-opening view.
            OpenCardsPacksView.Instance.OnHide += OpenCardsPacksView_OnHide;
        }

        private void OpenCardsPacksView_OnHide()
        {
            OpenCardsPacksView.Instance.OnHide -= OpenCardsPacksView_OnHide;
            // EndTutorial runs as the callback once the closing story finishes.
            TutorialView.Instance.ShowStory(_endStoryText, EndTutorial, true);
        }

        public void Initialize()
        {
            // The saved flag decides whether any setup is done.
            _isOver = GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.GetCardsTutorialOver;

            if (!_isOver && ResetController.Instance.ResetCount >= 0)
            {
                // The cards button and the store pack panels stay unavailable until the tutorial
                // reaches them.
                _cardsButton.Interactable = false;

                for (int i = 0; i < _storeCardsPacksPanels.Length; i++)
                {
                    _storeCardsPacksPanels[i].gameObject.SetActive(false);
                }

                // If the tap event tutorial is already done, this goes straight to the generator
                // gate. Otherwise it waits for that tutorial's OnOver, whose handler unsubscribes
                // and then checks the gate.
                if (GlobalSingleton<PersistenceManager>.Instance.Get<DeathTycoonData_v1>().Tutorial.TapEventTutorialOver)
                {
                    WaitForGeneratorCondition();
                }
                else
                {
                    TapEventTutorial.Instance.OnOver += TapEventTutorial_OnOver;
                }
            }
        }
    }
}
