/*
 * Converts one legacy save file into separate per-module save files. Upgrade loads the legacy data
 * once through the old provider, then runs the migration methods in a fixed sequence, yielding and
 * incrementing Progress after the load and after each method. Each method builds a new save-data
 * object from one section of the loaded data and writes it through the matching persistence
 * manager's SetData to its own path under the persistent data folder. Most methods then null the
 * section they consumed. Generators, Prestige and Tutorial are left in place because the tutorial
 * steps near the end still read them. Finally the legacy file is moved into a backup folder and
 * this object destroys its GameObject.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.RalleVel.DeathTycoon.Persistence.Deprecated.v1;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Generators;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Persistence;
using com.RalleVel.GameFramework.Prestige;
using Sirenix.OdinInspector;
using UnityEngine;
using EconomySaveData = com.RalleVel.GameFramework.Economy.EconomySaveData;
using GeneratorData = com.RalleVel.GameFramework.Generators.GeneratorData;
using GeneratorsSaveData = com.RalleVel.GameFramework.Generators.GeneratorsSaveData;
using ImproveGeneratorsSaveData = com.RalleVel.GameFramework.Generators.Improves.ImproveGeneratorsSaveData;
using PrestigeSaveData = com.RalleVel.GameFramework.Prestige.PrestigeSaveData;

namespace com.RalleVel.DeathTycoon
{
    public class PersistenceUpgrader : Upgrader
    {
        /// <summary>
        /// Reads the legacy single-file save; used once, by Upgrade, to load the whole
        /// DeathTycoonData object.
        /// </summary>
        [SerializeField]
        [BoxGroup("Providers")]
        private IPersistenceProvider _oldPersistenceProvider = null;

        /// <summary>
        /// Each dependency below receives exactly one migrated save-data object through SetData,
        /// along with an explicit file path.
        /// </summary>
        [SerializeField]
        [BoxGroup("Dependencies")]
        private EconomyPersistenceManager _economyPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private GeneratorsPersistenceManager _generatorsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private ImproveGeneratorsPersistenceManager _improveGeneratorsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private GameStatePersistenceManager _gameStatePersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private PrestigePersistenceManager _prestigePersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private ExpandGeneratorsPersistenceManager _expandGeneratorsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private PrestigePersistenceManager _prestigeLocationsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private TapEventsPersistenceManager _tapEventsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private CardsPersistenceManager _cardsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private TemporaryBoostPersistenceManager _temporaryBoostPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private CurrencyPacksPersistenceManager _hardCurrencyPacksPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private PiggyBankPersistenceManager _piggyBankPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private DealsPersistenceManager _dealsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private ObjectivesPersistenceManager _objectivesPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private DailyMissionsPersistenceManager _dailyMissionsPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private PurchaseGeneratorTutorialPersistenceManager _purchaseGeneratorTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private CollectTutorialPersistenceManager _collectTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private UpgradeGeneratorTutorialPersistenceManager _upgradeGeneratorTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private AutoCollectTutorialPersistenceManager _autoCollectTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private TapEventsTutorialPersistenceManager _tapEventsTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private ImproveGeneratorsTutorialPersistenceManager _improveGeneratorsTutorialPersistence = null;

        [SerializeField]
        [BoxGroup("Dependencies")]
        private PurchaseCardsTutorialPersistenceManager _purchaseCardsTutorialPersistence = null;

        /// <summary>
        /// Equals the number of Progress increments in Upgrade: one for loading plus 21 migration
        /// calls. Adding or removing a step means changing this value, or the reported progress
        /// will not reach or will overshoot the total.
        /// </summary>
        public override int TotalSteps => 22;

        #region Migrate Methods

        private void MigrateEconomy(DeathTycoonData oldData)
        {
            EconomySaveData newEconomyData = new EconomySaveData();

            // The array position is the only thing that ties each value to a currency: index 0
            // soft, 1 hard, 2 reset. Reordering these entries would swap the player's balances.
            newEconomyData.CurrenciesValues = new double[]
            {
                oldData.Economy.SoftCurrency,
                oldData.Economy.HardCurrency,
                oldData.Economy.ResetCurrency
            };

            // The economy section is not read by any later step, so it is dropped once it has been
            // copied.
            oldData.Economy = null;

            _economyPersistence.SetData(newEconomyData, Path.Combine(Application.persistentDataPath, "EconomyModule_v2.gd"));
        }

        private void MigrateGenerators(DeathTycoonData oldData)
        {
            GeneratorsSaveData newGeneratorsData = new GeneratorsSaveData();

            // Uses the root timestamp of the legacy file rather than a per-section one;
            // MigrateGameState reuses the same value.
            newGeneratorsData.SaveTimestamp = oldData.Timestamp;
            // Keeps the same length and index order, so generator i in the old list becomes
            // generator i in the new list.
            newGeneratorsData.List = new GeneratorData[oldData.Generators.List.Length];

            for (int i = 0; i < newGeneratorsData.List.Length; i++)
            {
                newGeneratorsData.List[i] = new GeneratorData();
                newGeneratorsData.List[i].Level = oldData.Generators.List[i].Level;
                // The legacy NextActionTime value is copied unchanged into NextGenerationTimeLeft.
                newGeneratorsData.List[i].NextGenerationTimeLeft = oldData.Generators.List[i].NextActionTime;
            }

            // oldData.Generators is deliberately not nulled, because
            // MigratePurchaseGeneratorTutorial, MigrateCollectTutorial and
            // MigrateUpgradeGeneratorTutorial read Generators.List[0].Level later.
            _generatorsPersistence.SetData(newGeneratorsData, Path.Combine(Application.persistentDataPath, "GeneratorsModule_v2.gd"));
        }

        private void MigrateImproveGenerators(DeathTycoonData oldData)
        {
            ImproveGeneratorsSaveData newImproveGeneratorsData = new ImproveGeneratorsSaveData();

            // Only the global indexes are carried over; nothing else from the Improvements section
            // is kept.
            newImproveGeneratorsData.CurrentGlobalIndexes = oldData.Improvements.CurrentGlobalIndexes;
            oldData.Improvements = null;

            _improveGeneratorsPersistence.SetData(newImproveGeneratorsData, Path.Combine(Application.persistentDataPath, "ImproveGeneratorsModule_v2.gd"));
        }

        private void MigratePrestigePersistenceManager(DeathTycoonData oldData)
        {
            PrestigeSaveData newPrestigeData = new PrestigeSaveData();

            // The legacy "reset" fields are renamed to "prestige" fields with unchanged values.
            newPrestigeData.CurrentPrestigeCurrency = oldData.Prestige.CurrentResetCurrency;
            newPrestigeData.LastPrestigeCurrency = oldData.Prestige.LastResetCurrency;
            newPrestigeData.PrestigeCount = oldData.Prestige.ResetCount;

            // oldData.Prestige is not nulled, because the first three tutorial migrations test
            // Prestige.ResetCount.
            _prestigePersistence.SetData(newPrestigeData, Path.Combine(Application.persistentDataPath, "PrestigeModule_v2.gd"));
        }

        private void MigrateGameState(DeathTycoonData oldData)
        {
            GameStateSaveData newGameStateSaveData = new GameStateSaveData();

            // Takes the same root timestamp as MigrateGenerators; the five copied fields are the
            // only game-state values that survive.
            newGameStateSaveData.SaveTimestamp = oldData.Timestamp;
            newGameStateSaveData.IsFirstSession = oldData.GameState.IsFirstSession;
            newGameStateSaveData.CurrentFirstTimeFlowStep = oldData.GameState.CurrentFirstTimeFlowStep;
            newGameStateSaveData.TotalRewardedAdsCompleted = oldData.GameState.TotalRewardedAdsCompleted;
            newGameStateSaveData.TotalSoftCurrencyEarned = oldData.GameState.TotalSoftCurrencyEarned;

            oldData.GameState = null;

            _gameStatePersistence.SetData(newGameStateSaveData, Path.Combine(Application.persistentDataPath, "GameStateModule_v2.gd"));
        }

        private void MigrateExpandGenerators(DeathTycoonData oldData)
        {
            ExpandGeneratorsSaveData newExpandGeneratorsData = new ExpandGeneratorsSaveData();

            // Legacy BuildingExpansionData entries map one-to-one, by index, onto
            // GeneratorExpansionData entries.
            newExpandGeneratorsData.GeneratorExpansionData = new GeneratorExpansionData[oldData.GeneratorsExtensions.BuildingExpansionData.Length];

            for (int i = 0; i < newExpandGeneratorsData.GeneratorExpansionData.Length; i++)
            {
                newExpandGeneratorsData.GeneratorExpansionData[i] = new GeneratorExpansionData();
                newExpandGeneratorsData.GeneratorExpansionData[i].CurrentExpansionIndex = oldData.GeneratorsExtensions.BuildingExpansionData[i].CurrentExpansionIndex;
                newExpandGeneratorsData.GeneratorExpansionData[i].CurrentRewardIndex = oldData.GeneratorsExtensions.BuildingExpansionData[i].CurrentRewardIndex;
            }

            oldData.GeneratorsExtensions = null;

            _expandGeneratorsPersistence.SetData(newExpandGeneratorsData, Path.Combine(Application.persistentDataPath, "ExpandGeneratorsModule_v2.gd"));
        }

        private void MigrateTapEvents(DeathTycoonData oldData)
        {
            TapEventsSaveData newTapEventsSaveData = new TapEventsSaveData();

            // Key/record pairs are copied in their original order, one new entry per legacy entry.
            newTapEventsSaveData.TapEventsRecords = new TapEventData[oldData.TapEvents.TapEventsRecords.Length];

            for (int i = 0; i < newTapEventsSaveData.TapEventsRecords.Length; i++)
            {
                newTapEventsSaveData.TapEventsRecords[i] = new TapEventData();
                newTapEventsSaveData.TapEventsRecords[i].Key = oldData.TapEvents.TapEventsRecords[i].Key;
                newTapEventsSaveData.TapEventsRecords[i].Record = oldData.TapEvents.TapEventsRecords[i].Record;
            }

            oldData.TapEvents = null;

            _tapEventsPersistence.SetData(newTapEventsSaveData, Path.Combine(Application.persistentDataPath, "TapEventsModule_v2.gd"));
        }

        private void MigrateCards(DeathTycoonData oldData)
        {
            CardsSaveData newCardsSaveData = new CardsSaveData();
            // Capacity is preset to the legacy count, and entries are appended in the same order,
            // so card i keeps its position.
            newCardsSaveData.Cards = new List<CardData>(oldData.Cards.Cards.Count);

            for (int i = 0; i < oldData.Cards.Cards.Count; i++)
            {
                CardData card = new CardData();
                card.Key = oldData.Cards.Cards[i].Key;
                card.Level = oldData.Cards.Cards[i].Level;
                card.Quantity = oldData.Cards.Cards[i].Quantity;
                card.Viewed = oldData.Cards.Cards[i].Viewed;
                card.LevelUpgradeNotified = oldData.Cards.Cards[i].LevelUpgradeNotified;

                newCardsSaveData.Cards.Add(card);
            }

            oldData.Cards = null;

            _cardsPersistence.SetData(newCardsSaveData, Path.Combine(Application.persistentDataPath, "CardsModule_v2.gd"));
        }

        private void MigrateTemporaryBoost(DeathTycoonData oldData)
        {
            TemporaryBoostSaveData newTempBoostSaveData = new TemporaryBoostSaveData();

            // Only the end timestamp of the active boost is kept.
            newTempBoostSaveData.ActiveBoostEndTimestamp = oldData.TemporaryBoost.ActiveBoostEndTimestamp;

            oldData.TemporaryBoost = null;

            _temporaryBoostPersistence.SetData(newTempBoostSaveData, Path.Combine(Application.persistentDataPath, "TemporaryBoostModule_v2.gd"));
        }

        private void MigrateHardCurrencyPacks(DeathTycoonData oldData)
        {
            CurrencyPacksSaveData newHardCurrencyPacksSaveData = new CurrencyPacksSaveData();

            // The legacy GemsPacks timers become CurrencyPacksTimers, keeping each key with its
            // end timestamp at the same index.
            newHardCurrencyPacksSaveData.CurrencyPacksTimers = new CurrencyPackData[oldData.GemsPacks.GemsPacksTimers.Length];

            for (int i = 0; i < newHardCurrencyPacksSaveData.CurrencyPacksTimers.Length; i++)
            {
                newHardCurrencyPacksSaveData.CurrencyPacksTimers[i] = new CurrencyPackData();
                newHardCurrencyPacksSaveData.CurrencyPacksTimers[i].Key = oldData.GemsPacks.GemsPacksTimers[i].Key;
                newHardCurrencyPacksSaveData.CurrencyPacksTimers[i].EndTimestamp = oldData.GemsPacks.GemsPacksTimers[i].EndTimestamp;
            }

            oldData.GemsPacks = null;

            _hardCurrencyPacksPersistence.SetData(newHardCurrencyPacksSaveData, Path.Combine(Application.persistentDataPath, "HardCurrencyPacksModule_v2.gd"));
        }

        private void MigratePiggyBank(DeathTycoonData oldData)
        {
            PiggyBankSaveData newPiggyBankData = new PiggyBankSaveData();

            // These two values become PiggyBankSaveData keys 1 and 0. The legacy HardCurrency
            // balance is stored as the piggy bank's CurrencyValue.
            newPiggyBankData.CurrentLevelIndex = oldData.PiggyBank.CurrentLevelIndex;
            newPiggyBankData.CurrencyValue = oldData.PiggyBank.HardCurrency;

            oldData.PiggyBank = null;

            _piggyBankPersistence.SetData(newPiggyBankData, Path.Combine(Application.persistentDataPath, "PiggyBankModule_v2.gd"));
        }

        private void MigrateDeals(DeathTycoonData oldData)
        {
            DealSaveData newDealsSaveData = new DealSaveData();

            newDealsSaveData.CurrentDealKey = oldData.Deal.CurrentDealKey;
            // Both deal fields are copied as-is, including the CurrendDealEndTimestamp name.
            newDealsSaveData.CurrendDealEndTimestamp = oldData.Deal.CurrendDealEndTimestamp;

            oldData.Deal = null;

            _dealsPersistence.SetData(newDealsSaveData, Path.Combine(Application.persistentDataPath, "DealsModule_v2.gd"));
        }

        private void MigrateObjectives(DeathTycoonData oldData)
        {
            ObjectivesSaveData newObjectivesSaveData = new ObjectivesSaveData();

            // Only CurrentRewardIndex is carried over for each generator objective entry.
            newObjectivesSaveData.GeneratorObjectiveData = new GeneratorObjectivesData[oldData.GeneratorsObjectives.GeneratorObjectiveData.Length];

            for (int i = 0; i < newObjectivesSaveData.GeneratorObjectiveData.Length; i++)
            {
                newObjectivesSaveData.GeneratorObjectiveData[i] = new GeneratorObjectivesData();
                newObjectivesSaveData.GeneratorObjectiveData[i].CurrentRewardIndex = oldData.GeneratorsObjectives.GeneratorObjectiveData[i].CurrentRewardIndex;
            }

            oldData.GeneratorsObjectives = null;

            _objectivesPersistence.SetData(newObjectivesSaveData, Path.Combine(Application.persistentDataPath, "ObjectivesModule_v2.gd"));
        }

        private void MigrateDailyMissions(DeathTycoonData oldData)
        {
            DailyMissionsSaveData newDailyMissionsSaveData = new DailyMissionsSaveData();

            // Nothing from the legacy daily missions is kept. A fresh record with a zero
            // timestamp, an unclaimed reward and no missions is written instead, and the old
            // section is discarded.
            newDailyMissionsSaveData.CurrentMissionsEndTimestamp = 0;
            newDailyMissionsSaveData.RewardClaimed = false;
            newDailyMissionsSaveData.CurrentMissions = null;

            oldData.DailyMissions = null;

            _dailyMissionsPersistence.SetData(newDailyMissionsSaveData, Path.Combine(Application.persistentDataPath, "DailyMissionsModule_v2.gd"));
        }

        private void MigratePurchaseGeneratorTutorial(DeathTycoonData oldData)
        {
            PurchaseGeneratorTutorialSaveData newPurchaseGeneratorTutorialSaveData = new PurchaseGeneratorTutorialSaveData();

            // The tutorial counts as done if the player has prestiged at least once, or if the
            // first generator's level is not zero. Example: ResetCount 0 and List[0].Level 1 gives
            // true. ResetCount 0 and level 0 gives false. Only the first generator is inspected.
            newPurchaseGeneratorTutorialSaveData.IsComplete = oldData.Prestige.ResetCount > 0 || (oldData.Generators.List != null && oldData.Generators.List[0].Level != 0);

            _purchaseGeneratorTutorialPersistence.SetData(newPurchaseGeneratorTutorialSaveData, Path.Combine(Application.persistentDataPath, "PurchaseGeneratorTutorialModule_v2.gd"));
        }

        private void MigrateCollectTutorial(DeathTycoonData oldData)
        {
            CollectTutorialSaveData newCollectTutorialSaveData = new CollectTutorialSaveData();

            // The threshold here is a level above 1 rather than a non-zero level. Example: with
            // ResetCount 0, level 1 gives false and level 2 gives true.
            newCollectTutorialSaveData.IsComplete = oldData.Prestige.ResetCount > 0 || (oldData.Generators.List != null && oldData.Generators.List[0].Level > 1);

            _collectTutorialPersistence.SetData(newCollectTutorialSaveData, Path.Combine(Application.persistentDataPath, "CollectTutorialModule_v2.gd"));
        }

        private void MigrateUpgradeGeneratorTutorial(DeathTycoonData oldData)
        {
            UpgradeGeneratorTutorialSaveData newUpgradeGeneratorTutorialSaveData = new UpgradeGeneratorTutorialSaveData();

            // Same rule as MigrateCollectTutorial: prestiged at least once, or first generator
            // above level 1.
            newUpgradeGeneratorTutorialSaveData.IsComplete = oldData.Prestige.ResetCount > 0 || (oldData.Generators.List != null && oldData.Generators.List[0].Level > 1);

            _upgradeGeneratorTutorialPersistence.SetData(newUpgradeGeneratorTutorialSaveData, Path.Combine(Application.persistentDataPath, "UpgradeGeneratorTutorialModule_v2.gd"));
        }

        private void MigrateAutoCollectTutorial(DeathTycoonData oldData)
        {
            AutoCollectTutorialSaveData newAutoCollectTutorialSaveData = new AutoCollectTutorialSaveData();

            // The remaining tutorial steps copy a legacy completion flag directly. The Tutorial
            // section is never nulled, so all four can read it.
            newAutoCollectTutorialSaveData.IsComplete = oldData.Tutorial.AutoCollectTutorialOver;

            _autoCollectTutorialPersistence.SetData(newAutoCollectTutorialSaveData, Path.Combine(Application.persistentDataPath, "AutoCollectTutorialModule_v2.gd"));
        }

        private void MigrateTapEventsTutorial(DeathTycoonData oldData)
        {
            TapEventsTutorialSaveData newTapEventsTutorialSaveData = new TapEventsTutorialSaveData();

            newTapEventsTutorialSaveData.IsComplete = oldData.Tutorial.TapEventTutorialOver;

            _tapEventsTutorialPersistence.SetData(newTapEventsTutorialSaveData, Path.Combine(Application.persistentDataPath, "TapEventsTutorialModule_v2.gd"));
        }

        private void MigrateImproveGeneratorTutorial(DeathTycoonData oldData)
        {
            ImproveGeneratorsTutorialSaveData newImproveGeneratorsTutorialSaveData = new ImproveGeneratorsTutorialSaveData();

            newImproveGeneratorsTutorialSaveData.IsComplete = oldData.Tutorial.ImproveTutorialOver;

            _improveGeneratorsTutorialPersistence.SetData(newImproveGeneratorsTutorialSaveData, Path.Combine(Application.persistentDataPath, "ImproveGeneratorsTutorialModule_v2.gd"));
        }

        private void MigratePurchaseCardsTutorial(DeathTycoonData oldData)
        {
            PurchaseCardsTutorialSaveData newPurchaseCardsTutorialSaveData = new PurchaseCardsTutorialSaveData();

            newPurchaseCardsTutorialSaveData.IsComplete = oldData.Tutorial.GetCardsTutorialOver;

            _purchaseCardsTutorialPersistence.SetData(newPurchaseCardsTutorialSaveData, Path.Combine(Application.persistentDataPath, "PurchaseCardsTutorialModule_v2.gd"));
        }

        #endregion

        /// <summary>
        /// Runs as an iterator so the caller can advance it one step at a time and read Progress
        /// between steps. Each yield separates the load from each migration.
        /// </summary>
        public override IEnumerator<float> Upgrade()
        {
            string filename = Path.Combine(Application.persistentDataPath, "savedata.gd");
            
            // Without a legacy file there is nothing to migrate, and the else branch reports
            // completion immediately.
            if (File.Exists(filename))
            {
                // One loaded object is shared by every step. Steps mutate it by nulling consumed
                // sections, so the call order below is significant.
                var data = _oldPersistenceProvider.LoadData<DeathTycoonData>(filename);
                yield return 0;
                Progress++;

                MigrateEconomy(data);
                yield return 0;
                Progress++;

                MigrateGenerators(data);
                yield return 0;
                Progress++;

                MigrateImproveGenerators(data);
                yield return 0;
                Progress++;

                MigratePrestigePersistenceManager(data);
                yield return 0;
                Progress++;

                MigrateGameState(data);
                yield return 0;
                Progress++;

                MigrateExpandGenerators(data);
                yield return 0;
                Progress++;

                MigrateTapEvents(data);
                yield return 0;
                Progress++;

                MigrateCards(data);
                yield return 0;
                Progress++;

                MigrateTemporaryBoost(data);
                yield return 0;
                Progress++;

                MigrateHardCurrencyPacks(data);
                yield return 0;
                Progress++;

                MigratePiggyBank(data);
                yield return 0;
                Progress++;

                MigrateDeals(data);
                yield return 0;
                Progress++;

                MigrateObjectives(data);
                yield return 0;
                Progress++;

                MigrateDailyMissions(data);
                yield return 0;
                Progress++;

                MigratePurchaseGeneratorTutorial(data);
                yield return 0;
                Progress++;

                MigrateCollectTutorial(data);
                yield return 0;
                Progress++;

                MigrateUpgradeGeneratorTutorial(data);
                yield return 0;
                Progress++;

                MigrateAutoCollectTutorial(data);
                yield return 0;
                Progress++;

                MigrateTapEventsTutorial(data);
                yield return 0;
                Progress++;

                MigrateImproveGeneratorTutorial(data);
                yield return 0;
                Progress++;

                MigratePurchaseCardsTutorial(data);
                yield return 0;
                Progress++;

                // Backups go to a "v1" subfolder of the persistent data path, which is created on
                // first use.
                string backupDirectory = Path.Combine(Application.persistentDataPath, "v1");

                if (!Directory.Exists(backupDirectory))
                {
                    Directory.CreateDirectory(backupDirectory);
                }

                string destinyFile = Path.Combine(backupDirectory, "savedata.gd.bak");

                // Any earlier backup is deleted first, because File.Move throws when the
                // destination already exists.
                if (File.Exists(destinyFile))
                {
                    File.Delete(destinyFile);
                }

                // Moving, rather than copying, removes the legacy file from its original path. A
                // later run of Upgrade therefore finds no file and takes the else branch.
                File.Move(filename, destinyFile);

                // The upgrader removes its own GameObject once migration finishes; nothing after
                // this touches its fields.
                DestroyImmediate(gameObject);

                // Requests a collection after the last reference to the loaded legacy data has
                // been dropped.
                System.GC.Collect();
            }
            else
            {
                // Jumps straight to the total so callers waiting for Progress to reach TotalSteps
                // see the upgrade as finished.
                Progress = TotalSteps;
            }
        }
    }
}
