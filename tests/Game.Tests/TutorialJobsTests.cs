/*
 * These xUnit tests drive a seeded HostGame through text commands (wait, tap, touch, show, quit)
 * and check the tutorial chain that runs after the first prestige. Each test seeds the earlier
 * tutorials as done and walks one stretch of the chain. At each step it taps the story panel or
 * the target control, reads the TutorialView text with show, and checks the tutorial's saved
 * completion flag. It then quits and restarts the same game to prove that no tutorial text comes
 * back. The waits matter because tutorial steps appear after delays, so show only sees a step once
 * enough time has passed.
 */
using System.Linq;
using com.RalleVel;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Prestige;
using Xunit;

namespace Game.Tests
{
    public class TutorialJobsTests
    {
        // Just after the first prestige with the three generators at this level, these tutorials already done.
        private static HostGame AfterFirstPrestige(double soft, uint level, params string[] done) => HostGame.Seeded(soft, 0, done, level, level, level).Start();

        /// <summary>
        /// Every tutorial's record is loaded as CollectTutorialSaveData from the key made of its
        /// name plus "TutorialModule". For example, "Collect" reads the key
        /// "CollectTutorialModule".
        /// </summary>
        private static bool Complete(HostGame game, string tutorial) => game.Load<CollectTutorialSaveData>(tutorial + "TutorialModule").IsComplete;

        [Fact]
        public void PurchaseAndCollectTutorialsGiftTheCostGuideTheTapsAndAreNotShownAgain()
        {
            // This seed has no soft currency, level 0 generators and no tutorial done, so the
            // first tutorial to appear is the soft-currency gift.
            var game = AfterFirstPrestige(0, 0);
            game.Do("wait 1.5", "tap PrestigeSuccessfullScreen(Clone) Hide", "wait 4");
            Assert.Contains("[TutorialView] Tutorial.GetSoftCurrency.1", game.Do("show"));

            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1", "tap CurrencyGift(Clone) OnPointerClick", "wait 2");
            // The gift leaves exactly 4 soft currency, which the next step spends on the guided
            // generator purchase.
            Assert.Equal(4, HostGame.Soft.Value);
            Assert.Contains("[TutorialView] Tutorial.PurchaseGenerator.1", game.Do("show"));

            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1", "tap PurchaseButton Upgrade", "wait 2");
            Assert.True(Complete(game, "PurchaseGenerator"));
            Assert.Contains("[TutorialView] Tutorial.Collect.Action", game.Do("show"));

            game.Do("tap GeneratorPanel(Clone) Collect", "wait 0.5");
            Assert.True(Complete(game, "Collect"));
            // Once Collect completes, the camera must be able to move again.
            Assert.False(HostGame.Find<VerticalDraggableCamera>().MovementLocked);
            game.Do("quit");

            // Start on the same instance reloads the saved progress. Five seconds is enough time
            // for any tutorial to reappear if its completion had not been kept.
            game.Start().Do("wait 5");
            Assert.DoesNotContain("[TutorialView]", game.Do("show"));
        }

        [Fact]
        public void UpgradeAutoCollectAndImproveTutorialsFollowOneAnotherAndAreNotShownAgain()
        {
            // With 1000 soft currency, level 1 generators and the first two tutorials done, the
            // upgrade tutorial is the next one due.
            var game = AfterFirstPrestige(1000, 1, "PurchaseGenerator", "Collect");
            game.Do("wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.UpgradeGenerator.Action", game.Do("show"));
            // The improvements tab stays locked until its tutorial: a tap gives only its warning.
            Assert.StartsWith("refused", game.Do("tap ImprovesButton SwitchUpgradesView"));
            // The locked tab's warning handler is tapped directly to check what the player sees
            // instead of the screen.
            game.Do("tap ImprovesButton ShowImprovesLockedWarning");
            Assert.Contains("[ImprovesWarning] Improvements unlock later", game.Do("show"));
            Assert.DoesNotContain("[ImprovesScreen(Clone)]", game.Do("show"));

            game.Do("tap UpgradeButton Upgrade", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.UpgradeGenerator.1", game.Do("show"));
            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "UpgradeGenerator"));

