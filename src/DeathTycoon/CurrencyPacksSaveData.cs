/*
 * Holds the save data for currency pack countdowns. Fill snapshots each countdown held by the
 * module's free controller into a CurrencyPackData record. GetGemsPackDataByKey later finds a
 * record by pack key.
 */
using MessagePack;
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject]
    public class CurrencyPacksSaveData : ISaveData<CurrencyPacksModule>
    {
        private CurrencyPackData[] _currencyPacksTimers;

        [Key(0)]
        public CurrencyPackData[] CurrencyPacksTimers
        {
            get
            {
                return _currencyPacksTimers;
            }
            set
            {
                _currencyPacksTimers = value;
            }
        }

        public void Fill(CurrencyPacksModule context)
        {
            _currencyPacksTimers = new CurrencyPackData[context.FreeController.CurrencyPacksCountdown.Count];

            for(int i = 0; i < context.FreeController.CurrencyPacksCountdown.Count; i++)
            {
                // Converts the countdown's EndTime from the Time.time clock to an absolute
                // timestamp. With a timestamp of 1000, an EndTime of 250 and a Time.time of 100,
                // 150 seconds remain, so 1150 is stored.
                _currencyPacksTimers[i] = new CurrencyPackData(context.FreeController.CurrencyPacksCountdown[i].CurrencyPack.Key, 
                    TimeHelper.GetTimestamp() + context.FreeController.CurrencyPacksCountdown[i].EndTime - Time.time);
            }
        }
        /// <summary>
        /// Linear search that returns the first record with the key, or null when none matches. It
        /// expects _currencyPacksTimers to have been set by Fill or by loading.
        /// </summary>
        public CurrencyPackData GetGemsPackDataByKey(string key)
        {
            for (int i = 0; i < _currencyPacksTimers.Length; i++)
            {
                if (_currencyPacksTimers[i].Key == key)
                {
                    return _currencyPacksTimers[i];
                }
            }

            return null;
        }
    }
}
