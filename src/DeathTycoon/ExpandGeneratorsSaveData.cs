/*
 * Save data for generator expansions: one entry per generator holding the shown step and reward
 * indices. MessagePack serializes it under integer keys, and Unity serializes it through the
 * private fields. Fill copies the indices from the module's controllers, either for all of them or
 * for one generator index.
 */
using UnityEngine;
using MessagePack;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.DeathTycoon
{
    
    [MessagePackObject(false)]
    public class ExpandGeneratorsSaveData : ISaveData<ExpandGeneratorsModule>
    {
        [SerializeField] private GeneratorExpansionData[] _generatorExpansionData;
        
        [Key(0)]
        public GeneratorExpansionData[] GeneratorExpansionData
        {
            get => _generatorExpansionData;
            set => _generatorExpansionData = value;
        }

        public void Fill(ExpandGeneratorsModule context)
        {
            if (context.Controllers != null)
            {
                if (_generatorExpansionData == null || _generatorExpansionData.Length < context.Controllers.Length)
                {
                    // The array is sized from the controller count when missing or too short, and then
                    // filled with fresh entries.
                    _generatorExpansionData = new GeneratorExpansionData[context.Controllers.Length];
                }
                // Entries are rebuilt from the controllers in order, so entry i matches the
                // controller made for generator i. Extra entries in a longer saved array are kept.
                for (int i = 0; i < context.Controllers.Length; i++)
                {
                    _generatorExpansionData[i] = new GeneratorExpansionData(context.Controllers[i].CurrentExpansionIndex, context.Controllers[i].CurrentRewardIndex);
                }
            }
        }
        
        public void Fill(ExpandGeneratorsModule context, int generatorIndex)
        {
            // With no array yet, a single-generator fill falls back to filling every entry.
            if (_generatorExpansionData == null)
            {
                Fill(context);
            }
            else
            {
                _generatorExpansionData[generatorIndex] = new GeneratorExpansionData(context.Controllers[generatorIndex].CurrentExpansionIndex, context.Controllers[generatorIndex].CurrentRewardIndex);
            }
        }
    }
    
    [MessagePackObject(false)]
    public class GeneratorExpansionData
    {
        public GeneratorExpansionData()
        {
        }

        /// <summary>
        /// Captures a controller's shown step and reward index at the time of filling.
        /// </summary>
        public GeneratorExpansionData(int currentExpansionIndex, int currentRewardIndex)
        {
            _currentExpansionIndex = currentExpansionIndex;
            _currentRewardIndex = currentRewardIndex;
        }

        [SerializeField] private int _currentExpansionIndex;
        [SerializeField] private int _currentRewardIndex;
        
        [Key(0)]
        public int CurrentExpansionIndex
        {
            get => _currentExpansionIndex;
            set => _currentExpansionIndex = value;
        }
        
        [Key(1)]
        public int CurrentRewardIndex
        {
            get => _currentRewardIndex;
            set => _currentRewardIndex = value;
        }
    }

}
