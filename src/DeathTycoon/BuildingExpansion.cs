/*
 * Holds the inspector-set settings of one building expansion step: the level it needs, its
 * hard-currency reward, its generator power multiplier, its achieved and locked icons, and the
 * building pieces it reveals.
 */
namespace com.RalleVel.DeathTycoon
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	[Serializable]
	public class BuildingExpansion
	{
		[SerializeField] private double _levelRequired;
		[SerializeField] private double _hardCurrencyReward;
		[SerializeField] private double _generatorPowerMultiplicator;
		[SerializeField] private Sprite _achievedIcon;
		[SerializeField] private Sprite _lockedIcon;
		[SerializeField] private List<BuildingComponent> _visibleComponents;

		/// <summary>
		/// This field is not serialized, so it stays -1 until Initialize assigns the step's
		/// position.
		/// </summary>
		private int _index = -1;

		public double LevelRequired { get => _levelRequired; }
		public double HardCurrencyReward { get => _hardCurrencyReward; }
		public double GeneratorPowerMultiplicator { get => _generatorPowerMultiplicator; }
		public List<BuildingComponent> VisibleComponents { get => _visibleComponents; }

		public int Index { get => _index; }
		public Sprite AchievedIcon { get => _achievedIcon; }
		public Sprite LockedIcon { get => _lockedIcon; }

		public void Initialize(int index)
		{
			_index = index;
		}
	}
}
