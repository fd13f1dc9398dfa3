/*
 * Drives a host-run game through tap events, daily missions, the flying element, the event daily
 * reward, notices and the condition controllers behind missions and unlocks. Each test builds a
 * game with HostGame.PastFirstRun or HostGame.Seeded, may write save files with game.Save before
 * game.Start, and plays it with text commands through game.Do. It then checks objects found in the
 * scene, the currency values, the text that "show" returns and save files read back with
 * game.Load. The last four tests build condition controllers directly, from a mission's condition
 * or from a condition object whose private fields are set by reflection.
 */
using System.Linq;
using System.Reflection;
using com.RalleVel;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework;
using com.RalleVel.GameFramework.Generators.Improves;
using com.RalleVel.GameFramework.Prestige;
using Xunit;

namespace Game.Tests
{
    public class EventsJobsTests
    {
        /// <summary>
        /// Expression-bodied, so each access looks the module up again and always reads the game
        /// that is running now.
        /// </summary>
        private static TapEventsController TapEvents => HostGame.Find<TapEventsModule>().Controller;

        private static DailyMissionsController Missions => HostGame.Find<DailyMissionsModule>().Controller;

        /// <summary>
        /// This manager is the one every directly built condition controller below is given in
        /// GetController.
        /// </summary>
        private static ModulesManager Manager => HostGame.Find<TapEventsModule>().ModulesManager;

        // Missions saved with these keys, goals and progress; the set ends at the given wall-clock time.
        private static void SaveMissions(HostGame game, double endTimestamp, bool claimed, params (string Key, uint Goal, uint Progress)[] missions)
        {
            // Replaces the missions save, so the missions it lists are the ones the next started
            // game loads.
            game.Save("DailyMissionsModule", new DailyMissionsSaveData
            {
                CurrentMissions = missions.Select(m => new MissionData { ModelKey = m.Key, CompleteValue = m.Goal, Progress = m.Progress }).ToArray(),
                RewardClaimed = claimed,
                CurrentMissionsEndTimestamp = endTimestamp
            });
        }

        [Fact]
        public void ATapEventIsStartedPlayedByTapsEndsWithItsRewardThatAnAdDoublesAndItsRecordIsSaved()
        {
            // The first argument matches the 1000 soft currency the later asserts add the reward
            // to.
            var game = HostGame.PastFirstRun(1000, 0, 0, 0);
            game.Do("wait 1.5");
            // At 1.5 seconds no start screen exists yet; the current event is read only after a
            // further 5.5 seconds.
            Assert.Null(HostGame.Find<StartTapEventScreen>());
            game.Do("wait 5.5");
            TapEvent tapEvent = TapEvents.CurrentEvent;
            string key = tapEvent.Model.Key;
            bool soft = tapEvent.Model.Type == TapEventModel.ETapEventType.SoftCurrencyIncome;

            game.Do("tap TapEventStartTrigger Show", "wait 1");
            Assert.Contains($"[StartTapEventScreen(Clone)] <size=70><color=#F7DA00FF>TapEvent.{key}.Name", game.Do("show"));
            game.Do("tap StartTapEventScreen(Clone)/_confirmButton Confirm", "wait 0.5");
            Assert.Contains($"[{key}(Clone)]", game.Do("show"));
            // Three taps go through commands; the fourth is called directly below so the slider is
            // read before a frame passes.
            game.Do(Enumerable.Repeat($"tap {key}(Clone) Tap", 3).ToArray());
            // Before the next frame, the fourth tap's screen shows the time left, not the whole duration.
            var playing = HostGame.Find<PlayTapEventScreen>();
            playing.Tap();
            Assert.Equal(TapEvents.TimeLeft, playing.GetComponentsInChildren<UnityEngine.UI.Slider>().Single().value);
            Assert.Equal(4, tapEvent.TapsCounter);

            game.Do("wait 7");
            // No income without generators: a soft tap is worth 1, a hard tap 1 gem when it wins its 0.5 chance.
            double reward = soft ? 4 : tapEvent.TapsReward;
            // The reward must be a whole number of at most 4, one per tap. For example, 4 hard
            // taps winning 3 times give 3 gems.
            Assert.True(reward == System.Math.Floor(reward) && reward <= 4);
            Assert.Equal(soft ? 1000 + reward : 1000, HostGame.Soft.Value);
            Assert.Equal(soft ? 0 : reward, HostGame.Hard.Value);
            Assert.Contains("[EndTapEventScreen(Clone)]", game.Do("show"));
            // The saved record is the tap count of this event, 4.
            Assert.Equal(4, game.Load<TapEventsSaveData>("TapEventsModule").GetTapEventDataByKey(key).Record);

            game.Do("tap EndTapEventScreen(Clone)/_watchVideoButton WatchVideo", "wait 3");
            // The ad doubles the reward: with a soft reward of 4, soft currency goes from 1004 to
            // 1008 while gems stay 0.
            Assert.Equal(soft ? 1000 + 2 * reward : 1000, HostGame.Soft.Value);
            Assert.Equal(soft ? 0 : 2 * reward, HostGame.Hard.Value);
            Assert.DoesNotContain("EndTapEventScreen", game.Do("show"));
            Assert.NotSame(tapEvent, TapEvents.CurrentEvent);
        }

