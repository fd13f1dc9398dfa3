/*
 * MessagePack record of the piggy bank's balance and level index. The integer keys fix the
 * serialized layout, so changing them would stop existing files reading back correctly. Fill
 * copies both values from the controller when saving. The upgrader writes the same two fields from
 * legacy data.
 */
using MessagePack;
using com.RalleVel.GameFramework.Persistence;
using UnityEngine;

namespace com.RalleVel.DeathTycoon
{
    [MessagePackObject(false)]
    public class PiggyBankSaveData : ISaveData<PiggyBankModule>
    {
        private double _currencyValue = 0;
        private int _currentLevelIndex = 0;

        [Key(0)]
        public double CurrencyValue { get => _currencyValue; set => _currencyValue = value; }

        [Key(1)]
        public int CurrentLevelIndex { get => _currentLevelIndex; set => _currentLevelIndex = value; }

        public void Fill(PiggyBankModule context)
        {
            _currencyValue = context.Controller.CurrencyValue;
            _currentLevelIndex = context.Controller.CurrentLevelIndex;
        }
    }
}
