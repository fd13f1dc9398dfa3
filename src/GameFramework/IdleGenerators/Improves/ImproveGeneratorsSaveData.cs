/*
 * Saves the offered improvement window as its global indexes under MessagePack key 0. FillData
 * copies them in list order. A null window, as after Reset, saves null, which SetImprovements
 * treats as a new game starting from index 0.
 */
using System;

using UnityEngine;
using MessagePack;

namespace com.RalleVel.GameFramework.IdleGenerators.Improves
{
    [Serializable]
    [MessagePackObject(keyAsPropertyName: false)]
    public class ImproveGeneratorsSaveData
    {
        [Key(0)]
        public int[] CurrentGlobalIndexes { get { return _currentGlobalIndexes; } set { _currentGlobalIndexes = value; } }

        [SerializeField]
        private int[] _currentGlobalIndexes;

        public void FillData()
        {
            if (ImproveGeneratorsProgression.Instance.CurrentImprovements == null)
            {
                _currentGlobalIndexes = null;
            }
            else
            {
                _currentGlobalIndexes = new int[ImproveGeneratorsProgression.Instance.CurrentImprovements.Length];

                for (int i = 0; i < ImproveGeneratorsProgression.Instance.CurrentImprovements.Length; i++)
                {
                    _currentGlobalIndexes[i] = ImproveGeneratorsProgression.Instance.CurrentImprovements[i].GlobalIndex;
                }
            }
        }
    }
}
