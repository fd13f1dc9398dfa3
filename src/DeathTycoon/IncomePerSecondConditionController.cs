/*
 * Tracks a goal of reaching a target total income per second across the generators, through the
 * IConditionController interface. Each constructor sets the target and starting progress, then
 * subscribes to the static Generator.OnPowerPerSecondDirty event. Every such event recomputes
 * progress, raises OnProgress and runs Check, which latches completion and raises OnComplete.
 * Dispose drops the static subscription and clears the listeners.
 */
using System;
using UnityEngine;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators;

namespace com.RalleVel.DeathTycoon
{
	public class IncomePerSecondConditionController : IConditionController
	{
		#region Variables

		private GeneratorsModule _context;
		private TemporaryBoostModule _temporaryBoostModule;

		private IncomePerSecondCondition _condition;

		private bool _completed;

		private double _completeValue;
		private double _progress;

		#endregion

		#region Properties

		public string Description { get { return null; } }
		public double CompleteValue { get { return _completeValue; } }
		public double Progress { get { return _progress; } }

		#endregion

		#region Events & Callbacks

		public event Action<IConditionController> OnProgress;
		public event Action<IConditionController> OnComplete;

		/// <summary>
		/// With DiscardTemporaryBoost set and a boost active, the boost is divided out: 600 per
		/// second under a 2x boost counts as 300. The flag is tested first because
		/// _temporaryBoostModule is fetched only when the flag is set.
		/// </summary>
		private void Generator_OnPowerPerSecondDirty(Generator generator)
		{
			if (_condition.DiscardTemporaryBoost && _temporaryBoostModule.Controller.IsBoostActive)
				_progress = _context.Controller.TotalPowerPerSecond / _temporaryBoostModule.Controller.PowerMultiplier;
			else
				_progress = _context.Controller.TotalPowerPerSecond;

			OnProgress?.Invoke(this);

			Check();
		}

		#endregion

		#region Constructor

		public IncomePerSecondConditionController(IncomePerSecondCondition condition, ModulesManager gameManager)
		{
			_context = gameManager.GetModule<GeneratorsModule>();
			_condition = condition;

			if (_condition.DiscardTemporaryBoost)
				_temporaryBoostModule = gameManager.GetModule<TemporaryBoostModule>();

			_completeValue = _condition.IncomePerSecondEquation.Calc();

			// Progress is read here but Check is not called, so a target that is already met
			// completes only on the next dirty event or an explicit Check.
			if (_condition.DiscardTemporaryBoost && _temporaryBoostModule.Controller.IsBoostActive)
				_progress = _context.Controller.TotalPowerPerSecond / _temporaryBoostModule.Controller.PowerMultiplier;
			else
				_progress = _context.Controller.TotalPowerPerSecond;

			Generator.OnPowerPerSecondDirty += Generator_OnPowerPerSecondDirty;
		}

		/// <summary>
		/// Restores a saved state: the target and progress are taken as given and are not
		/// recalculated.
		/// </summary>
		public IncomePerSecondConditionController(IncomePerSecondCondition condition, ModulesManager gameManager, double completeValue, double progress)
		{
			_context = gameManager.GetModule<GeneratorsModule>();
			_condition = condition;
			_completeValue = completeValue;
			_progress = progress;

			if (_condition.DiscardTemporaryBoost)
				_temporaryBoostModule = gameManager.GetModule<TemporaryBoostModule>();

			Generator.OnPowerPerSecondDirty += Generator_OnPowerPerSecondDirty;
		}

		~IncomePerSecondConditionController()
		{
			Dispose();
		}

		#endregion

		#region Methods

		public bool Check()
		{
			// Completion stays latched until Reset, so OnComplete is raised at most once per
			// cycle.
			if (_completed)
				return true;

			if (_progress >= _completeValue)
			{
				_completed = true;
				OnComplete?.Invoke(this);
			}

			return _completed;
		}

		public void Reset()
		{
			_completed = false;

			_completeValue = _condition.IncomePerSecondEquation.Calc();
			// Progress drops to 0 rather than to the current income, and it is refreshed on the
			// next dirty event.
			_progress = 0;
		}

		public void Dispose()
		{
			OnProgress = null;
			OnComplete = null;

			// Because the event is static, its handler keeps this instance reachable until this
			// line runs.
			Generator.OnPowerPerSecondDirty -= Generator_OnPowerPerSecondDirty;
		}

		#endregion
	}
}