        [Fact]
        public void DailyMissionsProgressFromPlayTheirRewardIsClaimedTheyResetAfterTheResetTimeAndAnAdSwapsOne()
        {
            var game = HostGame.PastFirstRun(1000, 1, 1, 0);
            // Prestiges and FlyingMonsters start at their goal of 1, so only the Improvements
            // mission (0 of 2) remains open.
            SaveMissions(game, TimeHelper.GetTimestamp() + 3600, false, ("Improvements", 2, 0), ("Prestiges", 1, 1), ("FlyingMonsters", 1, 1));
            game.Start().Do("wait 1.5", "tap ImprovesButton SwitchUpgradesView", "wait 1", "tap ImprovePanel(Clone)/_purchaseButton Purchase");
            Assert.False(Missions.CurrentMissions[0].Completed);
            // One purchase gives progress 1 of 2, and the save already holds it before any quit.
            Assert.Equal(1d, game.Load<DailyMissionsSaveData>("DailyMissionsModule").CurrentMissions[0].Progress);

            // ImproveAll brings Improvements to 2 of 2, which completes the last open mission and
            // so the whole set.
            game.Do("tap ImprovesScreen(Clone)/_improveAllButton ImproveAll", "tap ImprovesScreen(Clone) Hide", "wait 1");
            Assert.True(Missions.CurrentMissions[0].Completed);
            Assert.True(Missions.AllDailyMissionsCompleted);

            game.Do("tap DailyMissionsButton ShowDailyMissions", "wait 1");
            string shown = game.Do("show");
            Assert.Contains("[DailyMissionsScreen(Clone)]", shown);
            // Split yields one more piece than there are matches, so the two counts minus 2 give
            // the Completed marks. For example, two "| Completed" and one "] Completed" give 3 + 2
            // - 2 = 3.
            Assert.Equal(3, shown.Split("| Completed").Length + shown.Split("] Completed").Length - 2);
            game.Do("tap DailyMissionsScreen(Clone)/_claimRewardButton ClaimReward", "wait 1");
            Assert.True(game.Load<DailyMissionsSaveData>("DailyMissionsModule").RewardClaimed);
            game.Do("quit");

            // The reset time has passed while the game was closed.
            var saved = game.Load<DailyMissionsSaveData>("DailyMissionsModule");
            // An end time 10 seconds in the past makes the next start treat the set as expired.
            saved.CurrentMissionsEndTimestamp = TimeHelper.GetTimestamp() - 10;
            game.Save("DailyMissionsModule", saved);
            game.Start().Do("wait 1.5");
            saved = game.Load<DailyMissionsSaveData>("DailyMissionsModule");
            Assert.False(saved.RewardClaimed);
            // The new set ends in the future, has its reward unclaimed, holds three distinct
            // missions and none cycled.
            Assert.True(saved.CurrentMissionsEndTimestamp > TimeHelper.GetTimestamp());
            Assert.Equal(3, saved.CurrentMissions.Select(m => m.ModelKey).Distinct().Count());
            Assert.All(saved.CurrentMissions, m => Assert.False(m.Cycled));

            // Cycling the first panel's mission must keep the three keys distinct and leave the
            // live first mission on the saved model.
            game.Do("tap DailyMissionsButton ShowDailyMissions", "wait 1", "tap MissionPanel1 Cycle", "wait 2");
            saved = game.Load<DailyMissionsSaveData>("DailyMissionsModule");
            Assert.True(saved.CurrentMissions[0].Cycled);
            Assert.Equal(3, saved.CurrentMissions.Select(m => m.ModelKey).Distinct().Count());
            Assert.Same(Missions.GetMissionByKey(saved.CurrentMissions[0].ModelKey), Missions.CurrentMissions[0].Model);
        }

