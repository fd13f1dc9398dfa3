/*
 * Holds the inspector-set equation that PrestigeController uses to turn spent exchange currency
 * into pending prestige currency.
 */
using UnityEngine;

namespace com.RalleVel.GameFramework.Prestige
{
    public class PrestigeProgression : SerializedBetterBehaviour
    {
        [SerializeField] private IEquation _prestigeCurrencyEquation;

        public PrestigeProgression()
        {
        }

        public IEquation PrestigeCurrencyEquation => _prestigeCurrencyEquation;
    }
}
