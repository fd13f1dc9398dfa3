/*
 * Stores one building's saved progress as two indices, written by MessagePack under keys 0 and 1
 * and by Unity through the serialized backing fields.
 */
namespace com.RalleVel.DeathTycoon
{
	using MessagePack;
	using System;
	using UnityEngine;

	[Serializable]
	[MessagePackObject]
	public class BuildingExpansionData
	{
		[SerializeField] private int _currentExpansionIndex;
		[SerializeField] private int _currentRewardIndex;

		/// <summary>
		/// Leaves both indices at 0 until the properties set them.
		/// </summary>
		public BuildingExpansionData ()
		{
		}

		public BuildingExpansionData (int currentExpansionIndex, int currentRewardIndex)
		{
			_currentExpansionIndex = currentExpansionIndex;
			_currentRewardIndex = currentRewardIndex;
		}

		[Key(0)]
		public int CurrentExpansionIndex { get => _currentExpansionIndex; set => _currentExpansionIndex = value; }

		[Key(1)]
		public int CurrentRewardIndex { get => _currentRewardIndex; set => _currentRewardIndex = value; }
	}
}
