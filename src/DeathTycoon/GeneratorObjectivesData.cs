/*
 * Holds the two saved indices of one objectives controller for MessagePack serialization under
 * keys 0 and 1. The snapshot constructor copies them from a live controller, and the controller's
 * Setup reads them back.
 */
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject(false)]
    public class GeneratorObjectivesData
    {
        //VARIABLES AND PROPERTIES
        [SerializeField]
        private int _currentRewardIndex;
        [SerializeField]
        private int _currentObjectiveIndex = -1;

        [Key(0)]
        public int CurrentRewardIndex
        {
            get { return _currentRewardIndex; }
            set { _currentRewardIndex = value; }
        }
        [Key(1)]
        public int CurrentObjectiveIndex
        {
            get { return _currentObjectiveIndex; }
            set { _currentObjectiveIndex = value; }
        }

        //CONSTRUCTORS
        public GeneratorObjectivesData()
        {
        }

        public GeneratorObjectivesData(GeneratorObjectivesController generatorObjectives)
        {
            _currentRewardIndex = generatorObjectives.CurrentRewardIndex;
            _currentObjectiveIndex = generatorObjectives.CurrentObjectiveIndex;
        }
    }
}
