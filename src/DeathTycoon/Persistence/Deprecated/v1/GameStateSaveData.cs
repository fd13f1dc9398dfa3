/*
 * Keeps session-level state: whether this is the first session, the current first-time flow step,
 * the count of completed rewarded ads and the total soft currency earned. These are MessagePack
 * keys 0 to 3.
 */
using System.Xml.Schema;
using MessagePack;
using MessagePack.Formatters;
using UnityEngine;
using UnityEngine.Serialization;

namespace com.RalleVel.DeathTycoon.Persistence.Deprecated.v1
{
    [MessagePackObject]
    public class GameStateSaveData
    {
        /// <summary>
        /// These fields lack SerializeField, so Unity's serializer skips them as private fields and
        /// only the MessagePack properties carry them. A new instance starts with IsFirstSession
        /// true and the flow step at the enum's zero value.
        /// </summary>
        private bool _isFirstSession = true;
        private FtueStateController.EFirstTimeFlowStep _currentFirstTimeFlowStep;
        private int _totalRewardedAdsCompleted;
        private double _totalSoftCurrencyEarned;

        [Key(0)] public bool IsFirstSession { get => _isFirstSession; set => _isFirstSession = value; }
        [Key(1)] public FtueStateController.EFirstTimeFlowStep CurrentFirstTimeFlowStep { get => _currentFirstTimeFlowStep; set => _currentFirstTimeFlowStep = value; }
        [Key(2)] public int TotalRewardedAdsCompleted { get => _totalRewardedAdsCompleted; set => _totalRewardedAdsCompleted = value; }
        [Key(3)] public double TotalSoftCurrencyEarned { get => _totalSoftCurrencyEarned; set => _totalSoftCurrencyEarned = value; }

        public void FillData()
        {
        }
    }
}
