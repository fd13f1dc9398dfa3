/*
 * Checks the jobs reached from the settings screen: audio switches, language, notification
 * switches, cloud save, game services, statistics, credits, rating, data reset, the exit prompt,
 * analytics events and the game camera. Every test starts from InSettings, which edits a save
 * between two starts so that a prestige is available. Many tests quit and start again to check
 * that a choice is kept, and some read state that outlives a single start, such as the
 * notifications list, the game services manager and the analytics event log.
 */
using System.IO;
using System.Linq;
using com.RalleVel;
using com.RalleVel.DeathTycoon;
using com.RalleVel.GameFramework.Economy;
using com.RalleVel.GameFramework.Prestige;
using DeltaDNA;
using Xunit;

namespace Game.Tests
{
    public class SettingsJobsTests
    {
        // Past the first run with generator 0 at level 1, the settings screen open; prestige currency earned enough for a prestige.
        private static HostGame InSettings(double soft = 0)
        {
            // Generator 0 at level 1 gives the later tests something to upgrade and a nonzero
            // income.
            var game = HostGame.PastFirstRun(soft, 1, 0, 0);
            // Quitting first means the save loaded next is the one the running game wrote, so the
            // edit below is not overwritten by a later save of the old state.
            game.Do("quit");
            var prestige = game.Load<PrestigeSaveData>("PrestigeModule");
            // 100 banked prestige currency is what makes PrestigeAvailable true for the Prestige
            // helper.
            prestige.CurrentPrestigeCurrency = 100;
            game.Save("PrestigeModule", prestige);
            // The restart loads the edited save. The settings screen gets half a second to open
            // before the test taps inside it.
            game.Start().Do("wait 1.5", "tap MenuView ShowSettings", "wait 0.5");
            return game;
        }

        [Fact]
        public void MusicAndSoundSwitchedOffAndOnAreKeptAcrossARestart()
        {
            var game = InSettings();
            // The switches are tapped and the game quits in one run, so the values are saved
            // before the restart.
            game.Do("tap SettingsScreen(Clone) SetMusicOff", "tap SettingsScreen(Clone) SetSoundOff", "quit");

            game.Start().Do("wait 1.5");
            Assert.False(GameAudioController.Instance.IsMusicOn);
            Assert.False(GameAudioController.Instance.IsSoundOn);

            // The restart built a new screen, so settings are reopened before switching back on.
            game.Do("tap MenuView ShowSettings", "wait 0.5", "tap SettingsScreen(Clone) SetMusicOn", "tap SettingsScreen(Clone) SetSoundOn", "quit");
            game.Start().Do("wait 1.5");
            Assert.True(GameAudioController.Instance.IsMusicOn);
            Assert.True(GameAudioController.Instance.IsSoundOn);
        }

        [Fact]
        public void TheLanguageChangesTheTextsAndIsKeptAcrossARestart()
        {
            var game = InSettings();
            // The language choice may outlive this game's folder, so the finally puts English back
            // even when an assert fails. This keeps later tests that check English texts from
            // running in Spanish.
            try
            {
                game.Do("tap SettingsScreen(Clone) ShowLanguageSettings", "wait 0.5");
                // The screen title is the text that changes with the language.
                Assert.Contains("[LanguageScreen(Clone)] Language", game.Do("show"));

                game.Do("tap LanguageScreen(Clone) SetSpanish");
                // The title changes at once, with no restart.
                Assert.Contains("[LanguageScreen(Clone)] Idioma", game.Do("show"));
                game.Do("quit");

                // After the restart the language screen is reopened so that its title can show the
                // kept choice.
                game.Start().Do("wait 1.5", "tap MenuView ShowSettings", "wait 0.5", "tap SettingsScreen(Clone) ShowLanguageSettings", "wait 0.5");
                Assert.Contains("[LanguageScreen(Clone)] Idioma", game.Do("show"));
            }
            finally
            {
                game.Do("tap LanguageScreen(Clone) SetEnglish");
            }
            // This check runs after the finally, so it only shows that the switch back to English
            // took effect.
            Assert.Contains("[LanguageScreen(Clone)] Language", game.Do("show"));
        }

