/*
 * Wraps an array of BuildingExpansionData as MessagePack key 0 and as a SerializeField-marked
 * field. The property and the field share storage, and the array stays null until it is assigned.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class BuildingsExpansionsSaveData
    {
        [SerializeField]
        private BuildingExpansionData[] _buildingExpansionData;

        [Key(0)] public BuildingExpansionData[] BuildingExpansionData { get => _buildingExpansionData; set => _buildingExpansionData = value; }

        public void FillData()
        {
        }
    }
}
