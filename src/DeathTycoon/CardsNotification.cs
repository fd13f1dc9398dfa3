/*
 * Keeps this notification object active only while the cards view is enabled and some card has a
 * notify, re-evaluating on the view's enable change and on the static Card.OnNotifyChange.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class CardsNotification : BetterBehaviour
	{
		[SerializeField]
		private CardsView _cardsView;

		private void OnDestroy()
		{
			// This is a static event, so it must be removed on destroy.
			Card.OnNotifyChange -= Card_OnNotifyChange;
			if (!(_cardsView == null))
			{
				_cardsView.OnEnableChange -= CardsView_OnEnableChange;
			}
		}

		private void Start()
		{
			ApplyCardsNotification();
			Card.OnNotifyChange += Card_OnNotifyChange;
			_cardsView.OnEnableChange += CardsView_OnEnableChange;
		}

		private void CardsView_OnEnableChange()
		{
			ApplyCardsNotification();
		}

		private void ApplyCardsNotification()
		{
			base.gameObject.SetActive(_cardsView.Enabled && Card.HasNotifies);
		}

		private void Card_OnNotifyChange(bool notify)
		{
			base.gameObject.SetActive(_cardsView.Enabled && notify);
		}
	}
}
