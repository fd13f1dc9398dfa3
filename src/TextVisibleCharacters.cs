/*
 * While enabled, hides the last few characters of a TextMesh Pro text and shows them one at a time
 * on a repeating timer. Once all are visible it hides them again and starts over.
 */
using MEC;
using TMPro;
using UnityEngine;

namespace com.RalleVel
{
	[RequireComponent(typeof(TMP_Text))]
	public class TextVisibleCharacters : BetterBehaviour
	{
		[SerializeField]
		private int _hiddenLength = 3;

		[SerializeField]
		private float _period = 0.4f;

		private TMP_Text _text;

		private MEC.CoroutineHandle _hideCoroutine;

		public TMP_Text Text
		{
			get
			{
				if (_text == null)
					_text = GetComponent<TMP_Text>();

				return _text;
			}
		}

		private void OnEnable()
		{
			Text.maxVisibleCharacters = Text.textInfo.characterCount - _hiddenLength;
			// With an infinite duration the periodic call runs until OnDisable kills it through
			// the stored handle.
			_hideCoroutine = Timing.CallPeriodically(float.PositiveInfinity, _period, ChangeLength);
		}

		private void OnDisable()
		{
			Timing.KillCoroutines(_hideCoroutine);
		}

		private void ChangeLength()
		{
			// With 10 characters and _hiddenLength 3, the visible count cycles 7, 8, 9, 10, 7,
			// changing once per _period seconds.
			if (Text.maxVisibleCharacters == Text.textInfo.characterCount)
				Text.maxVisibleCharacters = Text.textInfo.characterCount - _hiddenLength;
			else
				Text.maxVisibleCharacters++;
		}
	}
}
