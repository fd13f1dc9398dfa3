/*
 * Tracks one global power boost, timed in `Time.time` seconds. While a boost runs, the generators'
 * global multiplier includes `_powerMultiplier`, and a delayed call removes it at the end time.
 * `Setup` restores a boost from the saved wall-clock timestamp; `Init` then schedules its end.
 * Starting or extending a boost saves the state right away.
 */
namespace com.RalleVel.DeathTycoon
{
	using System;
	using MEC;
	using UnityEngine;

	public class TemporaryBoostController : MonoBehaviour
	{
		[SerializeField] private float _powerMultiplier;

		private TemporaryBoostModule _context;
		/// <summary>
		/// Absolute `Time.time` at which the boost ends; zero means no boost is active.
		/// </summary>
		private float _activeBoostEndTime;
		private CoroutineHandle _activeBoostCoroutine;

		public float PowerMultiplier => _powerMultiplier;
		public float ActiveBoostEndTime => _activeBoostEndTime;
		public bool IsBoostActive => _activeBoostEndTime > 0f;

		public event Action OnActiveBoostChange;

		private void ActiveBoostEnd()
		{
			_activeBoostEndTime = 0f;

			// Removes exactly the multiplier that was added when the boost started or was
			// restored.
			_context.Generators.Controller.SubstractGlobalPowerMultiplier(_powerMultiplier);

			OnActiveBoostChange?.Invoke();

			_context.Persistence.SaveAsync();
			_context.Persistence.Clear();
		}

		public void Setup(TemporaryBoostModule context)
		{
			_context = context;

			var data = _context.Persistence.Data;
			double timestamp = data.ActiveBoostEndTimestamp;
			double currentTimestamp = TimeHelper.GetTimestamp();

			// A saved end in the past is ignored. For a future end, saved 1000, now 940 and
			// `Time.time` 5 give an end time of 65, which is 60 seconds from now.
			if (timestamp > currentTimestamp)
			{
				_context.Generators.Controller.AddGlobalPowerMultiplier(_powerMultiplier);

				_activeBoostEndTime = (float)(timestamp - currentTimestamp) + Time.time;
			}
		}

		public void Init()
		{
			if (_activeBoostEndTime > 0f)
			{
				// Uses the remaining time computed in `Setup`. It depends on `Setup` having run
				// first.
				_activeBoostCoroutine = Timing.CallDelayed(_activeBoostEndTime - Time.time, ActiveBoostEnd, gameObject);
			}
		}

		public void AddActiveBoost(float duration)
		{
			// Extending adds the duration to the current end and reschedules the single pending
			// end call. The multiplier is not added again and `OnActiveBoostChange` is not raised.
			if (IsBoostActive == true)
			{
				_activeBoostEndTime += duration;

				Timing.KillCoroutines(_activeBoostCoroutine);

				_activeBoostCoroutine = Timing.CallDelayed(_activeBoostEndTime - Time.time, ActiveBoostEnd, gameObject);
			}
			else
			{
				_context.Generators.Controller.AddGlobalPowerMultiplier(_powerMultiplier);

				// A new boost adds the multiplier once and ends `duration` seconds from now.
				_activeBoostEndTime = Time.time + duration;

				_activeBoostCoroutine = Timing.CallDelayed(duration, ActiveBoostEnd, gameObject);
				OnActiveBoostChange?.Invoke();
			}

			_context.Persistence.SaveAsync();
			_context.Persistence.Clear();
		}
	}
}
