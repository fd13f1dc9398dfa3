/*
 * Save record for the generators module: a timestamp and one GeneratorData per generator, stored
 * by MessagePack with keys 0 and 1. Fill rebuilds both from the module's current generators in
 * controller order. OfflineGeneratorsController reads the list by that position.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using MessagePack;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Generators
{
    [MessagePackObject]
    public class GeneratorsSaveData : ISaveData<GeneratorsModule>
    {
        [SerializeField] private double _saveTimestamp;
        [SerializeField] private GeneratorData[] _list;

        /// <summary>
        /// Time of save in seconds. 0 if never saved.
        /// </summary>
        [Key(0)] public double SaveTimestamp { get => _saveTimestamp; set => _saveTimestamp = value; }

        [Key(1)] public GeneratorData[] List { get => _list; set => _list = value; }

        public void Fill(GeneratorsModule context)
        {
            // Stamped at fill time. TimeSinceLastSave measures the away time from this value.
            _saveTimestamp = TimeHelper.GetTimestamp();
            _list = new GeneratorData[context.Controller.Generators.Length];

            for (int i = 0; i < context.Controller.Generators.Length; i++)
            {
                _list[i] = new GeneratorData(context.Controller.Generators[i]);
            }
        }
    }
}
