using System.Linq;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Prestige;
using Xunit;

namespace Game.Tests
{
    public class TutorialJobsTests
    {
        // Just after the first prestige: no generator bought, these tutorials already done.
        private static HostGame AfterFirstPrestige(double soft, uint level, params string[] done)
        {
            var game = new HostGame();
            game.Save("PrestigeModule", new PrestigeSaveData { PrestigeCount = 0, LastPrestigeCurrency = 20 });
            game.Save("EconomyModule", new EconomySaveData { CurrenciesValues = new[] { soft, 0, 20 } });
            game.Save("GeneratorsModule", new GeneratorsSaveData { List = new[] { level, level, level }.Select(l => new GeneratorData { Level = l }).ToArray() });
            game.Save("ExpandGeneratorsModule", new ExpandGeneratorsSaveData
            {
                GeneratorExpansionData = Enumerable.Range(0, 3).Select(i => new GeneratorExpansionData(level > 0 ? 0 : -1, 0)).ToArray()
            });
            foreach (string t in done)
            {
                game.Save(t + "TutorialModule", new CollectTutorialSaveData { IsComplete = true });
            }
            return game.Start();
        }

        private static bool Complete(HostGame game, string tutorial) => game.Load<CollectTutorialSaveData>(tutorial + "TutorialModule").IsComplete;

        [Fact]
        public void PurchaseAndCollectTutorialsGiftTheCostGuideTheTapsAndAreNotShownAgain()
        {
            var game = AfterFirstPrestige(0, 0);
            game.Do("wait 1.5", "tap PrestigeSuccessfullScreen(Clone) Hide", "wait 4");
            Assert.Contains("[TutorialView] Tutorial.GetSoftCurrency.1", game.Do("show"));

            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1", "tap CurrencyGift(Clone) OnPointerClick", "wait 2");
            Assert.Equal(4, HostGame.Soft.Value);
            Assert.Contains("[TutorialView] Tutorial.PurchaseGenerator.1", game.Do("show"));

            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1", "tap GeneratorPanel(Clone) Upgrade", "wait 2");
            Assert.True(Complete(game, "PurchaseGenerator"));
            Assert.Contains("[TutorialView] Tutorial.Collect.Action", game.Do("show"));

            game.Do("tap GeneratorPanel(Clone) Collect", "wait 0.5");
            Assert.True(Complete(game, "Collect"));
            game.Do("quit");

            game.Start().Do("wait 5");
            Assert.DoesNotContain("[TutorialView]", game.Do("show"));
        }

        [Fact]
        public void UpgradeAutoCollectAndImproveTutorialsFollowOneAnotherAndAreNotShownAgain()
        {
            var game = AfterFirstPrestige(1000, 1, "PurchaseGenerator", "Collect");
            game.Do("wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.UpgradeGenerator.Action", game.Do("show"));

            game.Do("tap GeneratorPanel(Clone) Upgrade", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.UpgradeGenerator.1", game.Do("show"));
            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "UpgradeGenerator"));

            game.Do("tap LevelsUpgrade NextLevelsUpgrade", "tap GeneratorPanel(Clone) Upgrade", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.AutoCollect.1", game.Do("show"));
            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "AutoCollect"));

            game.Do("tap MenuView SwitchUpgradesView", "wait 1");
            game.Do("tap ImprovePanel(Clone) Purchase", "wait 0.5");
            Assert.True(Complete(game, "ImproveGenerators"));
            game.Do("tap MenuView SwitchUpgradesView", "wait 1", "quit");

            game.Start().Do("wait 2");
            Assert.DoesNotContain("Tutorial.", game.Do("show"));
        }
    }
}