            // Moving on to the next levels upgrade and buying it triggers AutoCollect. This is
            // where the UpgradeGenerator tutorial hands off to the next one.
            game.Do("tap LevelsUpgrade NextLevelsUpgrade", "tap UpgradeButton Upgrade", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.AutoCollect.1", game.Do("show"));
            game.Do("wait 1.5", "tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "AutoCollect"));

            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.ImproveGenerators.1", game.Do("show"));
            game.Do("tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.ImproveGenerators.Action", game.Do("show"));
            game.Do("tap ImprovePanel(Clone)/_purchaseButton Purchase", "wait 0.5");
            Assert.True(Complete(game, "ImproveGenerators"));
            // The upgrades view is switched back before quitting, so the restart begins from the
            // default view.
            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1", "quit");

            // Checking for the bare "Tutorial." prefix catches any tutorial key, not only text
            // inside the TutorialView.
            game.Start().Do("wait 2");
            Assert.DoesNotContain("Tutorial.", game.Do("show"));
        }

        [Fact]
        public void TheTapEventsTutorialWaitsForTheFirstEventGuidesItsPlayAndIsNotShownAgain()
        {
            var game = AfterFirstPrestige(1000, 1, "PurchaseGenerator", "Collect", "UpgradeGenerator", "AutoCollect", "ImproveGenerators");
            // The longer wait gives the first tap event time to be offered, since TapEvents waits
            // for it before starting.
            game.Do("wait 6.5");
            Assert.Contains("[TutorialView] Tutorial.TapEvents.1", game.Do("show"));
            // The start trigger is held until the story ends.
            Assert.StartsWith("refused: the trigger", game.Do("tap TapEventStartTrigger Show"));
            game.Do("tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.Contains("[TutorialView] Tutorial.TapEvents.Action", game.Do("show"));

            // This starts the event, confirms it and taps the bag once. The 7 seconds let the
            // event run out so its end screen appears.
            game.Do("tap TapEventStartTrigger Show", "wait 1", "tap StartTapEventScreen(Clone)/_confirmButton Confirm", "wait 0.5", "tap BoxingBag(Clone) Tap", "wait 7");
            game.Do("tap EndTapEventScreen(Clone) Hide", "wait 3");
            Assert.Contains("[TutorialView] Tutorial.TapEvents.End", game.Do("show"));
            // The End text is already showing, but the tutorial only counts as complete after its
            // last Next.
            Assert.False(Complete(game, "TapEvents"));
            game.Do("tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "TapEvents"));
            game.Do("quit");

            game.Start().Do("wait 7");
            Assert.DoesNotContain("Tutorial.", game.Do("show"));
        }

        [Fact]
        public void ThePurchaseCardsTutorialGiftsThePackCostGuidesItsPurchaseAndIsNotShownAgain()
        {
            var game = AfterFirstPrestige(1000, 1, "PurchaseGenerator", "Collect", "UpgradeGenerator", "AutoCollect", "ImproveGenerators", "TapEvents");
            game.Do("wait 1.5", "tap CardsButton SwitchCardsView", "wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.PurchaseCards.1", game.Do("show"));
            game.Do("tap StoryTextPanel(Clone) Next", "wait 0.5", "tap StoreButton SwitchStoreView", "wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.GetHardCurrency.1", game.Do("show"));

            game.Do("tap StoryTextPanel(Clone) Next", "wait 1", "tap CurrencyGift(Clone) OnPointerClick", "wait 2");
            Assert.Equal(50, HostGame.Find<EconomyModule>().HardCurrency.Value);
            Assert.Contains("[TutorialView] Tutorial.PurchaseCardsPack.Action", game.Do("show"));

            game.Do("tap WoodenButton Purchase", "wait 0.5", "tap CardsPackConfirmPurchaseScreen(Clone)/Panel/ConfirmButton Confirm", "wait 1");
            Assert.Equal(0, HostGame.Find<EconomyModule>().HardCurrency.Value);
            // Each touch takes the opened pack one step on.
            for (int i = 0; i < 30 && HostGame.Find<OpenCardsPacksScreen>().IsVisible; i++)
            {
                // The loop stops after 30 touches at most, so a pack screen that never closes ends
                // the loop rather than hanging the test.
                game.Do("touch", "wait 0.5");
            }
            game.Do("wait 1.5");
            Assert.Contains("[TutorialView] Tutorial.PurchaseCards.End", game.Do("show"));
            game.Do("tap StoryTextPanel(Clone) Next", "wait 1");
            Assert.True(Complete(game, "PurchaseCards"));
            game.Do("quit");

            // The cards view is opened again after the restart, because PurchaseCards first
            // appeared there.
            game.Start().Do("wait 1.5", "tap CardsButton SwitchCardsView", "wait 1.5");
            Assert.DoesNotContain("Tutorial.", game.Do("show"));
        }
    }
}
