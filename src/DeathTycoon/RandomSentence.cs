/*
 * Shows a random localized sentence from a term category and replaces it every _sentencePeriod
 * seconds while the component is enabled. The key pool and the current sentence are static, so all
 * instances share them. Each pick removes its key, so no sentence repeats until the pool is empty
 * and refilled. A re-enabled instance shows the last sentence instead of picking a new one.
 */
using DG.Tweening;
using I2.Loc;
using MEC;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class RandomSentence : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		private TMP_Text _sentenceText;

		[SerializeField]
		private string _sentencesCategory;

		[SerializeField]
		private float _sentencePeriod;
		#endregion

		private static List<string> _sentencesKeys;
		private static string _currentSentence;

		private CoroutineHandle _coroutine;

		#region MonoBehaviour's Methods
		private void OnDestroy()
		{
			Timing.KillCoroutines(_coroutine);
		}

		private void OnDisable()
		{
			// Killing the coroutine stops updates while disabled, and OnEnable starts a new one.
			Timing.KillCoroutines(_coroutine);
		}

		private void OnEnable()
		{
			if(!string.IsNullOrEmpty(_currentSentence))
			{
				_sentenceText.text = _currentSentence;
			}
			else
			{
				UpdateSentence();
			}
			// With an infinite timeout, the periodic call runs until OnDisable or OnDestroy kills
			// it.
			_coroutine = Timing.CallPeriodically(
				float.PositiveInfinity,
				_sentencePeriod,
				UpdateSentence
			);
		}
		#endregion

		#region Methods
		private void UpdateSentence()
		{
			if (_sentencesKeys == null || _sentencesKeys.Count <= 0)
			{
				// The refill uses the category of whichever instance finds the shared pool empty.
				_sentencesKeys = LocalizationManager.GetTermsList(_sentencesCategory);		
			}
				
			int randomIndex = Random.Range(0, _sentencesKeys.Count);
			_currentSentence = ScriptLocalization.Get(_sentencesKeys[randomIndex]);
			_sentenceText.text = _currentSentence;
			// Removing the shown key shrinks the pool by one, so a category of 5 terms cycles
			// through all 5 before refilling.
			_sentencesKeys.RemoveAt(randomIndex);
		}
		#endregion
	}
}
