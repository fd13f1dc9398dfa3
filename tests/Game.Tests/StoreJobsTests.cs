/*
 * Checks the store's jobs: free and paid gem packs, deals, time jumps, temporary boosts, the piggy
 * bank and the offer shown when gems run short. InStore seeds a game with 1000 soft currency and a
 * chosen gem balance and generator level, then opens the store. Paid turns on a successful billing
 * result for one purchase only, so every unpaid tap can be checked to grant nothing. Timers are
 * checked against the current timestamp, and several tests edit saved end times between quit and
 * start so that a countdown appears to have passed.
 */
using System;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using Xunit;

namespace Game.Tests
{
    public class StoreJobsTests
    {
        // Past the first run with this balance of gems, the first generator at this level and the store open.
        private static HostGame InStore(double gems, uint level, bool premiumTab)
        {
            // Only generator 0 has a level, so the income comes from it alone.
            var game = HostGame.Seeded(1000, gems, HostGame.Tutorials, level, 0, 0);
            // SwitchStoreView toggles the store; here it opens it.
            game.Start().Do("wait 1.5", "tap StoreButton SwitchStoreView");
            // The premium tab's tap straight after lands as a finger's would, once the store has set up its panels.
            game.Do(premiumTab ? "tap StoreScreen(Clone)/_gemsButton ShowPremiumTab" : "wait 0.5", "wait 0.5");
            return game;
        }

        // Only the test's own call makes the billing stand-in pay.
        private static void Paid(Action purchase)
        {
            // The purchase flag is static and outlives a start, so it is set just around the call.
            UM_InAppPurchaseManager.TestPurchaseSucceeds = true;
            try
            {
                purchase();
            }
            finally
            {
                // The finally turns the flag off even if the purchase throws, so later unpaid taps
                // still fail.
                UM_InAppPurchaseManager.TestPurchaseSucceeds = false;
            }
        }

        /// <summary>
        /// The income is read from the live generators, so it includes any boost active at the time
        /// of the call.
        /// </summary>
        private static double IncomePerSecond => HostGame.Find<GeneratorsModule>().Controller.TotalPowerPerSecond;

        /// <summary>
        /// A timestamp on the same clock as the saved end times, so differences give the time left.
        /// </summary>
        private static double Now => com.RalleVel.TimeHelper.GetTimestamp();

        [Fact]
        public void TheFreePackIsClaimedAndItsCountdownRestartsAPaidPackIsGrantedOnlyWhenPaid()
        {
            var game = InStore(0, 1, true);
            Assert.True(HostGame.Find<InAppPurchasesModule>().Controller.IsConnected);
            Assert.Contains("Store.Free", game.Do("show"));
            Assert.Contains("$0.99", game.Do("show"));

            // The free pack gives 20 gems, starting from 0.
            game.Do("tap CurrencyPackPanel(Clone)/_purchaseButton Purchase", "wait 0.2");
            Assert.Equal(20, HostGame.Hard.Value);
            Assert.Contains("Free in ", game.Do("show"));
            // During its countdown the pack's button is disabled: a second claim is refused.
            Assert.StartsWith("refused", game.Do("tap CurrencyPackPanel(Clone)/_purchaseButton Purchase"));
            Assert.Equal(20, HostGame.Hard.Value);
            CurrencyPackData timer = game.Load<CurrencyPacksSaveData>("HardCurrencyPacksModule").CurrencyPacksTimers[0];
            Assert.Equal("Free", timer.Key);
            // The countdown ends about a minute after the claim. The range from 55 to 61 allows
            // for time the test took.
            Assert.InRange(timer.EndTimestamp - Now, 55, 61);

            // The countdown ends (it runs on while the game is closed), the pack is free again and claimed again.
            game.Do("quit");
            // The end time is moved to one second from now while the game is closed. The
            // 2.5-second wait after the start lets it pass.
            timer.EndTimestamp = Now + 1;
            game.Save("HardCurrencyPacksModule", new CurrencyPacksSaveData { CurrencyPacksTimers = new[] { timer } });
            game.Start().Do("wait 2.5", "tap StoreButton SwitchStoreView", "wait 1", "tap StoreScreen(Clone)/_gemsButton ShowPremiumTab", "wait 0.5");
            Assert.Contains("Store.Free", game.Do("show"));
            game.Do("tap CurrencyPackPanel(Clone)/_purchaseButton Purchase", "wait 0.2");
            // The second claim adds another 20: 20 + 20 = 40.
            Assert.Equal(40, HostGame.Hard.Value);
            Assert.InRange(game.Load<CurrencyPacksSaveData>("HardCurrencyPacksModule").CurrencyPacksTimers[0].EndTimestamp - Now, 55, 61);

            // The paid pack tapped without payment leaves the balance unchanged.
            game.Do("tap CurrencyPackPanel(Clone)/_purchaseButton#1 Purchase");
            Assert.Equal(40, HostGame.Hard.Value);
            Paid(() => game.Do("tap CurrencyPackPanel(Clone)/_purchaseButton#1 Purchase"));
            // When paid, the pack adds 100: 40 + 100 = 140.
            Assert.Equal(140, HostGame.Hard.Value);
        }

