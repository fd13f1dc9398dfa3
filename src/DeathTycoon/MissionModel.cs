/*
 * Defines a mission as an asset: a key, an unlock condition and a complete condition. The Odin
 * serialized base lets the interface-typed conditions be stored.
 */
using com.RalleVel.GameFramework;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [CreateAssetMenu(menuName = "[Death Tycoon] Daily Missions/Mission")]
    [System.Serializable]
    public class MissionModel : SerializedScriptableObject
    {
        [SerializeField] private string _key;
        /// <summary>
        /// A null value makes the mission always unlocked in PickRandomMission.
        /// </summary>
        [SerializeField] private ICondition _unlockCondition;
        [SerializeField] private ICondition _completeCondition;

        private string _description;

        public string Key
        {
            get
            {
                return _key;
            }
        }
        public ICondition UnlockCondition
        {
            get
            {
                return _unlockCondition;
            }
        }
        public ICondition CompleteCondition
        {
            get
            {
                return _completeCondition;
            }
        }

        /// <summary>
        /// Two models clash when their complete conditions have the same runtime type, so a model
        /// also clashes with itself; PickRandomMission uses this to keep one mission per condition
        /// type.
        /// </summary>
        public bool IsNotCompatibleWith(MissionModel missionModel)
        {
            return _completeCondition.GetType() == missionModel.CompleteCondition.GetType();
        }
    }
}
