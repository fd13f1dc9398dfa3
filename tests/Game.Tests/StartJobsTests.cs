/*
 * HostGame starts the game in its own temporary folder and runs text commands through GameHost. It
 * reads and writes module saves with the game's own persistence provider, and finds live objects
 * in the loaded scene. Seeded writes the saves of a game just past its first prestige, and
 * PastFirstRun starts from them. The tests check the first run from an empty folder, loading, and
 * reloading of saves, including saves with missing or unknown parts and an old single-file save
 * that must be migrated.
 */
using System;
using System.IO;
using System.Linq;
using com.RalleVel;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Prestige;
using Xunit;
using V1 = com.RalleVel.DeathTycoon.Persistence.Deprecated.v1;

namespace Game.Tests
{
    // A game started through the host in a fresh data folder; saves are read and written with the game's own provider.
    internal sealed class HostGame
    {
        /// <summary>
        /// One provider is shared by every HostGame. Its file names come from Load and Save, so it
        /// carries no per-game state.
        /// </summary>
        private static readonly DeathTycoonPersistenceProvider Provider = new DeathTycoonPersistenceProvider();
        /// <summary>
        /// A new GUID folder under the temp directory gives each game its own saves, so tests do
        /// not read one another's files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        // A collected objectives controller gives back its share of a static count (its finalizer): the games started
        // before, let go of by a first start, are collected before the second, so that none gives one back in this game.
        public HostGame Start()
        {
            // The first start drops the games that were running before.
            GameHost.Start(Dir);
            // A collection followed by WaitForPendingFinalizers runs the dropped controllers'
            // finalizers now, before the real start, and not partway through this game.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GameHost.Start(Dir);
            return this;
        }

        /// <summary>
        /// Each command runs through GameHost.Execute in order. The answers are joined with
        /// newlines, so one string can be checked across several commands.
        /// </summary>
        public string Do(params string[] commands) => string.Join("\n", commands.Select(GameHost.Execute));

        /// <summary>
        /// Each module keeps its own file named after the module with a _v2.gd suffix, the same
        /// path that Save writes.
        /// </summary>
        public T Load<T>(string module) where T : new() => Provider.LoadData<T>(Path.Combine(Dir, module + "_v2.gd"));

        public void Save<T>(string module, T data)
        {
            // The folder is created first, because a game that has not started yet has no folder
            // for the provider to write into.
            Directory.CreateDirectory(Dir);
            Provider.SaveData(data, Path.Combine(Dir, module + "_v2.gd"));
        }

        /// <summary>
        /// Each name becomes a save file named after the tutorial with "TutorialModule" appended,
        /// and marks that tutorial as done.
        /// </summary>
        public static readonly string[] Tutorials = { "PurchaseGenerator", "Collect", "UpgradeGenerator", "AutoCollect", "ImproveGenerators", "TapEvents", "PurchaseCards" };

        // Past the first run (first prestige done, tutorials done) with this soft balance and these generator levels.
        public static HostGame PastFirstRun(double soft, params uint[] levels) => Seeded(soft, 0, Tutorials, levels).Start();

        // The saves of a game just after its first prestige, with these balances, generator levels and tutorials done; not started.
        public static HostGame Seeded(double soft, double hard, string[] tutorialsDone, params uint[] levels)
        {
            // Seeded writes to the new game's folder without starting it, so the caller can change
            // the saves before Start.
            var game = new HostGame();
            // A prestige count of 0 with 20 prestige currency from the last prestige is the state
            // the first-run test ends in.
            game.Save("PrestigeModule", new PrestigeSaveData { PrestigeCount = 0, LastPrestigeCurrency = 20 });
            // The currency order is soft, hard, then prestige currency.
            game.Save("EconomyModule", new EconomySaveData { CurrenciesValues = new[] { soft, hard, 20 } });
            // One generator record is written for each level given, so the count of levels fixes
            // the generator count.
            game.Save("GeneratorsModule", new GeneratorsSaveData { List = levels.Select(l => new GeneratorData { Level = l }).ToArray() });
            // A generator with a level is marked as expanded zero times (0), and a generator at
            // level 0 as not expanded (-1). For example, levels 10, 9, 0 give 0, 0, -1.
            game.Save("ExpandGeneratorsModule", new ExpandGeneratorsSaveData
            {
                GeneratorExpansionData = levels.Select(l => new GeneratorExpansionData(l > 0 ? 0 : -1, 0)).ToArray()
            });
            // Every tutorial saves the one flag at key 0.
            foreach (string t in tutorialsDone)
            {
                game.Save(t + "TutorialModule", new CollectTutorialSaveData { IsComplete = true });
            }
            return game;
        }