        [Fact]
        public void TheStarterDealIsShownRefusedUnpaidThenRotatedAfterItsTimeAndBought()
        {
            var game = InStore(0, 1, true);
            var deals = HostGame.Find<DealsModule>().Controller;
            Assert.Equal("Starter", deals.CurrentDeal.Key);
            Assert.Contains("$1.99", game.Do("show"));
            // An unpaid purchase of the deal changes nothing: the deal stays and no gems arrive.
            game.Do("tap DealPanel(Clone)/_purchaseButton Purchase");
            Assert.Equal("Starter", deals.CurrentDeal.Key);
            Assert.Equal(0, HostGame.Hard.Value);

            // Its time and the time between deals have passed: the next start brings another deal.
            game.Do("quit");
            var saved = game.Load<DealSaveData>("DealsModule");
            Assert.Equal("Starter", saved.CurrentDealKey);
            // The saved end time is set 20 seconds in the past, and the restart must then rotate
            // in another deal.
            saved.CurrendDealEndTimestamp = Now - 20;
            game.Save("DealsModule", saved);
            game.Start().Do("wait 1.5", "tap StoreButton SwitchStoreView", "wait 1", "tap StoreScreen(Clone)/_gemsButton ShowPremiumTab", "wait 0.5");
            Deal deal = HostGame.Find<DealsModule>().Controller.CurrentDeal;
            // The next deal is drawn from these two, so either key is accepted.
            Assert.Contains(deal.Key, new[] { "GemsAndBoost", "JumpAndBoost" });
            Assert.Equal(deal.Key, game.Load<DealSaveData>("DealsModule").CurrentDealKey);
            Assert.Contains("$2.99", game.Do("show"));

            double soft = HostGame.Soft.Value;
            // The time jump is priced before paying, because the deal also starts a boost that
            // would double the income read afterwards. A deal with no time jump adds nothing.
            double jump = deal.TimeJumpReward == null ? 0 : IncomePerSecond * deal.TimeJumpReward.TimeReward;
            Paid(() => game.Do("tap DealPanel(Clone)/_purchaseButton Purchase", "wait 0.2"));
            // A bought deal is cleared from both the live controller and the save.
            Assert.Null(HostGame.Find<DealsModule>().Controller.CurrentDeal);
            Assert.Null(game.Load<DealSaveData>("DealsModule").CurrentDealKey);
            // The balance starts at 0, so it equals the deal's gem reward.
            Assert.Equal(deal.CurrencyReward, HostGame.Hard.Value);
            Assert.Equal(soft + jump, HostGame.Soft.Value, 3);
            Assert.True(HostGame.Find<TemporaryBoostModule>().Controller.IsBoostActive);
        }

        [Fact]
        public void ATimeJumpBoughtWithGemsAddsThatManySecondsOfIncome()
        {
            // 50 gems is enough for the time jump, and level 5 gives a nonzero income.
            var game = InStore(50, 5, false);
            double income = IncomePerSecond;
            // A gem purchase asks for confirmation before paying.
            game.Do("tap TimeJumpPanel(Clone)/_purchaseButton Purchase", "wait 0.5");
            Assert.Contains("[ConfirmPurchaseScreen(Clone)]", game.Do("show"));

            game.Do("tap ConfirmPurchaseScreen(Clone)/_confirmButton Confirm");
            // The jump adds one hour of income to the 1000 seeded soft currency.
            Assert.Equal(1000 + 3600 * income, HostGame.Soft.Value, 3);
            // The time jump costs 10 gems: 50 - 10 = 40.
            Assert.Equal(40, HostGame.Hard.Value);
        }

        [Fact]
        public void ATemporaryBoostMultipliesIncomeUntilItEndsAlsoAfterARestart()
        {
            var game = InStore(50, 5, false);
            double income = IncomePerSecond;
            game.Do("tap TemporaryBoostPanel(Clone)/_purchaseButton Purchase", "wait 0.5", "tap ConfirmPurchaseScreen(Clone)/_confirmButton Confirm", "wait 0.2");
            // A boost doubles the income at once, and costs 10 gems.
            Assert.Equal(2 * income, IncomePerSecond, 3);
            Assert.Equal(40, HostGame.Hard.Value);
            Assert.InRange(game.Load<TemporaryBoostSaveData>("TemporaryBoostModule").ActiveBoostEndTimestamp - Now, 55, 61);

            game.Do("quit");
            // After a restart the saved end time still applies, so the income stays doubled.
            game.Start().Do("wait 1.5");
            Assert.Equal(2 * income, IncomePerSecond, 3);

            // Three seconds left at the next start: doubled until then, then back.
            game.Do("quit");
            // The saved end is set 3 seconds from now.
            game.Save("TemporaryBoostModule", new TemporaryBoostSaveData { ActiveBoostEndTimestamp = Now + 3 });
            game.Start().Do("wait 1.5");
            // 1.5 seconds into the run the boost still has time left.
            Assert.Equal(2 * income, IncomePerSecond, 3);
            // 1.5 + 2.5 = 4 seconds passes the 3-second end, so the income returns to normal.
            game.Do("wait 2.5");
            Assert.Equal(income, IncomePerSecond, 3);
            // An ended boost saves an end time of 0.
            Assert.Equal(0, game.Load<TemporaryBoostSaveData>("TemporaryBoostModule").ActiveBoostEndTimestamp);
        }