        [Fact]
        public void AnIncomeMissionPastFourBillionASecondIsSavedAsItIs()
        {
            var game = HostGame.Seeded(1e6, 0, HostGame.Tutorials, 100000, 100000, 100000);
            // 2000 prestige currency multiplies the income by 100.
            game.Save("EconomyModule", new com.RalleVel.GameFramework.Economy.EconomySaveData { CurrenciesValues = new[] { 1e6, 0, 2000.0 } });
            SaveMissions(game, TimeHelper.GetTimestamp() + 3600, false, ("Income", 2, 0), ("Prestiges", 1, 0), ("FlyingMonsters", 1, 0));
            // One improvement purchase follows, and the check is that the income it leads to
            // exceeds uint.MaxValue.
            game.Start().Do("wait 1.5", "tap ImprovesButton SwitchUpgradesView", "wait 1", "tap ImprovePanel(Clone)/_purchaseButton Purchase");
            double income = HostGame.Find<com.RalleVel.GameFramework.Generators.GeneratorsModule>().Controller.TotalPowerPerSecond;
            Assert.True(income > uint.MaxValue);

            game.Do("quit");
            // The saved progress equals the full income, not a value capped at 4294967295.
            Assert.Equal(income, game.Load<DailyMissionsSaveData>("DailyMissionsModule").CurrentMissions[0].Progress);
        }

        [Fact]
        public void TheFlyingElementAppearsGivesItsRewardWhenTouchedAndAnAdDoublesIt()
        {
            var game = HostGame.PastFirstRun(1000, 1, 0, 0);
            game.Do("wait 1.5");
            DynamicInteractiveElement element = null;
            // Polls once a second for at most 8 seconds and stops as soon as the element exists.
            for (int i = 0; i < 8 && element == null; i++)
            {
                game.Do("wait 1");
                element = HostGame.Find<DynamicInteractiveElement>();
            }
            Assert.NotNull(element);
            bool soft = element.Model.RewardType == DynamicInteractiveElementModel.ERewardType.SoftCurrency;
            double before = soft ? HostGame.Soft.Value : HostGame.Hard.Value;

            game.Do($"touch {element.name}", "wait 1.5");
            // The reward is read after the touch; it must already be in the matching currency.
            double reward = element.Reward;
            Assert.True(reward > 0);
            Assert.Equal(before + reward, soft ? HostGame.Soft.Value : HostGame.Hard.Value);
            Assert.Contains("[DynamicInteractiveElementRewardScreen(Clone)] You caught ", game.Do("show"));

            game.Do("tap DynamicInteractiveElementRewardScreen(Clone)/_watchVideoButton WatchVideo", "wait 3");
            Assert.Equal(before + 2 * reward, soft ? HostGame.Soft.Value : HostGame.Hard.Value);
            Assert.DoesNotContain("DynamicInteractiveElementRewardScreen", game.Do("show"));
        }

