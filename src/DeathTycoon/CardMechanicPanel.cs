/*
 * Displays one card mechanic's icon, description and power as a percentage, and refreshes the
 * power text on each level change of the card from Init onward.
 */
using com.RalleVel.GameFramework;
using UnityEngine;
using UnityEngine.UI;

namespace com.RalleVel.DeathTycoon
{
	public class CardMechanicPanel : BetterBehaviour
	{
		[SerializeField]
		private Image _iconImage;

		[SerializeField]
		private TMPro.TMP_Text _descriptionText;

		[SerializeField]
		private TMPro.TMP_Text _powerText;

		private CardMechanic _cardMechanic;

		private void OnDestroy()
		{
			if (_cardMechanic.Card != null)
			{
				_cardMechanic.Card.OnLevelChange -= Card_OnLevelChange;
			}
		}

		private void UpdateMechanicValues()
		{
			// An unachieved card previews its level-one value; Abs makes a value of -0.05 display
			// as 5 percent.
			if (_cardMechanic.Card.Level == 0)
			{
				double levelOneValue = System.Math.Abs(_cardMechanic.GetValue(1));
				_powerText.text = $"+{BigNumbersHelper.FormatWithSuffix(levelOneValue * 100.0, true)}%";
			}
			else
			{
				double currentValue = System.Math.Abs(_cardMechanic.GetValue(_cardMechanic.Card.Level));
				// When the card can be upgraded, a green line showing what one more level adds
				// sits above the current total.
				if (_cardMechanic.Card.CanUpgrade)
				{
					double levelIncrement = System.Math.Abs(_cardMechanic.LevelIncrement);
					_powerText.text = $"<size=32><color=#00a06c><sprite name=\"Upgrade\" color=#00a06c>+{BigNumbersHelper.FormatWithSuffix(levelIncrement * 100.0, true)}%</color></size><br>+{BigNumbersHelper.FormatWithSuffix(currentValue * 100.0, true)}%";
				}
				else
				{
					_powerText.text = $"+{BigNumbersHelper.FormatWithSuffix(currentValue * 100.0, true)}%";
				}
			}
		}

		private void Card_OnLevelChange(Card card)
		{
			UpdateMechanicValues();
		}

		public void Init(CardMechanic cardMechanic)
		{
			_cardMechanic = cardMechanic;
			_iconImage.sprite = cardMechanic.Icon;
			_descriptionText.text = cardMechanic.Description;
			UpdateMechanicValues();
			// Subscribed after the first update; OnDestroy removes this handler.
			_cardMechanic.Card.OnLevelChange += Card_OnLevelChange;
		}
	}
}
