/*
 * Records which improvements are current in an ImproveGeneratorsModule by storing only their
 * global indexes, in the progression's order, under MessagePack key 0.
 */
using com.RalleVel.GameFramework.Generators.Improves;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject(false)]
    public class ImproveGeneratorsSaveData
    {
        [SerializeField]
        int[] _currentGlobalIndexes;

        public ImproveGeneratorsSaveData() { }

        [Key(0)]
        public int[] CurrentGlobalIndexes { get => _currentGlobalIndexes; set => _currentGlobalIndexes = value; }

        public void FillData(ImproveGeneratorsModule context)
        {
            // A missing improvement list is saved as null, while an empty one gives an empty
            // array, so the two cases stay distinct. Improvements with GlobalIndex 3 and 7 would
            // give [3, 7].
            if (context.Progression.CurrentImprovements == null)
            {
                _currentGlobalIndexes = null;
                return;
            }
            _currentGlobalIndexes = new int[context.Progression.CurrentImprovements.Length];
            for (int i = 0; i < context.Progression.CurrentImprovements.Length; i++)
            {
                _currentGlobalIndexes[i] = context.Progression.CurrentImprovements[i].GlobalIndex;
            }
        }
    }
}
