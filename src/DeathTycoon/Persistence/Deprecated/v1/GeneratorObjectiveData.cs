/*
 * Holds a single reward index for one generator objective at MessagePack key 0, also as a
 * SerializeField-marked field. The parameterless constructor leaves it at 0, and the other
 * constructor sets it.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class GeneratorObjectiveData
    {
        [SerializeField]
        private int _currentRewardIndex;

        [Key(0)] public int CurrentRewardIndex { get => _currentRewardIndex; set => _currentRewardIndex = value; }

        public GeneratorObjectiveData() { }
        public GeneratorObjectiveData(int currentRewardIndex)
        {
            _currentRewardIndex = currentRewardIndex;
        }
    }
}
