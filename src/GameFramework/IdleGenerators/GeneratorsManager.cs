/*
 * Holds the serialized generator models in order and pre-initializes each; GeneratorsController
 * builds one runtime Generator per model from this array.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework.IdleGenerators
{
    public class GeneratorsManager : Singleton<GeneratorsManager>
    {
        [SerializeField]
        private GeneratorModel[] _generators;

        public GeneratorModel[] Generators => _generators;

        public void PreInitialize()
        {
            for (int i = 0; i < _generators.Length; i++)
            {
                _generators[i].PreInitialize();
            }
        }
    }
}
