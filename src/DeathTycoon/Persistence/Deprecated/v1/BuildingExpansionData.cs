/*
 * Holds two indices for one building's expansion progress. The private fields carry SerializeField
 * for Unity serialization, and MessagePack reads and writes the Key-numbered properties that wrap
 * those same fields, so both serializers see the same values.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class BuildingExpansionData
    {
        [SerializeField]
        private int _currentExpansionIndex = 0;
        [SerializeField]
        private int _currentRewardIndex = 0;

        [Key(0)] public int CurrentExpansionIndex { get => _currentExpansionIndex; set => _currentExpansionIndex = value; }
        [Key(1)] public int CurrentRewardIndex { get => _currentRewardIndex; set => _currentRewardIndex = value; }

        public BuildingExpansionData() { }
        public BuildingExpansionData(int currentExpansionIndex, int currentRewardIndex)
        {
            _currentExpansionIndex = currentExpansionIndex;
            _currentRewardIndex = currentRewardIndex;
        }
    }
}
