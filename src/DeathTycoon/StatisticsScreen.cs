/*
 * Shows overall statistics plus one GeneratorStatsPanel per generator. Setup must run first: it
 * stores the StatisticsView that supplies the modules and instantiates the per-generator panels
 * under the content container. Show rebuilds the global text on each call, and Hide hands closing
 * back to the view, which destroys the screen.
 */
using System;
using com.RalleVel.GameFramework;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
	public class StatisticsScreen : ScreenBehaviour
	{
		public StatisticsView Context
		{
			get
			{
				return this._context;
			}
		}

		public override event Action OnShow;

		public override event Action OnHide;

		public void Setup(StatisticsView context)
		{
			this._context = context;
			// Builds one panel per entry of Generators, in array order; with no generators the
			// list stays empty. The panels are built again each time the view creates a new
			// screen.
			for (int i = 0; i < this._context.GeneratorsModule.Controller.Generators.Length; i++)
			{
				GeneratorStatsPanel generatorStatsPanel = UnityEngine.Object.Instantiate<GeneratorStatsPanel>(this._generatorStatsPanelPrefab, this._generatorsStatsContent);
				generatorStatsPanel.Init(this._context.GeneratorsModule.Controller.Generators[i], this);
			}
		}

		public override bool Show()
		{
			// While a temporary boost is active, the per-second figure is divided by
			// PowerMultiplier to show the unboosted rate. For example, 600 per second with a
			// multiplier of 3 is shown as 200.
			if (this._context.TemporaryBoostModule.Controller.IsBoostActive)
			{
				this._globalStatsText.text = string.Format(ScriptLocalization.Get("Statistics.Global.Info"), GameStateManager.TotalSoftCurrencyEarned.FormatWithSuffix(false), (this._context.GeneratorsModule.Controller.TotalPowerPerSecond / this._context.TemporaryBoostModule.Controller.PowerMultiplier).FormatWithSuffix(false));
			}
			else
			{
				this._globalStatsText.text = string.Format(ScriptLocalization.Get("Statistics.Global.Info"), GameStateManager.TotalSoftCurrencyEarned.FormatWithSuffix(false), this._context.GeneratorsModule.Controller.TotalPowerPerSecond.FormatWithSuffix(false));
			}
			this._statisticsPanel.gameObject.SetActive(true);
			if (!this._isVisible)
			{
				this._isVisible = true;
				Singleton<GameAudioController>.Instance.PlayGenericButtonSound();
				this._statisticsPanel.gameObject.SetActive(true);
				if (this.OnShow != null)
				{
					this.OnShow();
				}
				return true;
			}
			return false;
		}

		public override void Hide()
		{
			if (this._isVisible)
			{
				this._isVisible = false;
				this._context.HideStart();
				Singleton<GameAudioController>.Instance.PlayCloseButtonSound();
				this._statisticsPanel.gameObject.SetActive(false);
				this._context.HideEnd();
				if (this.OnHide != null)
				{
					this.OnHide();
				}
			}
		}

		[SerializeField]
		private RectTransform _statisticsPanel;

		[SerializeField]
		private TMP_Text _globalStatsText;

		[SerializeField]
		private RectTransform _generatorsStatsContent;

		[SerializeField]
		private GeneratorStatsPanel _generatorStatsPanelPrefab;

		private StatisticsView _context;

		private bool _isVisible;
	}
}
