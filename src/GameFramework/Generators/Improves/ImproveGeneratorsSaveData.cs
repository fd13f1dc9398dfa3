/*
 * Save record for improvements: only the global indexes still offered, in list order, under
 * MessagePack key 0. Null is written when the progression has no list, and on the next setup that
 * makes the list start again from 0.
 */
using UnityEngine;
using MessagePack;
using com.RalleVel.GameFramework.Persistence;
using Sirenix.OdinInspector;

namespace com.RalleVel.GameFramework.Generators.Improves
{
    [MessagePackObject]
    public class ImproveGeneratorsSaveData : ISaveData<ImproveGeneratorsModule>
    {
        [SerializeField] private int[] _currentGlobalIndexes;

        [Key(0)]
        public int[] CurrentGlobalIndexes { get => _currentGlobalIndexes; set => _currentGlobalIndexes = value; }
        
        public void Fill(ImproveGeneratorsModule context)
        {
            if (context.Progression.CurrentImprovements == null)
                _currentGlobalIndexes = null;
            else
            {
                _currentGlobalIndexes = new int[context.Progression.CurrentImprovements.Length];
                
                for (int i = 0; i < context.Progression.CurrentImprovements.Length; i++)
                {
                    _currentGlobalIndexes[i] = context.Progression.CurrentImprovements[i].GlobalIndex;
                }
            }
        }
    }
}
