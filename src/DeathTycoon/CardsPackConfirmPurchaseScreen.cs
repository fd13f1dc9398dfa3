/*
 * Shows a modal that asks the player to confirm buying a cards pack. Setup(context) must run
 * first, because the pack Setup, Confirm and Hide all read the owning view. Setup(cardsPack) then
 * fills in the pack's name, icon, quantity and cost, and adds one guarantee panel for each rarity
 * that has a minimum. Confirm either completes the purchase or opens the no-hard-currency view,
 * and _isVisible keeps Show and Hide from acting twice in a row.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.RalleVel.DeathTycoon
{
    public class CardsPackConfirmPurchaseScreen : ScreenBehaviour
    {
        [SerializeField] private Image _overlayImage;
        [SerializeField] private RectTransform _confirmPurchasePanel;
        [SerializeField] private RectTransform _contentPanel;
        [SerializeField] private TMP_Text _titleText;
        [SerializeField] private Image _chestImage;
        [SerializeField] private TMP_Text _infoText;
        [SerializeField] private RectTransform _cardsPackQuantityContainer;
        [SerializeField] private AtLeastCardsPanel _atLeastCardsPanelPrefab;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private TMP_Text _confirmButtonText;
        /// <summary>
        /// Owning view: it supplies the currency, pack-opening and no-currency views, and is told
        /// when hiding starts and ends.
        /// </summary>
        private CardsPackConfirmPurchaseView _context;

        private bool _isVisible = false;
        private CardsPackController _cardsPack;

        /// <summary>
        /// Static, so listeners hear purchases from any instance; the dictionary is whatever the
        /// pack's Purchase returned.
        /// </summary>
        public static event Action<CardsPackController, Dictionary<CardModel, int>> OnConfirmPurchase;
        
        public override event Action OnShow;
        public override event Action OnHide;
        
        public void Setup(CardsPackConfirmPurchaseView context)
        {
            _context = context;
        }
        
        public void Setup(CardsPackController cardsPack)
        {
            _cardsPack = cardsPack;

            _titleText.text = cardsPack.Name;
            _chestImage.sprite = cardsPack.Icon;
            // The localized pattern takes the pack's Quantity as its only format argument.
            _infoText.text = string.Format(I2.Loc.ScriptLocalization.Get("CardsPacks.Quantity"), cardsPack.Quantity);
            _confirmButtonText.text = $"<sprite name=HardCurrency>{cardsPack.PurchaseCost}";

            // One AtLeastCardsPanel is added per rarity whose minimum is above zero; a pack with 2
            // rares and no epics or legendaries gets a single rare panel showing 2.
            if (cardsPack.AtLeastContainsRares > 0)
            {
                var atLeastCardsPanel = Instantiate(_atLeastCardsPanelPrefab, _cardsPackQuantityContainer);
                atLeastCardsPanel.Initialize(_context.OpenCardsPacksView.CardsPackModule.RareRarity,
                    cardsPack.AtLeastContainsRares);
            }

            if (cardsPack.AtLeastContainsEpics > 0)
            {
                var atLeastCardsPanel = Instantiate(_atLeastCardsPanelPrefab, _cardsPackQuantityContainer);
                atLeastCardsPanel.Initialize(_context.OpenCardsPacksView.CardsPackModule.EpicRarity,
                    cardsPack.AtLeastContainsEpics);
            }

            if (cardsPack.AtLeastContainsLegendaries > 0)
            {
                var atLeastCardsPanel = Instantiate(_atLeastCardsPanelPrefab, _cardsPackQuantityContainer);
                atLeastCardsPanel.Initialize(_context.OpenCardsPacksView.CardsPackModule.LegendaryRarity,
                    cardsPack.AtLeastContainsLegendaries);
            }
        }

        public bool Show(CardsPackController cardsPack)
        {
            Setup(cardsPack);
            return Show();
        }

        public override bool Show()
        {
            if (!_isVisible)
            {
                _isVisible = true;

                // The content starts flattened on Y and the buttons start hidden, so the panel
                // unfolds first and the buttons pop in only once it reaches full scale.
                _contentPanel.localScale = new Vector3(1f, 0f, 1f);
                _confirmButton.gameObject.SetActive(false);
                _closeButton.gameObject.SetActive(false);

                _overlayImage.gameObject.SetActive(true);
                _confirmPurchasePanel.gameObject.SetActive(true);
                _overlayImage.DOFade(0.8f, 0.2f);
                _contentPanel.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    _confirmButton.RectTransform.localScale = Vector3.zero;
                    _closeButton.RectTransform.localScale = Vector3.zero;
                    _confirmButton.gameObject.SetActive(true);
                    _closeButton.gameObject.SetActive(true);

                    _confirmButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                    _closeButton.RectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
                });

                // OnShow fires as soon as the tweens start, not when they finish.
                OnShow?.Invoke();

                return true;
            }

            // False means the screen was already visible, so the view skips registering it again.
            return false;
        }

        public void Confirm()
        {
            Singleton<GameAudioController>.Instance.PlayGenericButtonSound();

            if (_context.PurchaseCurrencyView.CanSpend(_cardsPack.PurchaseCost))
            {
                // The pack is purchased before the cost is subtracted. The result is wrapped in a
                // one-entry dictionary keyed by the pack, which is the form
                // OpenCardsPacksView.Show takes.
                var openableEquipmentRarities = _cardsPack.Purchase();
                _context.PurchaseCurrencyView.Substract(_cardsPack.PurchaseCost);
                Dictionary<CardsPackController, Dictionary<CardModel, int>> dict =
                    new Dictionary<CardsPackController, Dictionary<CardModel, int>>();
                dict.Add(_cardsPack, openableEquipmentRarities);

                OnConfirmPurchase?.Invoke(_cardsPack, openableEquipmentRarities);
                _context.OpenCardsPacksView.Show(dict);

                Hide();
            }
            else
            {
                // Passes the shortfall: a cost of 100 with 60 held shows 40.
                _context.NoHardCurrencyView.Show(_cardsPack.PurchaseCost -
                                                 _context.OpenCardsPacksView.CardsPackModule.PurchaseCurrency.Value);
            }
        }

        public override void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                // HideStart removes this screen from ViewManager before the close animation
                // begins.
                _context.HideStart();
                _confirmButton.gameObject.SetActive(false);
                _closeButton.gameObject.SetActive(false);

                _overlayImage.DOFade(0f, 0.3f);
                _contentPanel.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    _overlayImage.gameObject.SetActive(false);
                    _confirmPurchasePanel.gameObject.SetActive(false);

                    _titleText.text = string.Empty;
                    _chestImage.sprite = null;
                    _infoText.text = string.Empty;
                    _confirmButtonText.text = string.Empty;

                    // Unity defers Destroy to the end of the frame, so childCount stays constant
                    // and every guarantee panel is visited.
                    for (var i = 0; i < _cardsPackQuantityContainer.childCount; i++)
                    {
                        Destroy(_cardsPackQuantityContainer.GetChild(i).gameObject);
                    }
                });
                
                // HideEnd runs right after the tweens are started, not in their callback; it
                // destroys this screen's GameObject and clears the view's reference.
                _context.HideEnd();
                OnHide?.Invoke();
            }
        }
    }
}
