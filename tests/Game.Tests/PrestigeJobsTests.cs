/*
 * Drives a started game through its text commands to check the late-game jobs: prestige, generator
 * expansion, expansion rewards and objective rewards. Each test writes module saves into the
 * game's folder, restarts or starts the game, taps named buttons, then checks the live modules
 * found in the scene and the save files the game wrote back. Several tests quit and start again to
 * check that the result survives a reload.
 */
using System;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Prestige;
using Xunit;

namespace Game.Tests
{
    public class PrestigeJobsTests
    {
        // Past the first run, then started again on a save changed by `change` (the first start has run no frame yet).
        private static HostGame Restarted(Action<HostGame> change, double soft, params uint[] levels)
        {
            // PastFirstRun has already started the game once. The saves written by change only
            // reach the game because Start loads again from the same folder.
            HostGame game = HostGame.PastFirstRun(soft, levels);
            change(game);
            // Start returns the same HostGame, so the caller keeps the folder and can read and
            // write its saves.
            return game.Start();
        }

        [Fact]
        public void PrestigeBanksWhatWasSpentRebootsAndMovesOnWhenTheLocationIsDone()
        {
            var game = Restarted(g =>
            {
                // The game starts at prestige count 2. The third currency value (60) is what a
                // prestige adds its earnings to, as the asserts below check.
                g.Save("PrestigeModule", new PrestigeSaveData { PrestigeCount = 2, LastPrestigeCurrency = 20 });
                // A soft balance of 1e7 is enough for the upgrades tapped below and for the boost
                // upgrade that earns prestige currency.
                g.Save("EconomyModule", new EconomySaveData { CurrenciesValues = new[] { 1e7, 0, 60 } });
                g.Save("ImproveGeneratorsModule", new ImproveGeneratorsSaveData { CurrentGlobalIndexes = new[] { 4, 5, 6, 7 } });
            }, 0, 1, 1, 1);
            // The 1.5 second wait lets the loading scene hand over to the game scene before any
            // tap.
            game.Do("wait 1.5", "tap LevelsUpgrade NextLevelsUpgrade", "tap LevelsUpgrade NextLevelsUpgrade", "wait 0.1");
            var prestige = HostGame.Find<PrestigeModule>().Controller;
            // The balance is read before the boost upgrade so that the amount it spends can be
            // measured.
            double before = HostGame.Soft.Value;
            game.Do("tap BoostUpgradeButton Upgrade");
            // Prestige currency is earned as the square root of the soft spent divided by 1000.
            // For example, spending 1,000,000 gives sqrt(1000), about 31.62.
            double earned = Math.Sqrt((before - HostGame.Soft.Value) / 1000);
            Assert.Equal(earned, prestige.CurrentPrestigeCurrency, 6);
            Assert.True(prestige.PrestigeAvailable);

            // Opening the prestige screen and asking to reset takes two screens, each given time
            // to animate in before the next tap.
            game.Do("tap PrestigeButton ShowPrestige", "wait 1", "tap PrestigeScreen(Clone)/_resetButton ShowConfirmReset", "wait 1.5");
            // The confirm text names a location change, which is offered because the current
            // location is done.
            Assert.Contains("Reset.Confirm.ChangeLocationTitle", game.Do("show"));
            // The 12 second wait covers the scene reload that a prestige triggers.
            game.Do("tap PrestigeScreen(Clone)/ConfirmResetButton Prestige", "wait 12");

            Assert.Contains("scene GameScene\nloaded\n[PrestigeSuccessfullScreen(Clone)]", game.Do("show"));
            // The saved count rises from the seeded 2 to 3.
            Assert.Equal(3, game.Load<PrestigeSaveData>("PrestigeModule").PrestigeCount);
            // The earned prestige currency is banked on top of the seeded 60.
            Assert.Equal(60 + earned, game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[2], 6);
            Assert.Equal(4, HostGame.Soft.Value);
            // Every generator goes back to level 0 after the prestige.
            Assert.Equal(new uint[] { 0, 0, 0 }, Array.ConvertAll(game.Load<GeneratorsSaveData>("GeneratorsModule").List, g => g.Level));
            // The improvement progress seeded at indexes 4 to 7 starts over at index 0.
            Assert.Equal(0, HostGame.Find<ImproveGeneratorsModule>().Progression.CurrentImprovements[0].GlobalIndex);
            Assert.Equal("Hell", HostGame.Find<PrestigeLocationsModule>().Manager.CurrentLocation.Key);

            // Quitting writes the saves, and the fresh start below must rebuild the same state
            // from them alone.
            game.Do("quit");
            game.Start().Do("wait 1.5");
            Assert.Equal(3, HostGame.Find<PrestigeModule>().Controller.PrestigesCount);
            Assert.Equal("Hell", HostGame.Find<PrestigeLocationsModule>().Manager.CurrentLocation.Key);
            Assert.Equal(60 + earned, HostGame.Find<EconomyModule>().Currencies[2].Value, 6);
        }

