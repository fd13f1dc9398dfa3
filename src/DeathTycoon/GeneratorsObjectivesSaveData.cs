/*
 * Saves the current reward index of each generator objective into an array, in the same order as
 * ObjectivesController lists them. FillData only runs while the generators view has its panels;
 * otherwise it leaves whatever was loaded untouched.
 */
using System;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
  [Serializable]
  [MessagePackObject(false)]
  public class GeneratorsObjectivesSaveData
  {
    [SerializeField]
    private GeneratorObjectiveData[] _generatorObjectiveData;

    public GeneratorsObjectivesSaveData()
    {

    }

    /// <summary>
    /// This can still be null if FillData has not run with panels present and nothing was loaded.
    /// </summary>
    [Key(0)]
    public GeneratorObjectiveData[] GeneratorObjectiveData { get => _generatorObjectiveData; set => _generatorObjectiveData = value; }

    public void FillData()
    {
      // When GeneratorsPanels is null, the loaded array, or null, is kept exactly as it is.
      if (Singleton<GeneratorsView>.Instance.GeneratorsPanels != null)
      {
        // The array is sized from the objectives count; an array loaded shorter than that is
        // replaced.
        if (_generatorObjectiveData is null || _generatorObjectiveData.Length < Singleton<ObjectivesController>.Instance.GeneratorObjectives.Length)
        {
          _generatorObjectiveData = new GeneratorObjectiveData[Singleton<ObjectivesController>.Instance.GeneratorObjectives.Length];
        }

        // A loaded array that is longer than needed keeps its extra trailing entries. For example,
        // with 5 stored entries and 3 objectives, entries 3 and 4 keep their old values.
        for (int i = 0; i < Singleton<ObjectivesController>.Instance.GeneratorObjectives.Length; i++)
        {
          _generatorObjectiveData[i] = new GeneratorObjectiveData(Singleton<ObjectivesController>.Instance.GeneratorObjectives[i].CurrentRewardIndex);
        }
      }
    }
  }
}
