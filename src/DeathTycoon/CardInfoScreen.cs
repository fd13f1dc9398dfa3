/*
 * Shows an enlarged card with its rarity, sentence, mechanics and an upgrade button over a dimmed
 * overlay. Setup(CardInfoView) must run first, so that Hide and UpgradeCard can reach the owning
 * view. Setup(Card) fills in the content and reuses the existing card panel unless its legendary
 * flag differs. Show animates the info panel open and only then pops in the card panel. Hide
 * reverses this and, once the tween ends, empties the panel and lets the view destroy the screen.
 * _isVisible turns a repeated Show or Hide into a no-op.
 */
using System;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class CardInfoScreen : ScreenBehaviour
	{
		[SerializeField]
		private Image _overlayImage;

		[SerializeField]
		private RectTransform _cardInfoPanel;

		[SerializeField]
		private TMP_Text _rarityText;

		[SerializeField]
		private Button _upgradeButton;

		[SerializeField]
		private TMP_Text _upgradeCostText;

		[SerializeField]
		private TMP_Text _sentenceText;

		[SerializeField]
		private CardMechanicPanel[] _mechanicsPanels;

		[SerializeField]
		private LevelUpEffect _levelUpEffect;

		[SerializeField]
		private RectTransform _contentPanel;

		private CardInfoView _context;

		private Card _card;

		private CardPanel _cardPanel;

		private bool _isVisible;

		public override event Action OnShow;

		public override event Action OnHide;

		public void Setup(CardInfoView context)
		{
			_context = context;
		}

		public void Setup(Card card)
		{
			_card = card;
			// Legendary and normal cards use different prefabs, so a panel of the wrong kind is
			// destroyed and rebuilt below.
			if (_cardPanel != null && _cardPanel.IsLegendary != card.Model.Rarity.IsLegendary)
			{
				UnityEngine.Object.Destroy(_cardPanel.gameObject);
				_cardPanel = null;
			}
			if (_cardPanel == null)
			{
				if (card.Model.Rarity.IsLegendary)
				{
					_cardPanel = UnityEngine.Object.Instantiate(CardsView.LegendaryCardPanelPrefab, _contentPanel);
				}
				else
				{
					_cardPanel = UnityEngine.Object.Instantiate(CardsView.CardPanelPrefab, _contentPanel);
				}
				// Sibling index 1 places the card panel after the content panel's first child; the
				// 2.5 scale matches the size Show later animates it back to.
				_cardPanel.RectTransform.SetSiblingIndex(1);
				_cardPanel.RectTransform.localScale = new Vector3(2.5f, 2.5f, 1f);
				_cardPanel.RectTransform.anchoredPosition = new Vector2(0f, 580f);
			}
			_cardPanel.Init(_card);
			_rarityText.text = $"{_card.Model.Rarity.Name} <sprite name={_card.Model.Rarity.Key}Card>";
			_rarityText.fontMaterial = _card.Model.Rarity.TextMaterial;
			// Level 0 is the unachieved state, so no upgrade button is offered.
			if (_card.Level > 0)
			{
				_upgradeButton.gameObject.SetActive(true);
				_upgradeButton.Enabled = _card.CanUpgrade;
				_upgradeCostText.text = $"<sprite name=\"HardCurrency\" tint=\"1\">{_card.NextLevelCurrencyCost}";
			}
			else
			{
				_upgradeButton.gameObject.SetActive(false);
			}
			_sentenceText.text = _card.Model.Sentence;
			// Panels past the model's mechanics count are hidden; if the model has more mechanics
			// than there are panels, the extra ones are not shown.
			for (int i = 0; i < _mechanicsPanels.Length; i++)
			{
				if (i < _card.Model.Mechanics.Length)
				{
					_mechanicsPanels[i].gameObject.SetActive(true);
					_mechanicsPanels[i].Init(_card.Model.Mechanics[i]);
				}
				else
				{
					_mechanicsPanels[i].gameObject.SetActive(false);
				}
			}
		}

		public bool Show(Card card)
		{
			Setup(card);
			return Show();
		}

		public override bool Show()
		{
			if (!_isVisible)
			{
				_isVisible = true;
				if (this.OnShow != null)
				{
					this.OnShow();
				}
				// Starts the info panel flat on Y and the card panel hidden at unit scale, so the
				// completion callback can grow the card to 2.5 after the panel opens.
				_cardInfoPanel.localScale = new Vector3(1f, 0f, 1f);
				_cardPanel.gameObject.SetActive(false);
				_overlayImage.gameObject.SetActive(true);
				_cardInfoPanel.gameObject.SetActive(true);
				_cardPanel.RectTransform.localScale = Vector3.one;
				_overlayImage.DOFade(0.8f, 0.2f);
				_cardInfoPanel.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate
				{
					_cardPanel.gameObject.SetActive(true);
					_cardPanel.RectTransform.DOScale(2.5f, 0.15f).SetEase(Ease.OutBack);
				});
				return true;
			}
			return false;
		}

		public override void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				// HideStart runs before the tween, so the screen leaves ViewManager at once;
				// HideEnd in the callback destroys this object, so nothing may touch it
				// afterwards.
				_context.HideStart();
				Singleton<GameAudioController>.Instance.PlayCloseButtonSound();
				_overlayImage.DOFade(0f, 0.3f);
				_cardInfoPanel.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate
				{
					_overlayImage.gameObject.SetActive(false);
					_cardInfoPanel.gameObject.SetActive(false);
					_cardPanel.SetEmpty();
					_context.HideEnd();
					if (this.OnHide != null)
					{
						this.OnHide();
					}
				});
			}
		}

		public void UpgradeCard()
		{
			// The cost is read before Upgrade because a successful upgrade changes
			// NextLevelCurrencyCost to the following level's price.
			double nextLevelCurrencyCost = _card.NextLevelCurrencyCost;
			if (_card.Upgrade())
			{
				_context.PurchaseCurrencyView.Substract(nextLevelCurrencyCost);
				Singleton<GameAudioController>.Instance.PlayUpgradeCardSound();
				_levelUpEffect.Play();
				_upgradeButton.Enabled = _card.CanUpgrade;
				_upgradeCostText.text = $"<sprite name=HardCurrency>{_card.NextLevelCurrencyCost}";
			}
			else
			{
				Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
				_context.NoHardCurrencyView.Show(_card.NextLevelCurrencyCost);
			}
		}

		public void UpgradeCardWarning()
		{
			Singleton<GameAudioController>.Instance.PlayWarningSound();
		}
	}
}
