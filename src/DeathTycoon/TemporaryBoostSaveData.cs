/*
 * Save record holding a running boost's end as a wall-clock timestamp, so the remaining time
 * survives restarts.
 */
namespace com.RalleVel.DeathTycoon
{
	using com.RalleVel.GameFramework.Persistence;
	using MessagePack;
	using UnityEngine;

	[MessagePackObject]
	public class TemporaryBoostSaveData : ISaveData<TemporaryBoostModule>
	{
		[SerializeField]
		private double _activeBoostEndTimestamp;

		[Key(0)]
		public double ActiveBoostEndTimestamp { get => _activeBoostEndTimestamp; set => _activeBoostEndTimestamp = value; }

		public void Fill(TemporaryBoostModule context)
		{
			if (context.Controller.IsBoostActive == true)
			{
				// Converts the in-session end time to wall-clock. For example, now 2000, end 65
				// and `Time.time` 35 give 2030.
				_activeBoostEndTimestamp = TimeHelper.GetTimestamp() + context.Controller.ActiveBoostEndTime - Time.time;
			}
			else
			{
				_activeBoostEndTimestamp = 0d;
			}
		}
	}
}