        [Fact]
        public void NotificationsAreScheduledOnPauseAsTheSettingsSay()
        {
            var game = InSettings();
            // The device's list as a fresh install has it (the stand-in outlives a start in one process).
            UTNotifications.Manager.Instance.CancelAllNotifications();
            // The three switches are turned off and the game quits. Notifications are scheduled on
            // the pause that quitting brings.
            game.Do("tap SettingsScreen(Clone) ShowNotificationsSettings", "wait 0.5",
                "tap NotificationsScreen(Clone) SetOfflineNotificationsOff", "tap NotificationsScreen(Clone) SetMissionsNotificationsOff",
                "tap NotificationsScreen(Clone) SetDealsNotificationsOff", "quit");
            int[] ids = Scheduled();
            // With offline notifications off, the offline reward notification is not scheduled.
            Assert.DoesNotContain(NotificationsController.OFFLINE_REWARD_NOTIFICATION_ID, ids);
            // The short reminder is not governed by these three switches and is still scheduled.
            Assert.Contains(NotificationsController.SHORT_TIME_REMINDER_NOTIFICATION_ID, ids);

            // Only the offline switch is turned back on. The quit schedules its notification
            // again.
            game.Start().Do("wait 1.5", "tap MenuView ShowSettings", "wait 0.5", "tap SettingsScreen(Clone) ShowNotificationsSettings", "wait 0.5",
                "tap NotificationsScreen(Clone) SetOfflineNotificationsOn", "quit");
            // Single fails if the offline reward notification is missing or scheduled more than
            // once.
            var offline = UTNotifications.Manager.Instance.ScheduledNotifications.Single(n => n.id == NotificationsController.OFFLINE_REWARD_NOTIFICATION_ID);
            // 86400 seconds is one day after the pause.
            Assert.Equal(86400, offline.triggerInSeconds);
            Assert.Equal("Your workers are idle", offline.title);
        }

        /// <summary>
        /// Reads the ids from the device's list as it stands at the moment of the call.
        /// </summary>
        private static int[] Scheduled() => UTNotifications.Manager.Instance.ScheduledNotifications.Select(n => n.id).ToArray();

        [Fact]
        public void CloudSaveIsLoadedBackAndTheSceneReloadsWithIt()
        {
            // The soft balance of 100 is what the cloud load must bring back.
            var game = InSettings(100);
            game.Do("tap SettingsScreen(Clone) ShowCloudSettings", "wait 0.5");
            Assert.Contains("[CloudScreen(Clone)] No saved game", game.Do("show"));

            game.Do("tap CloudScreen(Clone) SaveGame", "wait 0.5");
            // SaveGame writes the save into the SavedGames folder inside the game's own folder.
            Assert.True(File.Exists(Path.Combine(game.Dir, "SavedGames", "death-tycoon.bin")));
            Assert.Contains("[CloudScreen(Clone)] Saved game: ", game.Do("show"));

            // The upgrade changes the game after the cloud save, so that loading can be seen to
            // undo it.
            game.Do("tap UpgradeButton Upgrade");
            Assert.Equal(2u, HostGame.Generator(0).Level);
            // Loading reloads the game scene with the saved state, so generator 0 is back at level
            // 1 and soft at 100.
            game.Do("tap CloudScreen(Clone) LoadGame", "wait 2");
            Assert.Contains("scene GameScene\nloaded", game.Do("show"));
            Assert.Equal(1u, HostGame.Generator(0).Level);
            Assert.Equal(100, HostGame.Soft.Value);
        }

