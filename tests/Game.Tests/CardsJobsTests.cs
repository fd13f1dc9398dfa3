/*
 * Drives the card game end to end through HostGame: a seeded save with given gems and cards, UI
 * taps and waits sent as text commands, then checks on the live card controller, the gem balance,
 * generator stats and the saved CardsModule and EconomyModule data. Several tests quit and start
 * again to prove that levels, cards and gems come back from the save. Pack drawing is also checked
 * directly on CardsPackController, without the store screens.
 */
using System.Collections.Generic;
using System.Linq;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using Xunit;

namespace Game.Tests
{
    public class CardsJobsTests
    {
        // Past the first run with one coffin, this many gems and these cards owned.
        private static HostGame WithGems(double gems, params CardData[] cards)
        {
            // The card save is written before Start, so the running game finds those cards already
            // owned.
            HostGame game = HostGame.Seeded(0, gems, HostGame.Tutorials, 1, 0, 0);
            game.Save("CardsModule", new CardsSaveData { Cards = cards.ToList() });
            game.Start().Do("wait 1.5");
            return game;
        }

        private static CardData Owned(string key, byte level, int quantity) =>
            new CardData { Key = key, Level = level, Quantity = quantity, Viewed = true, LevelUpgradeNotified = level };

        /// <summary>
        /// Single throws unless exactly one loaded card has the key, so a wrong key fails the test
        /// at once.
        /// </summary>
        private static Card Card(string key) => HostGame.Find<CardsModule>().Controller.Cards.Values.Single(c => c.Model.Key == key);

        /// <summary>
        /// Sums quantities over every saved card, not just one key.
        /// </summary>
        private static int SavedQuantity(HostGame game) => game.Load<CardsSaveData>("CardsModule").Cards.Sum(c => c.Quantity);

        /// <summary>
        /// Builds a fresh controller for the store pack with the key, so packs can be opened
        /// without buying them.
        /// </summary>
        private static CardsPackController Pack(string key)
        {
            CardsPacksModule packs = HostGame.Find<CardsPacksModule>();
            return new CardsPackController(packs.StoreManager.CardsPacks.Single(p => p.Key == key), packs);
        }

        [Fact]
        public void UpgradingACardFromItsInfoScreenSpendsGemsAndCardsAndBoostsItsGenerator()
        {
            var game = WithGems(100, Owned("Gravedigger", 1, 3));
            // Power before the upgrade, the base for the ratio checked below.
            double power = HostGame.Generator(0).Power;

            game.Do("tap CardsButton SwitchCardsView", "wait 0.5");
            // The list shows the Gravedigger at level 1 with 3 cards owned of the 2 needed.
            Assert.Contains("[CardsScreen(Clone)] Location.Graveyard.Name | Card.Reaper.Name | Card.Gravedigger.Name | 1 | 3/2", game.Do("show"));
            game.Do("tap InteractableCardPanel(Clone)/ShowInfoButton ShowCardInfo", "wait 0.5");
            Assert.Contains("Mechanic.GeneratorPowerMultiplier.Description", game.Do("show"));
            game.Do("tap CardInfoScreen(Clone)/InfoPanel/UpgradeButton UpgradeCard");

            // Level 1 costs 2 cards and 10 gems; the power bonus goes from +50% to +75%.
            Assert.Equal(2, Card("Gravedigger").Level);
            Assert.Equal(1, Card("Gravedigger").Quantity);
            Assert.Equal(90, HostGame.Hard.Value);
            // The bonus is swapped, not stacked: a power of 150 at +50% has a base of 100, which
            // +75% makes 175, that is 150 × 1.75 / 1.5.
            Assert.Equal(power * 1.75 / 1.5, HostGame.Generator(0).Power, 6);
            CardData saved = game.Load<CardsSaveData>("CardsModule").GetCardDataByKey("Gravedigger");
            Assert.Equal((2, 1), (saved.Level, saved.Quantity));
            // Index 1 of the saved currencies is checked against the gem balance, so the spend
            // reached the save as well.
            Assert.Equal(90, game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[1]);

            double upgraded = HostGame.Generator(0).Power;
            // Restarting from the save must give the same level and the same boosted power.
            game.Do("quit");
            game.Start().Do("wait 1.5");
            Assert.Equal(2, Card("Gravedigger").Level);
            Assert.Equal(upgraded, HostGame.Generator(0).Power, 6);
        }

        [Fact]
        public void ARateCardShortensItsGeneratorsCycle()
        {
            // A first game with no cards gives the base cycle time; the second, seeded with the
            // Mourner, replaces it.
            WithGems(0);
            float rate = HostGame.Generator(0).Rate;
            var game = WithGems(0, Owned("Mourner", 1, 1));

            // Rate is seconds a cycle: the card's +20% takes a fifth off it.
            Assert.Equal(rate * 0.8f, HostGame.Generator(0).Rate, 5);
            game.Do("tap CardsButton SwitchCardsView", "wait 0.5", "tap InteractableCardPanel(Clone)#1 ShowCardInfo", "wait 0.5");
            Assert.Contains("Card.Mourner.Name | 1 | 1/2 | Card.Mourner.Sentence | Mechanic.GeneratorRateMultiplier.Description | +20%", game.Do("show"));
        }

