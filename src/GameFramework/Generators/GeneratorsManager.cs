/*
 * Holds the serialized generator models; GeneratorsController creates one Generator for each,
 * matched to saved data by index.
 */
using UnityEngine;
using Sirenix.Serialization;

using com.RalleVel.GameFramework;

namespace com.RalleVel.GameFramework.Generators
{
    public class GeneratorsManager : SerializedBetterBehaviour
    {
        [SerializeField] private GeneratorModel[] _generators;

        public GeneratorModel[] Generators { get { return _generators; } }
    }
}