        [Fact]
        public void TheEventDailyRewardOutsideItsDatesRemovesItselfAndShowsNothing()
        {
            var game = HostGame.PastFirstRun(1000, 1, 0, 0);
            game.Do("wait 3");
            Assert.True(HostGame.Find<EventDailyRewardModule>().IsInitialized);
            // The module initialises, yet neither controller nor screen exists and no save file is
            // written.
            Assert.Null(HostGame.Find<EventDailyRewardController>());
            Assert.Null(HostGame.Find<EventDailyRewardScreen>());
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(game.Dir, "EventDailyRewardModule_v2.gd")));
        }

        [Fact]
        public void NoticesAndTheMenuBadgeFollowTapEventsAndMissions()
        {
            var game = HostGame.PastFirstRun(1000, 1, 0, 0);
            // Improvements needs 1 purchase, while an income of 1000 and a prestige stay out of
            // reach, so the set cannot be completed here.
            SaveMissions(game, TimeHelper.GetTimestamp() + 3600, false, ("Improvements", 1, 0), ("Income", 1000, 0), ("Prestiges", 1, 0));
            game.Start().Do("wait 1.5");
            Assert.Contains("[DailyMissionsNotification]", game.Do("show"));
            game.Do("wait 5.5");
            string key = TapEvents.CurrentEvent.Model.Key;
            Assert.Contains($"[TapEventNoticePanel] TapEvent.{key}.Name", game.Do("show"));
            game.Do("tap TapEventNoticePanel GoToTapEvent", "wait 0.5");
            Assert.DoesNotContain("[TapEventNoticePanel]", game.Do("show"));

            // The single purchase completes the Improvements mission, which brings up the missions
            // notice.
            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1", "tap ImprovePanel(Clone)/_purchaseButton Purchase");
            Assert.Contains("[DailyMissionsNoticePanel] Mission.Notice", game.Do("show"));
            game.Do("tap DailyMissionsNoticePanel GoToDailyMissions", "wait 1");
            string shown = game.Do("show");
            Assert.Contains("[DailyMissionsScreen(Clone)]", shown);
            // Going to the missions from the notice closes the improves screen.
            Assert.DoesNotContain("ImprovesScreen", shown);
            game.Do("tap DailyMissionsScreen(Clone) Hide", "wait 1");
            // Back from the missions with some still to do: the badge goes off.
            Assert.DoesNotContain("[DailyMissionsNotification]", game.Do("show"));
        }

        [Fact]
        public void TheFirstGeneratorBringsTheObjectiveNoticeAndBadgesAndIncomeUnlocksTheMissionsButtonWithItsNotice()
        {
            var game = HostGame.PastFirstRun(1000, 0, 0, 0);
            game.Do("wait 1.5", "tap GeneratorPanel(Clone) Upgrade", "wait 0.5");
            string shown = game.Do("show");
            Assert.Contains("[ObjectiveNoticePanel] Objectives.Notice", shown);
            Assert.Contains("[ObjectivesNotification]", shown);
            Assert.Contains("[ExpandGeneratorNotification]", shown);
            game.Do("tap ObjectiveNoticePanel GoToObjectives", "wait 1");
            Assert.Contains("[ObjectivesScreen(Clone)]", game.Do("show"));

            // Income reaches 10 a second: the missions' side button unlocks and its notice opens them.
            var button = HostGame.Find<SidePanel>().transform.Find("Panel/DailyMissionsButton").gameObject;
            Assert.False(button.activeSelf);
            // Hiding the objectives, moving to the next levels upgrade and upgrading the generator
            // again is the path the test uses to reach that income.
            game.Do("tap ObjectivesScreen(Clone) Hide", "tap LevelsUpgrade NextLevelsUpgrade", "tap GeneratorPanel(Clone) Upgrade", "wait 0.5");
            Assert.True(button.activeSelf);
            Assert.Contains("[DailyMissionsUnlockedNoticePanel] Mission.Unlocked.Notice", game.Do("show"));
            game.Do("tap DailyMissionsUnlockedNoticePanel GoToDailyMissions", "wait 1");
            Assert.Contains("[DailyMissionsScreen(Clone)]", game.Do("show"));
        }

        // Rules of the condition controllers behind the missions and the unlocks, on a started game.

        private static IConditionController MissionCondition(string key) =>
            Missions.GetMissionByKey(key).CompleteCondition.GetController(Manager);

        /// <summary>
        /// Runs a whole event without game time passing: the event is built, activated, tapped and
        /// ended at once, so conditions see a finished event.
        /// </summary>
        private static void PlayTapEvent(TapEventModel model, int taps)
        {
            var tapEvent = new TapEvent(model, HostGame.Find<TapEventsModule>());
            tapEvent.ActivateEvent();
            for (int i = 0; i < taps; i++)
            {
                tapEvent.Tap();
            }
            tapEvent.EndEvent();
        }

        /// <summary>
        /// Sets private instance fields by name through reflection. An unknown name makes GetField
        /// return null and SetValue throw, and the boxed value must match the field's type, such as
        /// int for the index and double for the prestige bounds.
        /// </summary>
        private static T Condition<T>(params (string Field, object Value)[] fields) where T : new()
        {
            var condition = new T();
            foreach (var (field, value) in fields)
            {
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(condition, value);
            }
            return condition;
        }

        [Fact]
        public void TapEventTapsAddUpOverEventsCompleteOnceResetAndStopWhenDisposed()
        {
            HostGame.PastFirstRun(1000, 0, 0, 0).Do("wait 1.5");
            TapEventModel[] models = TapEvents.TapEvents;
            IConditionController all = MissionCondition("TapEventTaps");
            IConditionController drumOnly = Condition<TapEventTapsCondition>(
                ("_tapsNeededEquation", new SimpleValueEquation()), ("_tapEventIndex", 1)).GetController(Manager);
            int completed = 0;
            all.OnComplete += c => completed++;

            // 3 taps stay below the goal of 5, and the index-1 condition ignores them.
            PlayTapEvent(models[0], 3);
            Assert.Equal(3, all.Progress);
            Assert.Equal(0, drumOnly.Progress);
            Assert.False(all.Check());
            PlayTapEvent(models[1], 4);
            Assert.Equal(7, all.Progress);
            Assert.Equal(4, drumOnly.Progress);
            // 3 + 4 = 7 passes 5, so OnComplete fires once; the index-1 condition counts only the
            // 4 taps.
            Assert.Equal(1, completed);
            PlayTapEvent(models[1], 1);
            // A further tap while already met raises no second OnComplete.
            Assert.Equal(1, completed);
            Assert.True(all.Check());

            // Reset sets progress back to 0 but keeps the goal of 5.
            all.Reset();
            Assert.Equal(0, all.Progress);
            Assert.Equal(5, all.CompleteValue);
            Assert.False(all.Check());

            // After Dispose the controller no longer counts taps: 9 more leave it at 0.
            all.Dispose();
            PlayTapEvent(models[0], 9);
            Assert.Equal(0, all.Progress);

            // Starting at progress 8, two taps reach 10 and Check passes.
            IConditionController restored = Missions.GetMissionByKey("TapEventTaps").CompleteCondition.GetController(Manager, 10, 8);
            PlayTapEvent(models[0], 2);
            Assert.Equal(10, restored.Progress);
            Assert.True(restored.Check());
            restored.Dispose();
            drumOnly.Dispose();
        }

        [Fact]
        public void IncomeAndImprovementConditionsFollowTheGeneratorsAndResetToZero()
        {
            var game = HostGame.PastFirstRun(1000, 1, 0, 0);
            game.Do("wait 1.5");
            IConditionController income = MissionCondition("Income");
            IConditionController improvements = MissionCondition("Improvements");
            Assert.Equal(2, income.CompleteValue);
            // Income progress is the current power per second, not an accumulated amount.
            Assert.Equal(HostGame.Find<com.RalleVel.GameFramework.Generators.GeneratorsModule>().Controller.TotalPowerPerSecond, income.Progress);

            game.Do("tap UpgradeButton Upgrade");
            Assert.Equal(HostGame.Find<com.RalleVel.GameFramework.Generators.GeneratorsModule>().Controller.TotalPowerPerSecond, income.Progress);
            Assert.True(income.Check());
            // Reset sets progress to 0 and Check fails even though the income itself has not
            // changed.
            income.Reset();
            Assert.Equal(0, income.Progress);
            Assert.False(income.Check());

            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1", "tap ImprovePanel(Clone)/_purchaseButton Purchase");
            Assert.Equal(1, improvements.Progress);
            Assert.True(improvements.Check());
            // After Dispose, ImproveAll still spends soft currency, but progress stays at 1.
            improvements.Dispose();
            game.Do("tap ImprovesScreen(Clone)/_improveAllButton ImproveAll");
            Assert.Equal(1, improvements.Progress);
            Assert.True(HostGame.Soft.Value < 900);
            income.Dispose();
        }

        [Fact]
        public void APrestigeCountRangeIsInclusiveAndOpenEndedWhenItsMaximumIsBelowItsMinimum()
        {
            HostGame.PastFirstRun(1000, 0, 0, 0).Do("wait 1.5");
            // Builds, checks and disposes a range condition. Its progress is 1 exactly when Check
            // passes, else 0.
            bool InRange(double min, double max)
            {
                IConditionController range = Condition<PrestigesCountRangeCondition>(("_minPrestiges", min), ("_maxPrestiges", max)).GetController(Manager);
                bool met = range.Check();
                Assert.Equal(met ? 1 : 0, range.Progress);
                range.Dispose();
                return met;
            }
            // 0..0 includes the started game's prestige count; 0 with maximum -1 has no upper
            // bound; 1..3 excludes it. -1..-1 is not open-ended, since its maximum is not below
            // its minimum, so it also excludes it.
            Assert.True(InRange(0, 0));
            Assert.True(InRange(0, -1));
            Assert.False(InRange(1, 3));
            Assert.False(InRange(-1, -1));
        }
    }
}
