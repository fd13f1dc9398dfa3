/*
 * Holds the persisted reward index of a generator objective. Unity serializes it through the
 * private field and MessagePack through the keyed property.
 */
using MessagePack;
using System;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [Serializable]
    [MessagePackObject]
    public class GeneratorObjectiveData
    {
        [SerializeField]
        private int _currentRewardIndex;

        /// <summary>
        /// CurrentRewardIndex.
        /// </summary>
        [Key(0)]
        public int CurrentRewardIndex { get { return _currentRewardIndex; } set { _currentRewardIndex = value; } }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public GeneratorObjectiveData()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="currentRewardIndex">CurrentRewardIndex.</param>
        public GeneratorObjectiveData(int currentRewardIndex)
        {
            // Both constructors only set the index; the empty one leaves it at 0.
            this._currentRewardIndex = currentRewardIndex;
        }
    }
}
