/*
 * Save data for the objectives module: one GeneratorObjectivesData per controller, serialized by
 * MessagePack under key 0. Fill snapshots each controller's indices in controller order, the same
 * order in which ObjectivesController.Setup reads them back.
 */
using com.RalleVel.GameFramework.Persistence;
using MessagePack;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject(false)]
    public class ObjectivesSaveData : ISaveData<ObjectivesModule>
    {
        private GeneratorObjectivesData[] _generatorObjectiveData;

        [Key(0)]
        public GeneratorObjectivesData[] GeneratorObjectiveData
        {
            get { return _generatorObjectiveData; }
            set { _generatorObjectiveData = value; }
        }

        public void Fill(ObjectivesModule context)
        {
            if (context.Controller.GeneratorObjectives != null)
            {
                // The array is allocated when missing or shorter than the generator count.
                if (_generatorObjectiveData == null || _generatorObjectiveData.Length < context.Controller.GeneratorObjectives.Length)
                    _generatorObjectiveData = new GeneratorObjectivesData[context.Controller.GeneratorObjectives.Length];

                // An existing longer array is kept, so entries past the controller count keep
                // their earlier values.
                for (int i = 0; i < context.Controller.GeneratorObjectives.Length; i++)
                    _generatorObjectiveData[i] = new GeneratorObjectivesData(context.Controller.GeneratorObjectives[i]);
            }
        }
    }
}
