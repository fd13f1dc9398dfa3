/*
 * Checks that CurrencyController adds and subtracts, raises OnChange with the signed amount, and
 * ignores amounts of zero or below.
 */
using System.Collections.Generic;
using com.RalleVel.GameFramework.Economy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CurrencyControllerTests
    {
        [Fact]
        public void AddAndSpendRaiseSignedChangesAndIgnoreAmountsNotAboveZero()
        {
            CurrencyController currency = new GameObject("Soft").AddComponent<CurrencyController>();
            currency.Setup(null, new double[] { 100 }, 0);
            var changes = new List<double>();
            currency.OnChange += changes.Add;

            currency.Add(50);
            currency.Substract(30);
            currency.Add(0);
            currency.Substract(-5);

            // 100 + 50 − 30 = 120; Add(0) and Substract(-5) change nothing and raise no event.
            Assert.Equal(120, currency.Value);
            Assert.Equal(new double[] { 50, -30 }, changes);
        }
    }
}
