/*
 * Snapshots the expansion progress of generator panels that have a building into one array indexed
 * by generator index, which MessagePack writes under key 0.
 */
namespace com.RalleVel.DeathTycoon
{
	using MessagePack;
	using System;
	using UnityEngine;

	[Serializable]
	[MessagePackObject]
	public class BuildingsExpansionsSaveData
	{
		[SerializeField] private BuildingExpansionData [] _buildingExpansionData;

		[Key (0)]
		public BuildingExpansionData [] BuildingExpansionData { get => _buildingExpansionData; set => _buildingExpansionData = value; }

		public void FillData ()
		{
			// While the view has no panels, this does nothing and leaves the array as it was.
			if (Singleton<GeneratorsView>.Instance.GeneratorsPanels != null)
			{
				if (_buildingExpansionData == null)
				{
					// The array is created once, sized by the panel count, and grown when that
					// count increases later.
					_buildingExpansionData = new BuildingExpansionData[Singleton<GeneratorsView>.Instance.GeneratorsPanels.Length];
				}
				else if (_buildingExpansionData.Length < Singleton<GeneratorsView>.Instance.GeneratorsPanels.Length)
				{
					// Array.Resize keeps the existing entries and leaves the new slots null, and
					// the array never shrinks here.
					Array.Resize (ref _buildingExpansionData, Singleton<GeneratorsView>.Instance.GeneratorsPanels.Length);
				}

				for (int i = 0; i < Singleton<GeneratorsView>.Instance.GeneratorsPanels.Length; i++)
				{
					// A panel without a building keeps whatever its slot already held, which is
					// null for a new slot. The slot comes from Generator.Index, not the loop
					// position, so that index must be below the panel count or the write throws
					// IndexOutOfRangeException.
					if (Singleton<GeneratorsView>.Instance.GeneratorsPanels[i].Building != null)
					{
						_buildingExpansionData [Singleton<GeneratorsView>.Instance.GeneratorsPanels [i].Generator.Index] = new BuildingExpansionData (Singleton<GeneratorsView>.Instance.GeneratorsPanels [i].Building.CurrentExpansionIndex, Singleton<GeneratorsView>.Instance.GeneratorsPanels [i].Building.CurrentRewardIndex);
					}
				}
			}
		}
	}
}
