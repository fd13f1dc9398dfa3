/*
 * Covers the screen while ModulesManager loads and mirrors its progress. The slider's maximum is
 * the total number of steps, and each progress event writes the localized "Initializing" format
 * filled with the current and total step counts. On completion it unsubscribes, starts the game
 * music, fades the overlay out over 0.2 s and destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using com.RalleVel.GameFramework;
using I2.Loc;
using Sirenix.Utilities;
using com.RalleVel.GameFramework.Prestige;

namespace com.RalleVel.DeathTycoon
{
	public class EndLoaderView : BetterBehaviour 
	{
		#region Inspector Fields
		[SerializeField]
		private ModulesManager _modulesManager;

		[SerializeField]
		private PrestigeModule _prestigeModule;

		[SerializeField]
		private Image _overlay;

		[SerializeField]
		private TMP_Text _progressText;

		[SerializeField]
		private Slider _progressSlider;
		#endregion

		private string _initializingFormat;

		#region MonoBehaviour's Methods
		private void OnDestroy()
		{
			if (_modulesManager != null)
			{
				_modulesManager.OnLoadProgress -= ModulesManager_OnLoadProgress;
				_modulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
			}
		}

		private void Start()
		{
			_progressSlider.maxValue = _modulesManager.TotalLoadingSteps;
			// The format is read once, here; its {0} and {1} receive the current and total steps,
			// so step 3 of 10 fills {0} = 3 and {1} = 10.
			_initializingFormat = ScriptLocalization.Get("Initializing");
			_modulesManager.OnLoadProgress += ModulesManager_OnLoadProgress;
			_modulesManager.OnLoadComplete += ModulesManager_OnLoadComplete;
		}
		#endregion

		#region Event Handlers
		private void ModulesManager_OnLoadProgress()
		{
			_progressText.text = string.Format(
				_initializingFormat,
				_modulesManager.CurrentLoadingStep,
				_modulesManager.TotalLoadingSteps
			);
			// The slider value is in steps, matching the maxValue set in Start.
			_progressSlider.value = _modulesManager.CurrentLoadingStep;
		}

		private void ModulesManager_OnLoadComplete()
		{
			// Unsubscribing happens before Hide because this object is destroyed once the fade
			// ends.
			_modulesManager.OnLoadProgress -= ModulesManager_OnLoadProgress;
			_modulesManager.OnLoadComplete -= ModulesManager_OnLoadComplete;
			
			if(_prestigeModule.Controller.PrestigesCount >= 0)
			{
				Singleton<GameAudioController>.Instance.PlayGameMusic(true); 
			}

			Hide();
		}
		#endregion

		#region Methods
		public void Hide()
		{
			// The GameObject is destroyed only from the fade's OnComplete, so the overlay stays
			// until it is fully transparent.
			_overlay.DOFade(0f, .2F).OnComplete(() => Destroy(gameObject));
		}
		#endregion
	}
}
