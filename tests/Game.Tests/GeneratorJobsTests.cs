/*
 * Plays generator jobs through HostGame: buying and upgrading by one, ten and the maximum,
 * collecting by tap and automatically, the offline reward and its ad doubling, and buying
 * improvements. Each test starts past the first run, acts by taps and waits, and checks the live
 * generator and balance and, in several tests, the module's save.
 */
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Generators.Improves;
using Xunit;

namespace Game.Tests
{
    public class GeneratorJobsTests
    {
        [Fact]
        public void BuyingAGeneratorTakesItsCostAndGivesLevelOne()
        {
            var game = HostGame.PastFirstRun(10, 0, 0, 0);
            game.Do("wait 1.5", "tap PurchaseButton Upgrade");

            Assert.Equal(1u, HostGame.Generator(0).Level);
            // 10 − 4 = 6: the first level costs 4, as GeneratorCostAt(0) = ceil(4 × 1.07^0) gives.
            Assert.Equal(6, HostGame.Soft.Value);
            Assert.Equal(1u, game.Load<GeneratorsSaveData>("GeneratorsModule").List[0].Level);
        }

        [Fact]
        public void UpgradingByOneByTenAndByTheMaxTheBalanceAllows()
        {
            var game = HostGame.PastFirstRun(1000, 1, 0, 0);
            game.Do("wait 1.5", "tap UpgradeButton Upgrade");
            Assert.Equal(2u, HostGame.Generator(0).Level);

            // The levels toggle moves to buying ten at a time, so level 2 becomes 12.
            game.Do("tap LevelsUpgrade NextLevelsUpgrade", "tap UpgradeButton Upgrade");
            Assert.Equal(12u, HostGame.Generator(0).Level);

            // Level 10 brings the expansion: its button stands in for the upgrade buttons until it is expanded.
            Assert.StartsWith("refused", game.Do("tap UpgradeButton Upgrade"));
            // After expanding, the toggle is pressed again to reach the maximum mode, whose count
            // is read from NextUpgradeLevels before buying.
            game.Do("tap ExpandButton Expand", "wait 2", "tap LevelsUpgrade NextLevelsUpgrade", "wait 0.5");
            uint max = HostGame.Generator(0).NextUpgradeLevels;
            game.Do("tap BoostUpgradeButton Upgrade");
            // A count above 1 shows the maximum mode bought more than a single level.
            Assert.True(max > 1);
            Assert.Equal(12u + max, HostGame.Generator(0).Level);
            // What is left cannot pay for the next level, so the count bought was the largest
            // affordable.
            Assert.True(HostGame.Soft.Value < GeneratorCostAt(HostGame.Generator(0).Level));
        }

        [Fact]
        public void CollectingByATapAddsTheStoredIncome()
        {
            var game = HostGame.PastFirstRun(0, 1, 0, 0);
            game.Do("wait 2.5");
            // Income waits in the generator until it is tapped.
            Assert.Equal(1, HostGame.Generator(0).CurrencyStored);
            Assert.Equal(0, HostGame.Soft.Value);

            game.Do("tap GeneratorPanel(Clone) Collect");
            Assert.Equal(0, HostGame.Generator(0).CurrencyStored);
            Assert.Equal(1, HostGame.Soft.Value);
        }

        [Fact]
        public void FromTheAutoCollectLevelIncomeIsCollectedWithoutTaps()
        {
            var game = HostGame.PastFirstRun(0, 10, 0, 0);
            game.Do("wait 3.5");

            // Nothing is left stored, so the income went straight into the balance.
            Assert.True(HostGame.Soft.Value >= 20);
            Assert.Equal(0, HostGame.Generator(0).CurrencyStored);
        }

        [Fact]
        public void TimeAwayEarnsAnOfflineRewardThatARewardedAdDoubles()
        {
            var game = HostGame.PastFirstRun(0, 5, 0, 0);
            game.Do("wait 1.5", "quit");
            var saved = game.Load<GeneratorsSaveData>("GeneratorsModule");
            // Moving the saved timestamp back 3600 s makes the restart count an hour away.
            saved.SaveTimestamp -= 3600;
            game.Save("GeneratorsModule", saved);

            game.Start().Do("wait 3");
            double reward = HostGame.Soft.Value;
            // The reward must be at least 5 a second over the 3600 s away.
            Assert.True(reward >= 3600 * 5);
            Assert.Contains("[OfflineRewardScreen(Clone)]", game.Do("show"));

            game.Do("tap OfflineRewardScreen(Clone)/_watchVideoButton WatchVideo", "wait 4");
            // The ad doubles the reward, checked to the nearest whole unit.
            Assert.Equal(2 * reward, HostGame.Soft.Value, 0);
            Assert.DoesNotContain("OfflineRewardScreen", game.Do("show"));
        }

        [Fact]
        public void BuyingOneImprovementThenAllThatAreAffordable()
        {
            var game = HostGame.PastFirstRun(1000, 1, 1, 1);
            game.Do("wait 1.5", "tap ImprovesButton SwitchUpgradesView", "wait 1");
            Assert.Contains("[ImprovesScreen(Clone)]", game.Do("show"));
            var improves = HostGame.Find<ImproveGeneratorsModule>().Progression;
            double power = HostGame.Generator(0).Power;

            game.Do("tap ImprovePanel(Clone)/_purchaseButton Purchase");
            // The first improvement costs 50 and doubles the power.
            Assert.Equal(950, HostGame.Soft.Value);
            Assert.Equal(2 * power, HostGame.Generator(0).Power, 3);
            Assert.Equal(1, improves.CurrentImprovements[0].GlobalIndex);

            game.Do("tap ImprovesScreen(Clone)/_improveAllButton ImproveAll");
            Assert.Equal(4, improves.CurrentImprovements[0].GlobalIndex);
            // Improve all buys the next three at 100, 200 and 400, moving the index from 1 to 4.
            Assert.Equal(950 - 100 - 200 - 400, HostGame.Soft.Value);
            Assert.Equal(new[] { 4, 5, 6, 7 }, game.Load<ImproveGeneratorsSaveData>("ImproveGeneratorsModule").CurrentGlobalIndexes);
        }

        /// <summary>
        /// Expected cost of buying the next level from the given one; for level 10 it is ceil(4 ×
        /// 1.967) = 8.
        /// </summary>
        private static double GeneratorCostAt(uint level) => System.Math.Ceiling(4 * System.Math.Pow(1.07, level));
    }
}
