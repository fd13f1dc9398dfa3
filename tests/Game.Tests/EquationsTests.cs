/*
 * Checks the equation types on small inputs: generator cost, affordable upgrade count, list
 * lookup, keyed segments, a constant and a level dictionary.
 */
using System.Collections.Generic;
using System.Reflection;
using com.RalleVel.GameFramework;
using Xunit;

namespace Game.Tests
{
    public class EquationsTests
    {
        [Fact]
        public void GeneratorCostSumsTheLevelsBoughtFromTheCurrentLevel()
        {
            var cost = new GeneratorCostEquation(10, 2f);

            // Cost is 10 × 2^level: 10 at level 0 and 40 at level 2; Calc(0, 3) sums levels 0 to
            // 2.
            Assert.Equal(10, cost.Calc(0));
            Assert.Equal(40, cost.Calc(2));
            Assert.Equal(10 + 20 + 40, cost.Calc(0, 3));
        }

        [Fact]
        public void MaxUpgradeIsTheLargestAffordableCountAndZeroWhenShort()
        {
            var max = new GeneratorMaxUpgradeEquation(10, 2f);

            // From level 0, 70 buys exactly 10 + 20 + 40; 69 stops after 30; from level 1 the next
            // step costs 20, so 19 buys none.
            Assert.Equal(3, max.Calc(0, 70));
            Assert.Equal(2, max.Calc(0, 69));
            Assert.Equal(0, max.Calc(1, 19));
        }

        [Fact]
        public void ListReadsByIndexAndHoldsTheLastEntryPastTheEnd()
        {
            var list = new ListEquation(new double[] { 5, 7, 9 });

            Assert.Equal(7, list.Calc(1));
            // Index 3 is past the end of three entries, so the last value 9 holds.
            Assert.Equal(9, list.Calc(3));
        }

        [Fact]
        public void MultipleUsesTheSegmentOfTheGreatestKeyNotAboveX()
        {
            var equation = new MultipleEquation(new SortedList<int, IEquation>
            {
                { 0, new ListEquation(new double[] { 1, 2, 3 }) },
                { 3, new GeneratorCostEquation(100, 2f) },
            });

            // x = 1 reads the list at key 0; x = 4 uses key 3, and 200 = 100 × 2^1 shows the
            // segment is evaluated at 4 − 3 = 1.
            Assert.Equal(2, equation.Calc(1));
            Assert.Equal(200, equation.Calc(4));
            Assert.Equal(8, new SimpleValueEquation(8).Calc(123));
        }

        [Fact]
        public void DictionaryGivesTheLevelsValueOrOne()
        {
            var equation = new IntFloatDictionaryEquation();
            // The dictionary is private, so the test fills it by reflection.
            typeof(IntFloatDictionaryEquation).GetField("_intFloatDictionary", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(equation, new Dictionary<int, float> { { 25, 0.5f }, { 10, 0.75f } });

            Assert.Equal(0.5, equation.Calc(25), 5);
            Assert.Equal(1, equation.Calc(11));
            // Keys come out ascending although they went in as 25 then 10.
            Assert.Equal(new[] { 10, 25 }, equation.IntFloatDictionary.Keys);
        }
    }
}