        [Fact]
        public void UpgradingACardWithoutEnoughGemsOffersGemsAndKeepsTheCard()
        {
            // 5 gems is under the 10 the upgrade costs.
            var game = WithGems(5, Owned("Gravedigger", 1, 3));
            game.Do("tap CardsButton SwitchCardsView", "wait 0.5", "tap InteractableCardPanel(Clone)/ShowInfoButton ShowCardInfo", "wait 0.5", "tap CardInfoScreen(Clone)/InfoPanel/UpgradeButton UpgradeCard", "wait 0.5");

            Assert.Contains("[NoHardCurrencyScreen(Clone)]", game.Do("show"));
            // Level, cards and gems all stay as they were.
            Assert.Equal(1, Card("Gravedigger").Level);
            Assert.Equal(3, Card("Gravedigger").Quantity);
            Assert.Equal(5, HostGame.Hard.Value);
        }

        [Fact]
        public void BuyingACardPackShowsItsGuaranteesOpensItAndSavesTheCards()
        {
            var game = WithGems(300);
            game.Do("tap StoreButton SwitchStoreView", "wait 0.5", "tap GoldenButton Purchase", "wait 0.5");
            // The confirm screen lists the Golden pack's 20 cards, its rarity minimums and its
            // price of 200 gems.
            Assert.Contains("[CardsPackConfirmPurchaseScreen(Clone)] CardsPack.Golden.Name | 20 cards | x2 | Rarity.Rare.Name | x1 | Rarity.Epic.Name | x1 | Rarity.Legendary.Name | <sprite name=HardCurrency>200", game.Do("show"));

            game.Do("tap CardsPackConfirmPurchaseScreen(Clone)/Panel/ConfirmButton Confirm", "wait 1");
            Assert.Contains("[OpenCardsPacksScreen(Clone)] CardsPack.Golden.Name | CardsPacks.TapToContinue | 4", game.Do("show"));
            Assert.DoesNotContain("[CardsPackConfirmPurchaseScreen(Clone)]", game.Do("show"));
            // 300 − 200 = 100 gems left, in the live balance and in the save.
            Assert.Equal(100, HostGame.Hard.Value);
            Assert.Equal(20, HostGame.Find<CardsModule>().Controller.Cards.Values.Sum(c => c.Quantity));
            Assert.Equal(20, SavedQuantity(game));
            Assert.Equal(100, game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[1]);

            // The 20 cards and 100 gems must both come back after a restart.
            game.Do("quit");
            game.Start().Do("wait 1.5");
            Assert.Equal(20, HostGame.Find<CardsModule>().Controller.Cards.Values.Sum(c => c.Quantity));
            Assert.Equal(100, HostGame.Hard.Value);
        }

        [Fact]
        public void BuyingACardPackWithoutEnoughGemsOffersGemsAndOpensNothing()
        {
            // 100 gems is under the pack's price of 200.
            var game = WithGems(100);
            game.Do("tap StoreButton SwitchStoreView", "wait 0.5", "tap GoldenButton Purchase", "wait 0.5", "tap CardsPackConfirmPurchaseScreen(Clone)/Panel/ConfirmButton Confirm", "wait 0.5");

            string screen = game.Do("show");
            Assert.Contains("[NoHardCurrencyScreen(Clone)]", screen);
            Assert.DoesNotContain("OpenCardsPacksScreen", screen);
            Assert.Equal(100, HostGame.Hard.Value);
            // Nothing was opened, so no card is owned at all.
            Assert.Equal(0, HostGame.Find<CardsModule>().Controller.Cards.Values.Sum(c => c.Quantity));
        }

        [Fact]
        public void AnOpenedPackHoldsOnlyUnlockedCardsMeetsItsGuaranteesAndHasExactlyItsUniqueCards()
        {
            WithGems(0);
            CardsModule cards = HostGame.Find<CardsModule>();
            // Unlocked cards are the first location set's cards plus its legendary card; every
            // drawn card must be among them.
            var unlocked = new HashSet<CardModel>(cards.Manager.CardsLocationSets[0].Cards.Append(cards.Manager.CardsLocationSets[0].LegendaryCard));
            CardsPacksModule packs = HostGame.Find<CardsPacksModule>();
            // Each round opens one Wooden and one Golden pack and checks the counts and rarity
            // minimums against that pack's own settings.
            for (int i = 0; i < 20; i++)
            {
                foreach (string key in new[] { "Wooden", "Golden" })
                {
                    CardsPackController pack = Pack(key);
                    Dictionary<CardModel, int> drawn = pack.OpenPack();

                    Assert.Subset(unlocked, new HashSet<CardModel>(drawn.Keys));
                    Assert.Equal(pack.UniqueCards, drawn.Count);
                    Assert.Equal(pack.Quantity, drawn.Values.Sum());
                    Assert.True(drawn.Where(d => d.Key.Rarity == packs.RareRarity).Sum(d => d.Value) >= pack.AtLeastContainsRares);
                    Assert.True(drawn.Where(d => d.Key.Rarity == packs.EpicRarity).Sum(d => d.Value) >= pack.AtLeastContainsEpics);
                    Assert.True(drawn.Where(d => d.Key.Rarity == packs.LegendaryRarity).Sum(d => d.Value) >= pack.AtLeastContainsLegendaries);
                }
            }
            // Opened cards are added to the owned ones: with 6 cards per Wooden and 20 per Golden
            // pack, 20 rounds give 20 × 26 = 520.
            Assert.Equal(20 * (6 + 20), cards.Controller.Cards.Values.Sum(c => c.Quantity));
        }
    }
}
