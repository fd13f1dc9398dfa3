/*
 * Builds one objectives controller per generator plus one for all generators and restores each
 * from saved data by position. Through Init, which must follow Setup, the controllers then
 * subscribe to level changes.
 */
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    public class ObjectivesController : MonoBehaviour
    {
        //VARIABLES AND PROPERTIES
        private ObjectivesModule _context;
        private GeneratorObjectivesController[] _generatorObjectives;
        private bool _isInitialized;

        public GeneratorObjectivesController[] GeneratorObjectives => _generatorObjectives;

        //METHODS
        public void Setup(ObjectivesModule context)
        {
            _context = context;
            ObjectivesSaveData data = _context.Persistence.Data;
            int generatorsCount = _context.Generators.Controller.Generators.Length;
            // The extra last slot holds the all-generators controller. Example: 4 generators give
            // 5 controllers, with slot 4 being the all-generators one; a saved array of length 3
            // leaves slots 3 and 4 starting from defaults.
            _generatorObjectives = new GeneratorObjectivesController[generatorsCount + 1];

            for (int i = 0; i < generatorsCount; i++)
            {
                _generatorObjectives[i] = new GeneratorObjectivesController(_context.Generators.Controller.Generators[i], _context);
                _generatorObjectives[i].Setup(data.GeneratorObjectiveData == null || i >= data.GeneratorObjectiveData.Length ? null : data.GeneratorObjectiveData[i]);
            }

            _generatorObjectives[generatorsCount] = new GeneratorObjectivesController(null, _context);
            _generatorObjectives[generatorsCount].Setup(data.GeneratorObjectiveData == null || generatorsCount >= data.GeneratorObjectiveData.Length ? null : data.GeneratorObjectiveData[generatorsCount]);
        }

        public void Init()
        {
            for (int i = 0; i < _generatorObjectives.Length; i++)
                _generatorObjectives[i].Init();
        }
    }
}