        /// <summary>
        /// FindObjectOfType searches the scene loaded now, so after a restart it returns the new
        /// objects. It returns null when none exists.
        /// </summary>
        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>
        /// Soft, Hard and Generator look the module up on each read, so they stay correct across
        /// restarts, unlike controllers held in a variable.
        /// </summary>
        public static CurrencyController Soft => Find<EconomyModule>().SoftCurrency;

        public static CurrencyController Hard => Find<EconomyModule>().HardCurrency;

        public static Generator Generator(int index) => Find<GeneratorsModule>().Controller.Generators[index];
    }

    public class StartJobsTests
    {
        [Fact]
        public void FirstRunPlaysIntroAndMapTutorialThenPrestigesIntoTheFirstLocation()
        {
            // An empty folder has no saves, so the game begins at its first run.
            var game = new HostGame().Start();
            game.Do("wait 2", "tap IntroScreen(Clone) SkipIntro", "wait 2.5");
            Assert.Contains("Map.Tutorial.1", game.Do("show"));

            // The map story's two Next taps lead straight to the prestige confirmation. Confirming
            // it plays the first prestige.
            game.Do("tap MapStory Next", "wait 1", "tap MapStory Next", "tap PrestigeScreen(Clone)/ConfirmResetButton Prestige", "wait 6");

            Assert.Contains("[PrestigeSuccessfullScreen(Clone)]", game.Do("show"));
            // The first prestige leaves the count at 0, the value Seeded writes for a game just
            // past it.
            Assert.Equal(0, game.Load<PrestigeSaveData>("PrestigeModule").PrestigeCount);
            Assert.Equal("Graveyard", HostGame.Find<PrestigeLocationsModule>().Manager.CurrentLocation.Key);
            // The first location shows three generator panels, matching the three levels most
            // tests seed.
            Assert.Equal(3, HostGame.Find<GeneratorsView>().GeneratorsPanels.Length);
        }

        [Fact]
        public void TheIntroReadToItsEndWithNextSavesEachOfItsFirstRunSteps()
        {
            var game = new HostGame().Start();
            game.Do("wait 2");
            // The loop stops when the intro screen is gone. The 30-tap bound ends it if the screen
            // never closes, and the assert below then fails.
            for (int i = 0; i < 30 && HostGame.Find<IntroScreen>() != null; i++)
            {
                game.Do("tap IntroScreen(Clone) Next", "wait 0.6");
            }
            game.Do("wait 2.5");
            Assert.Contains("Map.Tutorial.1", game.Do("show"));
            // The saved step shows the run reached the map tutorial's popup through the intro's
            // own ending.
            Assert.Equal(FtueStateController.EFirstTimeFlowStep.Show_popUp_2, game.Load<GameStateSaveData>("GameStateModule").CurrentFirstTimeFlowStep);

            // The first quit schedules the new deal after the starter deal's end and the time between deals.
            DealsController deals = HostGame.Find<DealsModule>().Controller;
            // The notification is due when the starter deal ends plus the gap before the next
            // deal.
            int due = deals.CurrentDeal.DealDuration + deals.TimeBetweenDeals;
            game.Do("quit");
            // Time passed in the game before the quit shortens the delay, so up to 60 seconds less
            // than due is accepted.
            Assert.InRange(UTNotifications.Manager.Instance.ScheduledNotifications.Single(n => n.id == NotificationsController.NEW_DEAL_NOTIFICATION_ID).triggerInSeconds, due - 60, due);
        }

