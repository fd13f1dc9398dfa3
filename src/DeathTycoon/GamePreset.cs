/*
 * A named, serializable snapshot of v1 save data. It is set once through the constructor and
 * exposed read-only.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DeathTycoonData_v1 = com.RalleVel.DeathTycoon.Persistence.Deprecated.v1.DeathTycoonData;

namespace com.RalleVel.DeathTycoon
{
    [System.Serializable]
    public class GamePreset
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private DeathTycoonData_v1 _data;

        public GamePreset(string name, DeathTycoonData_v1 data)
        {
            _name = name;
            _data = data;
        }

        public string Name { get { return _name; } }
        public DeathTycoonData_v1 Data { get { return _data; } }
    }
}
