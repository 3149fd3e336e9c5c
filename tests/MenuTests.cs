/*
 * Drives the game through start-up, the main menu, options and session handling, and checks the
 * screens shown, the saved profile and the log text. Each test passes a lambda to Isolated.Run.
 * The lambdas are static, so they capture nothing, and any data path is passed in as the argument.
 * Tests that run two blocks on one path from Game.NewDataPath check persistence: the first block
 * leaves a save file that the second block's fresh Game reads. Game.Do takes newline-separated
 * commands such as wait, click, key, alert, pause and resume.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Every save-file assertion in this class goes through this path, so the file name must match
    /// the one the game writes under its data folder.
    /// </summary>
    static string SaveFile(string data) { return Path.Combine(data, "user.bin"); }

    [Fact]
    public void StartShowsLogoThenStoryThenMainMenuAndKeepsTheProfile()
    {
        // Created outside both blocks so that the second run reads the folder the first one wrote.
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.Start(data);
            // The waits add up: the logo shows after one second, the story with its loading bar
            // after three, and the main menu after eight.
            game.Do("wait 1");
            Assert.Contains(GUI.lastFrame, item => item.StartsWith("texture: Logo"));
            game.Do("wait 2");
            Assert.Contains(GUI.lastFrame, item => item.StartsWith("texture: Story"));
            Assert.Contains(GUI.lastFrame, item => item.StartsWith("texture: LoadingBarFront"));
            game.Do("wait 5");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            // The first start has already written a profile, while the first-opening flag is still
            // set for this session.
            Assert.True(File.Exists(SaveFile(data)));
            Assert.True(PlayerData.m_firstOpening);
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The second block loads the file left by the first, so the flag now reads false.
            Assert.False(PlayerData.m_firstOpening);
            Assert.StartsWith("ScreenMainMenu", game.Screen());
        }, data);
    }

    [Theory]
    [InlineData("alert Reset")]
    [InlineData("alert cancel")]
    public void ACorruptedProfileIsResetWhenTheAlertIsAnswered(string answer)
    {
        Isolated.Run(static answer =>
        {
            // A fresh folder per theory case, so the planted text is the only profile the game can
            // find.
            string data = Game.NewDataPath();
            // Plain text cannot parse as a profile, and that is what raises the corrupted-save
            // alert.
            File.WriteAllText(SaveFile(data), "not a profile");
            using Game game = Game.Start(data);
            game.Do("wait 1");
            Assert.StartsWith("Save Game Corrupted", EtceteraAndroid.PendingAlert);
            // While the alert waits unanswered, even eight more seconds do not reach the main
            // menu.
            Assert.DoesNotContain("ScreenMainMenu", game.Do("wait 8").Screen());
            // Both answers end the same way: the main menu, player level 1, and the planted text
            // overwritten by a new profile.
            game.Do(answer + "\nwait 8");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            Assert.Equal(1, PlayerData.m_playerLevel);
            Assert.NotEqual("not a profile", File.ReadAllText(SaveFile(data)));
        }, answer);
    }

    [Fact]
    public void AVersionTwoProfileLoadsAndSavesWhole()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            // Not a using here: the game is disposed before the file is edited, so the bytes that
            // are cut down carry m_currentBattle = 7.
            Game game = Game.ToMainMenu(data);
            PlayerData.m_currentBattle = 7;
            game.Dispose();
            // The version 2 layout is the current one up to the birth date, with no purchase names
            // when there are no purchases.
            int tail = 4 + PlayerData.BATTLES_SIZE * 9 + 2 + 1 + PlayerData.m_lastScratchCardDate.Length + 4 + 1 + 4 + 1 + PlayerData.m_lastRechargeDate.Length;
            byte[] bytes = File.ReadAllBytes(SaveFile(data));
            Array.Resize(ref bytes, bytes.Length - tail);
            // Overwrites the leading Int32 so that the header claims version 2 for the shortened
            // body.
            BitConverter.GetBytes(2).CopyTo(bytes, 0);
            File.WriteAllBytes(SaveFile(data), bytes);
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            Assert.Equal(5, PlayerData.m_currentLives);
            // Pause saves in the current layout. Load then reads back the battle set before the
            // edit, and the header is rewritten as 8.
            game.Do("pause\nresume");
            Assert.True(PlayerData.Load());
            Assert.Equal(7, PlayerData.m_currentBattle);
            Assert.Equal(8, BitConverter.ToInt32(File.ReadAllBytes(SaveFile(data)), 0));
        }, data);
    }

    [Fact]
    public void AFailedSaveKeepsTheLastProfile()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            PlayerData.m_currentBattle = 4;
            PlayerData.Save();
            // A null username makes Save throw, and the assertion expects that.
            PlayerData.m_twitterUsername = null;
            Assert.ThrowsAny<Exception>(PlayerData.Save);
            PlayerData.m_twitterUsername = "someone";
            // Load restores battle 4 and an empty username, replacing "someone" held in memory, so
            // the throwing save did not replace the file from the earlier successful save.
            Assert.True(PlayerData.Load());
            Assert.Equal(4, PlayerData.m_currentBattle);
            Assert.Equal(string.Empty, PlayerData.m_twitterUsername);
            // Leaves a complete profile saved with the loaded values.
            PlayerData.Save();
        });
    }

    [Fact]
    public void ASecondGameManagerLeavesTheFirstInCharge()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            GameManager first = GameManager.instance;
            // A second component is added while the first instance is live. After a frame the
            // static instance must still be the first one, and no error line is logged.
            new GameObject("GameManager").AddComponent<GameManager>();
            game.Do("wait 1");
            Assert.Same(first, GameManager.instance);
            Assert.DoesNotContain("GameManager: Error", game.log);
            Assert.StartsWith("ScreenMainMenu", game.Screen());
        });
    }

    [Fact]
    public void TheTouchFilterGoesWithItsInputManager()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            InputManager input = UnityEngine.Object.FindObjectOfType<InputManager>();
            Assert.NotNull(FingerGestures.GlobalTouchFilter);
            // Unity applies Destroy at the end of the frame, hence the short wait before checking
            // that the global filter was cleared along with its component.
            UnityEngine.Object.Destroy(input);
            game.Do("wait 0.1");
            Assert.Null(FingerGestures.GlobalTouchFilter);
        });
    }

    [Fact]
    public void MainMenuButtonsLeadToTheirScreens()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Moving to the map takes more than half a second and less than one and a half, so the
            // menu is still showing at the first check.
            game.Do("click ButtonPlay\nwait 0.5");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            game.Do("wait 1");
            Assert.StartsWith("ScreenMap", game.Screen());
            game.Do("click ButtonHome\nwait 0.5\nclick ButtonOptions");
            Assert.StartsWith("ScreenOptions", game.Screen());
            // Back from options returns to the main menu, where Escape opens the quit screen.
            // Resume closes it again.
            game.Do("click ButtonBack\nkey Escape");
            Assert.StartsWith("ScreenQuitApplication", game.Screen());
            game.Do("click ButtonResume");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
        });
    }

    [Fact]
    public void TheFacebookLogInPromptShowsOnlyWithSocialNetworksAndFacebook()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Reaching the minimum session count makes the prompt appear on the return to the main
            // menu.
            PlayerData.m_currentSession = GameSettings.m_facebookLoginPromotionMinSessions;
            game.Do("click ButtonOptions\nclick ButtonBack");
            Assert.Contains("FacebookLoginTitleAmount", game.Screen());

            PlayerData.m_socialNetworksEnabled = false;
            // The iteration is reset to the frequency before each later attempt, so a missing
            // prompt comes from the flag under test and not from the frequency counter.
            GameSettings.m_facebookLoginPromotionCurrentIteration = GameSettings.m_facebookLoginPromotionFrequency;
            game.Do("click ButtonOptions\nclick ButtonBack");
            Assert.DoesNotContain("FacebookLoginTitleAmount", game.Screen());

            PlayerData.m_socialNetworksEnabled = true;
            // With no Facebook object the prompt must stay hidden, and nothing may throw while the
            // menu is rebuilt.
            GameManager.instance.m_facebook = null;
            GameSettings.m_facebookLoginPromotionCurrentIteration = GameSettings.m_facebookLoginPromotionFrequency;
            game.Do("click ButtonOptions\nclick ButtonBack");
            Assert.DoesNotContain("FacebookLoginTitleAmount", game.Screen());
            Assert.DoesNotContain("NullReferenceException", game.log);
        });
    }

    [Fact]
    public void TheGoogleLogInButtonWithoutAchievementsDoesNothing()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // A null achievements object must make the Google button a no-op instead of an
            // exception.
            GameManager.instance.m_achievements = null;
            game.Do("click ButtonGoogleLogin");
            Assert.DoesNotContain("NullReferenceException", game.log);
        });
    }

    [Fact]
    public void OptionsTogglesChangeTheProfileAndLastAcrossARestart()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // Each toggle starts on, since a single click leaves all three off; the labels then
            // offer to turn them back on, and the menu music stops.
            game.Do("click ButtonOptions\nclick ButtonMusic\nclick ButtonSound\nclick ButtonNotifications");
            Assert.False(PlayerData.music);
            Assert.False(PlayerData.sound);
            Assert.False(PlayerData.m_notificationsEnabled);
            string screen = game.Screen();
            Assert.Contains("label LabelMusic: \"Turn music on\"", screen);
            Assert.Contains("label LabelSound: \"Turn sound on\"", screen);
            Assert.DoesNotContain("Playing: music_menu", screen);
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // After the restart the saved music setting is still off, and one click turns it on
            // and restarts the menu music.
            Assert.False(PlayerData.music);
            Assert.DoesNotContain("Playing: music_menu", game.Screen());
            game.Do("click ButtonOptions\nclick ButtonMusic");
            Assert.Contains("Playing: music_menu", game.Screen());
        }, data);
    }

    [Fact]
    public void OptionsReturnAlongTheHistory()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Credits opened from options; Escape returns to options, and two music clicks leave
            // the music playing as before.
            game.Do("click ButtonOptions\nclick ButtonCredits");
            Assert.StartsWith("ScreenCredits", game.Screen());
            game.Do("key Escape\nclick ButtonMusic\nclick ButtonMusic");
            Assert.StartsWith("ScreenOptions", game.Screen());
            Assert.Contains("Playing: music_menu", game.Screen());
            game.Do("click ButtonAbout");
            Assert.StartsWith("ScreenAbout", game.Screen());
            game.Do("click ButtonBack");
            Assert.StartsWith("ScreenOptions", game.Screen());
            game.Do("key Escape");
            Assert.StartsWith("ScreenMainMenu", game.Screen());

            // Putting pause on screen without clearing the history makes pause the place options
            // returns to. Back from credits and Escape from about both land on options, and Back
            // from options reaches pause.
            GameManager.instance.m_menu.SetScreen("ScreenPause", Constants.gamePauseState, false);
            game.Do("click ButtonOptions\nclick ButtonCredits\nclick ButtonBack");
            Assert.StartsWith("ScreenOptions", game.Screen());
            game.Do("click ButtonAbout\nkey Escape");
            Assert.StartsWith("ScreenOptions", game.Screen());
            game.Do("click ButtonBack");
            Assert.StartsWith("ScreenPause", game.Screen());
        });
    }

    [Fact]
    public void QuitEndsTheSessionAndSaves()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // The file is deleted first, so its existence afterwards shows that the quit path
            // saved.
            File.Delete(SaveFile(game.dataPath));
            game.Do("key Escape\nclick ButtonQuit\nwait 0.5");
            Assert.True(Engine.quitRequested);
            // Quitting closes the session, raising the count from 0 to 1.
            Assert.Equal(1, PlayerData.m_currentSession);
            Assert.True(File.Exists(SaveFile(game.dataPath)));
        });
    }

    [Fact]
    public void PauseSavesAndAResumeAfterFiveMinutesIsANewSession()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Deleted so that the next check shows that pausing alone writes the profile.
            File.Delete(SaveFile(game.dataPath));
            game.Do("pause");
            Assert.True(File.Exists(SaveFile(game.dataPath)));
            game.Do("resume");
            // An immediate resume is not a new session, so the count stays at 0.
            Assert.Equal(0, PlayerData.m_currentSession);

            float minutes = GameManager.instance.m_sessionTime / 60f;
            game.Do("pause");
            // The pause time is moved five minutes back, so this resume starts a new session. The
            // average then equals the first session's length in minutes, to two decimals.
            GameManager.instance.m_pauseTime = DateTime.Now.AddMinutes(-5);
            game.Do("resume");
            Assert.Equal(1, PlayerData.m_currentSession);
            Assert.Equal(minutes, PlayerData.m_averageSessionDuration, 2);

            game.Do("wait 30");
            float second = GameManager.instance.m_sessionTime / 60f;
            game.Do("pause");
            GameManager.instance.m_pauseTime = DateTime.Now.AddMinutes(-5);
            game.Do("resume");
            // After about thirty more seconds of a second session, the average is the mean of the
            // two: for example, 2.0 and 2.5 minutes give 2.25.
            Assert.Equal((minutes + second) / 2, PlayerData.m_averageSessionDuration, 2);
        });
    }

    [Fact]
    public void MenusShowEnglishTextsOverTheDeviceLanguageAndPlayTheMenuMusic()
    {
        Isolated.Run(static () =>
        {
            // The device language is set in the environment before start-up, and finally clears it
            // so that later tests start unset.
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "French");
            try
            {
                using Game game = Game.ToMainMenu();
                Assert.Equal("French", PlayerData.m_language);
                string screen = game.Screen();
                Assert.Contains("label FacebookBonusAreaLabel: \"Log in and get 500 gold!\"", screen);
                Assert.Contains("Playing: music_menu (loop) on MusicManager", screen);
                game.Do("click ButtonOptions");
                // The options screen must show resolved text, not the raw key.
                Assert.DoesNotContain("MENU_OPTIONS", game.Screen());
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            }
        });
    }

    [Fact]
    public void MenuManagerHistoryFollowsTheClearFlag()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            MenuManager menu = GameManager.instance.m_menu;
            // A true clear flag empties the history, so Back has nowhere to go and options stays
            // on screen.
            menu.SetScreen("ScreenOptions", null, true);
            menu.Back();
            Assert.StartsWith("ScreenOptions", game.Screen());

            // An unknown name leaves the current screen in place and only writes a log line.
            menu.SetScreen("ScreenUnknown");
            Assert.StartsWith("ScreenOptions", game.Screen());
            Assert.Contains("no screen named ScreenUnknown", game.log);
        });
    }
}