        [Fact]
        public void LoadingSavesAndASecondStartLoadsWhatTheFirstSaved()
        {
            var game = HostGame.PastFirstRun(100, 3, 0, 0);
            // Right after Start no frame has run, so the loading scene is still showing.
            Assert.Contains("scene LoadingScene\nloading", game.Do("show"));
            game.Do("wait 1.5");
            Assert.Contains("scene GameScene\nloaded", game.Do("show"));
            Assert.Contains("Soft=100", game.Do("show"));
            // Upgrading generator 0 from 3 to 4 spends soft currency. The quit saves both changes.
            game.Do("tap UpgradeButton Upgrade", "quit");

            game.Start().Do("wait 1.5");
            Assert.Equal(4u, HostGame.Generator(0).Level);
            // The reloaded balance is the one the quit wrote, and it is below the seeded 100 by
            // the upgrade's cost.
            Assert.Equal(game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[0], HostGame.Soft.Value);
            Assert.True(HostGame.Soft.Value < 100);
        }

        [Fact]
        public void ASaveWithoutExpansionsWithADealNoLongerOfferedAndFewerObjectivesThanGeneratorsLoads()
        {
            var game = HostGame.Seeded(0, 0, HostGame.Tutorials, 5, 0, 0);
            // The expansions save is removed, so the game must load without it.
            File.Delete(Path.Combine(game.Dir, "ExpandGeneratorsModule_v2.gd"));
            // The key names a deal that is not offered, with an hour still left on it.
            game.Save("DealsModule", new DealSaveData { CurrentDealKey = "Gone", CurrendDealEndTimestamp = TimeHelper.GetTimestamp() + 3600 });
            // One objectives record for three generators tests loading a list shorter than the
            // generators.
            game.Save("ObjectivesModule", new ObjectivesSaveData { GeneratorObjectiveData = new[] { new GeneratorObjectivesData() } });

            game.Start().Do("wait 1.5");

            Assert.Contains("scene GameScene\nloaded", game.Do("show"));
            // The generator level survives the load, showing the other saves were still read.
            Assert.Equal(5u, HostGame.Generator(0).Level);
        }

        [Fact]
        public void AnOldSingleFileSaveIsUpgraded()
        {
            var old = new V1.DeathTycoonData();
            old.Economy.SoftCurrency = 321;
            old.Economy.ResetCurrency = 20;
            // The old format keeps soft currency and the prestige currency as named fields, and a
            // list of three generators with generator 0 at level 2.
            old.Generators.List = new[] { new V1.GeneratorData { Level = 2 }, new V1.GeneratorData(), new V1.GeneratorData() };
            old.Improvements.CurrentGlobalIndexes = new[] { 0, 1, 2, 3 };
            // One expansion record for each old generator.
            old.GeneratorsExtensions.BuildingExpansionData = old.Generators.List.Select(g => new V1.BuildingExpansionData()).ToArray();
            // The lists with no entries are given empty arrays.
            old.TapEvents.TapEventsRecords = new V1.TapEventData[0];
            old.Cards.Cards = new System.Collections.Generic.List<V1.CardData>();
            old.GemsPacks.GemsPacksTimers = new V1.GemsPackData[0];
            // One objectives record for each generator and one for all of them, as the old game wrote it.
            old.GeneratorsObjectives.GeneratorObjectiveData = new[] { new V1.GeneratorObjectiveData(1), new V1.GeneratorObjectiveData(), new V1.GeneratorObjectiveData(), new V1.GeneratorObjectiveData() };
            var game = new HostGame();
            Directory.CreateDirectory(game.Dir);
            // The whole old save is written into a single savedata.gd file at the folder root.
            new DeathTycoonPersistenceProvider().SaveData(old, Path.Combine(game.Dir, "savedata.gd"));

            game.Start().Do("wait 1.5");

            Assert.Contains("scene GameScene\nloaded", game.Do("show"));
            // The migration moves the old file into a v1 backup and removes it from the root.
            Assert.True(File.Exists(Path.Combine(game.Dir, "v1", "savedata.gd.bak")));
            Assert.False(File.Exists(Path.Combine(game.Dir, "savedata.gd")));
            // The old soft balance of 321 appears in the new per-module economy save.
            Assert.Equal(321, game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[0]);
            Assert.Equal(2u, HostGame.Generator(0).Level);
            // The reward index 1 given to the first old objectives record is carried into
            // generator 0's objectives.
            Assert.Equal(1, HostGame.Find<ObjectivesController>().GeneratorObjectives[0].CurrentRewardIndex);
        }
    }
}