        [Fact]
        public void ExpandingWhenTheLevelAllowsMultipliesThePowerAndIsSaved()
        {
            // Generator 0 at level 10 may expand, while generator 1 at level 9 may not. Seeded
            // marks both as expanded zero times.
            var game = HostGame.PastFirstRun(0, 10, 9, 0);
            game.Do("wait 1.5");
            // These controllers belong to this start, so they are only read before the quit below.
            var expansions = HostGame.Find<ExpandGeneratorsModule>().Controllers;
            Assert.True(expansions[0].CanExpand);
            Assert.False(expansions[1].CanExpand);
            // The power is taken before expanding so that the doubling can be checked.
            double power = HostGame.Generator(0).Power;

            game.Do("tap ExpandButton Expand", "wait 2");

            Assert.False(expansions[0].CanExpand);
            Assert.Equal(2 * power, HostGame.Generator(0).Power, 6);
            // The expansion index saved for generator 0 goes from 0 to 1.
            Assert.Equal(1, game.Load<ExpandGeneratorsSaveData>("ExpandGeneratorsModule").GeneratorExpansionData[0].CurrentExpansionIndex);
            game.Do("quit");
            game.Start().Do("wait 1.5");
            // HostGame.Generator looks the generator up again after the restart, so this reads the
            // reloaded value.
            Assert.Equal(2 * power, HostGame.Generator(0).Power, 6);
        }

        [Fact]
        public void EachExpansionRewardIsClaimedInTurnFromTheExpansionsScreen()
        {
            // Generator 0 has one expansion done and no reward claimed yet, and the other two have
            // not been expanded (-1).
            var game = Restarted(g => g.Save("ExpandGeneratorsModule", new ExpandGeneratorsSaveData
            {
                GeneratorExpansionData = new[] { new GeneratorExpansionData(1, 0), new GeneratorExpansionData(-1, 0), new GeneratorExpansionData(-1, 0) }
            }), 0, 10, 0, 0);
            // The first tap opens the list of buildings, and the second tap opens the expansions
            // of one building.
            game.Do("wait 1.5", "tap ExpansionRewardsButton ShowExpansions", "wait 1", "tap ExpandGeneratorButton(Clone)/_buildingButton ShowBuildingExpansions", "wait 0.5");
            Assert.Contains("[ExpansionsScreen(Clone)]", game.Do("show"));

            game.Do("tap ExpandGeneratorPanel(Clone)/_claimButton Claim", "wait 1.5");
            // The first claim pays 2 hard currency, starting from the seeded 0.
            Assert.Equal(2, HostGame.Find<EconomyModule>().HardCurrency.Value);
            game.Do("tap ExpandGeneratorPanel(Clone)/_claimButton#1 Claim", "wait 1");

            // The second claim pays 5 more: 2 + 5 = 7.
            Assert.Equal(7, HostGame.Find<EconomyModule>().HardCurrency.Value);
            // Two claims move generator 0's reward index from 0 to 2.
            Assert.Equal(2, game.Load<ExpandGeneratorsSaveData>("ExpandGeneratorsModule").GeneratorExpansionData[0].CurrentRewardIndex);
            Assert.Equal(7, game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[1]);
        }

        [Fact]
        public void GeneratorObjectiveRewardsPayCurrencyThenACardPack()
        {
            // With generators at levels 10, 1 and 1, the first objectives of generator 0 are
            // already complete and can be claimed.
            var game = HostGame.PastFirstRun(0, 10, 1, 1);
            game.Do("wait 1.5", "tap ObjectivesButton ShowObjectives", "wait 1");
            Assert.Contains("[ObjectivesScreen(Clone)]", game.Do("show"));

            game.Do("tap ObjectivePanel(Clone)/_completeButton ClaimReward", "wait 0.5");
            Assert.Equal(5, HostGame.Find<EconomyModule>().HardCurrency.Value);
            // FindObjectOfType returns null when no such screen exists, so the first reward has
            // opened no card pack.
            Assert.Null(HostGame.Find<OpenCardsPacksScreen>());

            game.Do("tap ObjectivePanel(Clone)/_completeButton#1 ClaimReward", "wait 0.5");
            // The second reward is a card pack, so the pack-opening screen is shown with the
            // objective pack's name.
            var opened = HostGame.Find<OpenCardsPacksScreen>();
            Assert.True(opened.IsVisible);
            Assert.Contains(opened.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "CardsPack.Objective.Name");
            // Both claims are counted on the first objectives record.
            Assert.Equal(2, game.Load<ObjectivesSaveData>("ObjectivesModule").GeneratorObjectiveData[0].CurrentRewardIndex);
            // The card pack reward adds no hard currency, so the balance stays at the 5 from the
            // first reward.
            Assert.Equal(5, HostGame.Find<EconomyModule>().HardCurrency.Value);
        }
    }
}