        [Fact]
        public void GameServicesConnectDisconnectAndTheRankingGetsThePrestigeCount()
        {
            var game = InSettings();
            // The services manager outlives each start, so its state and its list of scores are
            // read directly.
            var services = UM_GameServiceManager.Instance;
            Assert.True(services.IsConnected);
            game.Do("tap SettingsScreen(Clone) GameServicesDisconnect");
            Assert.False(services.IsConnected);
            game.Do("tap SettingsScreen(Clone) GameServicesConnect", "tap SettingsScreen(Clone) ShowAchievements");
            Assert.True(services.IsConnected);
            // ShownUI holds the last screen that was asked for.
            Assert.Equal("Achievements", services.ShownUI);
            game.Do("tap SettingsScreen(Clone) ShowRanking");
            Assert.Equal("Leaderboard PrestigeRanking", services.ShownUI);

            // Scores submitted before this point may come from earlier steps, so only the later
            // ones are checked.
            int before = services.SubmittedScores.Count;
            game.Do("tap SettingsScreen(Clone) Hide", "wait 0.5");
            Prestige(game);
            // Seeded writes a prestige count of 0, so one prestige submits exactly one score of 1
            // to the ranking.
            Assert.Equal(("PrestigeRanking", 1L), services.SubmittedScores.Skip(before).Single());
        }

        private static void Prestige(HostGame game)
        {
            // This assert fails early, with a clear cause, if the save edit in InSettings did not
            // make a prestige available.
            Assert.True(HostGame.Find<PrestigeModule>().Controller.PrestigeAvailable);
            // The short waits let each screen open. The last wait is kept short, and the callers
            // check only the prestige's events, not the reloaded scene.
            game.Do("tap PrestigeButton ShowPrestige", "wait 1", "tap PrestigeScreen(Clone)/_resetButton ShowConfirmReset", "wait 0.5", "tap PrestigeScreen(Clone)/ConfirmResetButton Prestige", "wait 0.2");
        }

        [Fact]
        public void StatisticsCreditsRateUsPresetsResetAndExitConfirmation()
        {
            // A soft balance of 50 marks the economy save, so the reset below can be seen to clear
            // it.
            var game = InSettings(50);
            game.Do("tap SettingsScreen(Clone) ShowStatistics", "wait 0.5");
            Assert.Contains("[StatisticsScreen(Clone)] Earned ", game.Do("show"));
            game.Do("tap StatisticsScreen(Clone) Hide", "tap SettingsScreen(Clone) ShowCredits", "wait 0.5");
            Assert.Contains("[CreditsScreen(Clone)]", game.Do("show"));
            game.Do("tap CreditsScreen(Clone) Hide", "tap SettingsScreen(Clone) RateUs");
            // RateUs opens the store page, and the opened address is read back from
            // Application.OpenedURL.
            Assert.StartsWith("https://play.google.com/store/apps/details?id=", UnityEngine.Application.OpenedURL);

            // The reset gets 3 seconds to clear the data and rebuild the game.
            game.Do("tap SettingsScreen(Clone) ShowPresets", "wait 0.5", "tap GamePresetsScreen(Clone) ResetData", "wait 3");
            // This passes if the economy save is gone, or if it no longer holds the balance of 50.
            Assert.False(File.Exists(Path.Combine(game.Dir, "EconomyModule_v2.gd")) && game.Load<EconomySaveData>("EconomyModule").CurrenciesValues[0] == 50);
            // The reset goes back before the first prestige, so the count falls below the 0 that
            // Seeded writes.
            Assert.Equal(-1, HostGame.Find<PrestigeModule>().Controller.PrestigesCount);

            game.Do("tap ExitView Show", "wait 0.5");
            Assert.Contains("[ExitScreen(Clone)]", game.Do("show"));
            // The back key while it closes opens it again; the close under way does not end it.
            game.Do("tap ExitScreen(Clone)/_closeButton Hide", "key escape", "wait 1");
            // The exit prompt is still open after the close and the back key.
            Assert.Contains("[ExitScreen(Clone)]", game.Do("show"));
            game.Do("tap ExitScreen(Clone) Confirm");
            // Confirming ends the game: IsQuitting is set and the host refuses further frames.
            Assert.True(UnityEngine.Engine.IsQuitting);
            // The game has ended: no frame runs after it.
            float time = UnityEngine.Time.time;
            // The wait command answers with a message instead of running frames, so Time.time does
            // not move.
            Assert.Equal("the game has quit", game.Do("wait 1"));
            Assert.Equal(time, UnityEngine.Time.time);
        }

