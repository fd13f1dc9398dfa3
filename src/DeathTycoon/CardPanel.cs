/*
 * Renders a card tile: either its face, with name, picture, level, a progress slider toward the
 * next level and a new badge, or just the rarity back. A normal panel follows its card through
 * level, quantity and viewed events, subscribed in Init or OnEnable and removed in OnDisable,
 * SetEmpty and OnDestroy. InitializeWithQuantity instead sets _disableEvents and shows a starting
 * quantity. StartQuantityAnimation then counts up to the card's real quantity, and
 * StopQuantityAnimation jumps straight to it. The Set methods chain level, then quantity, then
 * viewed, each taking a quantity so the animation can show intermediate values.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class CardPanel : BetterBehaviour
	{
		[SerializeField]
		private bool _isLegendary;

		[SerializeField]
		private TMP_Text _nameText;

		[SerializeField]
		private Image _fillImage;

		[SerializeField]
		private Image _strokeImage;

		[SerializeField]
		private Image _cardImage;

		[SerializeField]
		private TMP_Text _levelText;

		[SerializeField]
		private Slider _levelSlider;

		[SerializeField]
		private Image _levelSliderImage;

		[SerializeField]
		private Image _levelFull;

		[SerializeField]
		private TMP_Text _quantityText;

		[SerializeField]
		private RectTransform _newPanel;

		[SerializeField]
		private Image _cardBack;

		[SerializeField]
		private StylePreset _normalStyle;

		[SerializeField]
		private StylePreset _unachievedStyle;

		[SerializeField]
		private StylePreset _activeStyle;

		/// <summary>
		/// The coroutine handle and both tweeners are kept so StopQuantityAnimation can kill them;
		/// each tweener clears itself on completion.
		/// </summary>
		private MEC.CoroutineHandle _quantityCoroutine;

		private Tweener _sliderQuantityTweener;

		private Tweener _textQuantityTweener;

		private Card _card;

		/// <summary>
		/// Once InitializeWithQuantity sets this, the panel never subscribes to card events, and
		/// Init draws only the card back.
		/// </summary>
		private bool _disableEvents;

		public Card Card => _card;

		public bool IsLegendary => _isLegendary;

		private void OnDestroy()
		{
			// Uses the same guard as the subscribe paths, so only handlers that could have been
			// added are removed.
			if (_card != null && !_disableEvents && _card.Enabled)
			{
				_card.OnLevelChange -= Card_OnLevelChange;
				_card.OnQuantityChange -= Card_OnQuantityChange;
				_card.OnViewed -= Card_OnViewed;
			}
		}

		private void OnEnable()
		{
			if (_card != null && !_disableEvents && _card.Enabled)
			{
				SetCardLevelValues();
				_card.OnLevelChange += Card_OnLevelChange;
				_card.OnQuantityChange += Card_OnQuantityChange;
				_card.OnViewed += Card_OnViewed;
			}
		}

		private void OnDisable()
		{
			if (_card != null && !_disableEvents && _card.Enabled)
			{
				_card.OnLevelChange -= Card_OnLevelChange;
				_card.OnQuantityChange -= Card_OnQuantityChange;
				_card.OnViewed -= Card_OnViewed;
			}
		}

		private void SetCardLevelValues()
		{
			SetCardLevelValues(_card.Quantity);
		}

		private void SetCardLevelValues(int quantity)
		{
			// Level 0 uses the unachieved style with an empty slider and returns early, so the
			// quantity and viewed visuals are left untouched.
			if (_card.Level == 0)
			{
				_levelText.gameObject.SetActive(false);
				_nameText.color = _unachievedStyle.BaseTextColor;
				_quantityText.color = _unachievedStyle.BaseTextColor;
				_cardImage.color = _unachievedStyle.InnerPanelColor;
				_fillImage.color = _unachievedStyle.BaseColor;
				_strokeImage.color = _unachievedStyle.StrokeColor;
				_levelSlider.gameObject.SetActive(true);
				_levelFull.gameObject.SetActive(false);
				_levelSliderImage.color = _unachievedStyle.BaseColor;
				_levelSlider.maxValue = 1f;
				_levelSlider.value = 0f;
				return;
			}
			_levelText.text = _card.Level.ToString();
			_levelText.gameObject.SetActive(true);
			_nameText.color = _normalStyle.BaseTextColor;
			_quantityText.color = _normalStyle.BaseTextColor;
			_levelSliderImage.color = _normalStyle.BaseColor;
			_cardImage.color = _normalStyle.InnerPanelColor;
			_fillImage.color = _normalStyle.BaseColor;
			SetCardQuantityValues(quantity);
		}

		private void SetCardQuantityValues()
		{
			SetCardQuantityValues(_card.Quantity);
		}

		private void SetCardQuantityValues(int quantity)
		{
			// Having enough cards for the next level swaps the slider for the full marker, and at
			// max level the text reads the localized Max. Example: 7 cards against a cost of 5
			// shows the full marker and 7/5.
			if (quantity >= _card.NextLevelCardsQuantityCost)
			{
				_levelSlider.gameObject.SetActive(false);
				_levelFull.gameObject.SetActive(true);
				if (_card.Level >= _card.Model.Rarity.MaxLevel)
				{
					_quantityText.text = ScriptLocalization.Get("Max");
				}
				else
				{
					_quantityText.text = $"{quantity}/{_card.NextLevelCardsQuantityCost}";
				}
			}
			else
			{
				_levelFull.gameObject.SetActive(false);
				_levelSlider.gameObject.SetActive(true);
				_levelSlider.maxValue = _card.NextLevelCardsQuantityCost;
				_levelSlider.value = quantity;
				_quantityText.text = $"{quantity}/{_card.NextLevelCardsQuantityCost}";
			}
			SetViewedValues(quantity);
		}

		private void SetViewedValues()
		{
			SetViewedValues(_card.Quantity);
		}

		private void SetViewedValues(int quantity)
		{
			// The badge shows while the card is unviewed; the stroke uses the active colour when
			// the card is unviewed or its quantity reaches the next cost.
			if (_card.Level > 0)
			{
				if (_card.Viewed)
				{
					_newPanel.gameObject.SetActive(false);
					_strokeImage.color = ((quantity < _card.NextLevelCardsQuantityCost) ? _normalStyle.StrokeColor : _activeStyle.StrokeColor);
				}
				else
				{
					_newPanel.gameObject.SetActive(true);
					_strokeImage.color = _activeStyle.StrokeColor;
				}
			}
		}

		private IEnumerator<float> DoQuantityAnimation(int originQuantity)
		{
			// Waits one frame before reading the slider's maxValue.
			yield return 0f;
			if ((float)originQuantity < _levelSlider.maxValue)
			{
				// The slider tweens from the origin to the quantity, capped at maxValue, at 0.2 s
				// per card. Example: origin 2, quantity 5 and max 10 give a 0.6 s tween.
				int endValue = (int)Mathf.Min(_card.Quantity, _levelSlider.maxValue);
				float duration = (float)(endValue - originQuantity) * 0.2f;
				Singleton<GameAudioController>.Instance.PlayCardQuantitySliderSound();
				_sliderQuantityTweener = _levelSlider.DOValue(endValue, duration).SetEase(Ease.Linear).OnComplete(delegate
				{
					_sliderQuantityTweener = null;
				});
				yield return Timing.WaitForSeconds(0.2f);
			}
			// Each added card then updates the text and pulses it, 0.2 s apart, matching the
			// slider's pace.
			for (int i = originQuantity + 1; i <= _card.Quantity; i++)
			{
				SetCardQuantityValues(i);
				_textQuantityTweener = _quantityText.rectTransform.DOScale(1.2f, 0.1f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo)
					.OnComplete(delegate
					{
						_textQuantityTweener = null;
					});
				yield return Timing.WaitForSeconds(0.2f);
			}
		}

		private void Card_OnLevelChange(Card card)
		{
			SetCardLevelValues();
		}

		private void Card_OnQuantityChange(Card card, int change)
		{
			SetCardQuantityValues();
		}

		private void Card_OnViewed(Card card)
		{
			SetViewedValues();
		}

		public void Init(Card card)
		{
			_card = card;
			_nameText.text = _card.Model.Name;
			_cardImage.sprite = _card.Model.Picture;
			// The face is shown only for an enabled card on an event-driven panel; otherwise the
			// rarity back replaces every face element.
			if (card.Enabled && !_disableEvents)
			{
				_cardBack.gameObject.SetActive(false);
				_cardImage.gameObject.SetActive(true);
				_fillImage.gameObject.SetActive(true);
				_strokeImage.gameObject.SetActive(true);
				SetCardLevelValues();
				// OnEnable subscribes once an inactive panel is activated.
				if (isActiveAndEnabled)
				{
					_card.OnLevelChange += Card_OnLevelChange;
					_card.OnQuantityChange += Card_OnQuantityChange;
					_card.OnViewed += Card_OnViewed;
				}
			}
			else
			{
				_cardBack.sprite = _card.Model.Rarity.BackSprite;
				_cardImage.gameObject.SetActive(false);
				_fillImage.gameObject.SetActive(false);
				_strokeImage.gameObject.SetActive(false);
				_nameText.gameObject.SetActive(false);
				_levelText.gameObject.SetActive(false);
				_levelFull.gameObject.SetActive(false);
				_levelSlider.gameObject.SetActive(false);
				_quantityText.gameObject.SetActive(false);
				_cardBack.gameObject.SetActive(true);
			}
		}

		public void SetEmpty()
		{
			if (_card != null && !_disableEvents && _card.Enabled)
			{
				_card.OnLevelChange -= Card_OnLevelChange;
				_card.OnQuantityChange -= Card_OnQuantityChange;
				_card.OnViewed -= Card_OnViewed;
			}
			// Clears the name and the card reference; the images are left as they were.
			_nameText.text = string.Empty;
			_card = null;
		}

		public void InitializeWithQuantity(Card card, int originQuantity)
		{
			_card = card;
			_nameText.text = _card.Model.Name;
			_cardImage.sprite = _card.Model.Picture;
			_disableEvents = true;
			// Draws the given quantity while events stay off, so later card changes do not
			// overwrite the animation's starting state.
			SetCardLevelValues(originQuantity);
		}

		public void StartQuantityAnimation(int originQuantity)
		{
			_quantityCoroutine = Timing.RunCoroutine(DoQuantityAnimation(originQuantity));
		}

		public void StopQuantityAnimation()
		{
			Timing.KillCoroutines(_quantityCoroutine);
			if (_sliderQuantityTweener != null)
			{
				_sliderQuantityTweener.Kill();
			}
			if (_textQuantityTweener != null)
			{
				_textQuantityTweener.Kill();
			}
			// After the count-up is killed, redraws from the card's current quantity so the final
			// state is exact.
			SetCardQuantityValues();
		}

		public void SolveAnchoredPosition()
		{
			// Fixed name placement; a width delta of -40 makes the text 40 units narrower than its
			// anchors.
			_nameText.rectTransform.anchoredPosition = new Vector2(0f, 70f);
			_nameText.rectTransform.sizeDelta = new Vector2(-40f, 40f);
		}
	}
}