        [Fact]
        public void ThePiggyBankFillsFromIncomeShowsItsInfoAndIsCrackedOnlyWhenPaid()
        {
            // At level 10 generator 0 can expand, which raises the income that fills the piggy
            // bank.
            var game = InStore(0, 10, true);
            var piggy = HostGame.Find<PiggyBankModule>().Controller;
            Assert.Equal(0, piggy.CurrencyValue);

            // The expansion and then an upgrade each raise the income past the figure.
            game.Do("tap StoreButton SwitchStoreView", "wait 1", "tap ExpandButton Expand", "wait 2", "tap UpgradeButton Upgrade", "wait 0.2");
            Assert.Equal(2, piggy.CurrencyValue);
            // The piggy bank's value is saved as soon as it fills.
            Assert.Equal(2, game.Load<PiggyBankSaveData>("PiggyBankModule").CurrencyValue);

            // The notice that came with the gems opens the store as the menu shows it; the premium tab holds the piggy bank.
            game.Do("tap PiggyBankNoticePanel GoToPiggyBank", "wait 1", "tap StoreScreen(Clone)/_gemsButton ShowPremiumTab", "wait 0.5");
            // The info text is hidden until ShowInfo is tapped.
            Assert.DoesNotContain("Next level: +50% bonus", game.Do("show"));
            game.Do("tap PiggyBankPanel ShowInfo");
            Assert.Contains("Next level: +50% bonus", game.Do("show"));
            game.Do("tap PiggyBankPanel HideInfo");

            game.Do("tap PiggyBankPanel/_purchaseButton Purchase");
            // An unpaid crack leaves both the piggy bank and the gems unchanged.
            Assert.Equal(2, piggy.CurrencyValue);
            Assert.Equal(0, HostGame.Hard.Value);
            Paid(() => game.Do("tap PiggyBankPanel/_purchaseButton Purchase", "wait 0.2"));
            // Cracking it paid pays out the 2 it held.
            Assert.Equal(2, HostGame.Hard.Value);
            var saved = game.Load<PiggyBankSaveData>("PiggyBankModule");
            Assert.Equal(0, saved.CurrencyValue);
            // Cracking resets the value to 0 and moves to the next level.
            Assert.Equal(1, saved.CurrentLevelIndex);
            // The new level's multiplier is the +50% the info text announced.
            Assert.Equal(1.5f, piggy.CurrentMultiplier);
        }

        [Fact]
        public void ShortOfGemsTheOfferOpensAndItsPackGivesGemsAndATimeJumpOnlyWhenPaid()
        {
            // 5 gems is less than the time jump's cost of 10, so confirming cannot pay.
            var game = InStore(5, 5, false);
            double income = IncomePerSecond;
            // Confirming without enough gems opens the offer screen instead of buying.
            game.Do("tap TimeJumpPanel(Clone)/_purchaseButton Purchase", "wait 0.5", "tap ConfirmPurchaseScreen(Clone)/_confirmButton Confirm", "wait 0.5");
            Assert.Contains("[NoHardCurrencyScreen(Clone)]", game.Do("show"));
            Assert.Contains("$1.99", game.Do("show"));
            Assert.Equal(5, HostGame.Hard.Value);
            // Nothing was spent and no jump was given, so gems stay at 5 and soft at 1000.
            Assert.Equal(1000, HostGame.Soft.Value);

            game.Do("tap NoHardCurrencyScreen(Clone)/_purchaseButton Purchase");
            Assert.Equal(5, HostGame.Hard.Value);
            Paid(() => game.Do("tap NoHardCurrencyScreen(Clone)/_purchaseButton Purchase", "wait 1"));
            // The paid pack adds 100 gems (5 + 100 = 105) and the hour of income, with no gems
            // taken for the jump.
            Assert.Equal(105, HostGame.Hard.Value);
            Assert.Equal(1000 + 3600 * income, HostGame.Soft.Value, 3);
            // The offer screen closes once the pack is bought.
            Assert.DoesNotContain("NoHardCurrencyScreen", game.Do("show"));
        }
    }
}