        [Fact]
        public void AnalyticsGetsTheEventsOfTheseJobsWithTheirParameters()
        {
            // A soft balance of 1000 pays for the improvement bought below.
            var game = InSettings(1000);
            // The event log outlives earlier starts, so only the events recorded after this count
            // are checked.
            var recorded = DDNA.Instance.RecordedEvents;
            int before = recorded.Count;
            // One run of taps produces the music, notification, screen change and purchase events.
            // Prestige then adds the reset event.
            game.Do("tap SettingsScreen(Clone) SetMusicOff", "tap SettingsScreen(Clone) ShowNotificationsSettings", "wait 0.5",
                "tap NotificationsScreen(Clone) SetOfflineNotificationsOff", "tap NotificationsScreen(Clone) Hide", "tap SettingsScreen(Clone) Hide",
                "wait 0.5", "tap ImprovesButton SwitchUpgradesView", "wait 1", "tap ImprovePanel(Clone)/_purchaseButton Purchase");
            Prestige(game);
            var events = recorded.Skip(before).ToList();

            // Parameters holds values as objects, so false is compared as a boxed bool.
            Assert.Equal(false, events.Single(e => e.Name == "musicEnable").Parameters["active"]);
            Assert.Equal(false, events.Single(e => e.Name == "offlineLimitNotificationsEnable").Parameters["active"]);
            Assert.Contains(events, e => e.Name == "screenChange");
            // The improvement purchase is accepted under either of the two event names.
            Assert.Contains(events, e => e.Name == "transaction" || e.Name == "buy");
            // The reset event comes from the prestige done by the Prestige helper.
            Assert.Contains(events, e => e.Name == "resetPlay");
        }

        [Fact]
        public void TheCameraMovesWithinTheGeneratorsBoundsAndIsHeldWhileAMenuIsOpen()
        {
            var game = InSettings();
            // The settings screen is hidden first, because the camera is held while a menu is
            // open.
            game.Do("tap SettingsScreen(Clone) Hide", "wait 1");
            var camera = HostGame.Find<VerticalDraggableCamera>();
            Assert.True(camera.MinPosition < camera.MaxPosition);

            // A drag is clamped to the generators' span less the camera's half height.
            float halfHeight = camera.Camera.orthographicSize;
            // The drag goes down the screen from y 200 to y 1800 over 0.3 seconds. This runs the
            // camera to its lower limit, MinPosition + halfHeight.
            game.Do("drag 540 200 540 1800 0.3", "wait 2");
            Assert.Equal(camera.MinPosition + halfHeight, camera.Transform.position.y, 3);
            // The reverse drag runs the camera to MaxPosition - halfHeight.
            game.Do("drag 540 1800 540 200 0.3", "wait 2");
            Assert.Equal(camera.MaxPosition - halfHeight, camera.Transform.position.y, 3);

            // A pinch is clamped to the zoom range.
            game.Do("pinch 1000 100 0.5");
            Assert.Equal(10, camera.Camera.orthographicSize);

            // Opening the improvements view disables dragging, and closing it with a second tap
            // enables dragging again.
            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1");
            Assert.False(camera.EnableDrag);
            game.Do("tap ImprovesButton SwitchUpgradesView", "wait 1");
            Assert.True(camera.EnableDrag);
        }
    }
}
