/*
 * Holds the economy's balances as one MessagePack-serialized array, filled from the live
 * currencies by Fill.
 */
using MessagePack;
using UnityEngine;
using com.RalleVel.GameFramework.Persistence;

namespace com.RalleVel.GameFramework.Economy
{
    /// <summary>
    /// Key 0 holds the currency balances in the order soft, hard, prestige.
    /// </summary>
    [MessagePackObject]
    public class EconomySaveData : ISaveData<EconomyModule>
    {
        [SerializeField] private double[] _currenciesValues;

        [Key(0)] public double[] CurrenciesValues { get => _currenciesValues; set => _currenciesValues = value; }

        public EconomySaveData()
        {
        }

        public void Fill(EconomyModule context)
        {
            // A new array sized to the currency count is made on each fill, so entry i matches
            // Currencies[i] and CurrencyController.Setup reads it back by that index.
            _currenciesValues = new double[context.Currencies.Length];

            for (int i = 0; i < context.Currencies.Length; i++)
            {
                _currenciesValues[i] = context.Currencies[i].Value;
            }
        }
    }
}
