/*
 * Exercises the social, advertising, analytics and achievement paths from the main menu, the map
 * and the battle results. Outcomes are read from PlayerData, from the rendered screen text and
 * from game.log, where service calls appear as bracketed lines. PlayBattle drives a battle to its
 * results screen through EventManager raise calls, and Count tallies log lines so a test can
 * assert how often a call happened. Tests with several Isolated.Run blocks on one data path rely
 * on the saved profile to carry a login or a counter from one start to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SocialTests
{
    /// <summary>The main menu of a development build (the developer tools on).</summary>
    static Game DevelopmentBuild(string dataPath = null)
    {
        // The flag is set only for the ToMainMenu call and is cleared in finally even if start-up
        // throws, so other games in the same run start without the developer tools.
        Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
        try
        {
            return Game.ToMainMenu(dataPath);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
        }
    }

    static int Count(string log, string text)
    {
        int count = 0;
        // Each search restarts one character past the previous hit, so overlapping matches count:
        // Count("aaa", "aa") is 2, and text that never appears gives 0.
        for (int i = log.IndexOf(text); i >= 0; i = log.IndexOf(text, i + 1))
            count++;
        return count;
    }

    [Fact]
    public void FacebookLogInPaysItsBonusOnceAndFetchesTheFriendsScores()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Logging in pays the 500-gold bonus and stores the Facebook ID asserted below.
            int gold = PlayerData.m_currencyGold;
            game.Do("click ButtonFacebookLogin\nwait 1");
            Assert.Equal("1000000100", PlayerData.m_facebookID);
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
            Assert.Contains("[Facebook] reauthorizeWithPublishPermissions publish_actions", game.log);
            Assert.Contains("FacebookUniqueLogin {Source=MainMenu}", game.log);
            // Three friends' scores are fetched, keyed by friend ID and then by battle.
            Dictionary<string, Dictionary<int, int>> friends = SimpleDBManager.instance.GetFriends();
            Assert.Equal(3, friends.Count);
            Assert.Equal(1500, friends["1000000101"][1]);
            Assert.DoesNotContain("ButtonFacebookLogin", game.Screen());

            // Logging out through options clears the fetched friends. Logging in again leaves gold
            // where the first bonus put it, so the bonus is paid once.
            game.Do("click ButtonOptions\nclick ButtonFacebookLogout\nclick ButtonBack");
            Assert.Contains("[Facebook] logout", game.log);
            Assert.Empty(SimpleDBManager.instance.GetFriends());
            game.Do("click ButtonFacebookLogin\nwait 1");
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
        });
    }

    [Fact]
    public void TheFacebookSessionIsKeptAcrossARestartUntilLogOut()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The first run only logs in; everything else checks what the saved session restores.
            game.Do("click ButtonFacebookLogin\nwait 1");
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.DoesNotContain("ButtonFacebookLogin", game.Screen());
            // Reaching the map board in the second run shows a friend without a new login, so the
            // restored session fetched the scores.
            game.Do("click ButtonPlay\nwait 2\nclick Button1\nwait 1");
            Assert.Contains("label FriendName: \"Alice\"", game.Screen());
            // This logout is verified by the third run, which shows the login button again.
            game.Do("key Escape\nclick ButtonHome\nwait 2\nclick ButtonOptions\nclick ButtonFacebookLogout");
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.Contains("ButtonFacebookLogin", game.Screen());
        }, data);
    }

    [Fact]
    public void AFacebookLogInOnTheMapShowsTheFriendsBoardAndItsInvite()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Logging in from the map's board fills it with a friend's score and tags the login
            // event with the Map source.
            game.Do("click ButtonPlay\nwait 2\nclick Button1\nwait 1\nclick ButtonFacebookLogin\nwait 2");
            string screen = game.Screen();
            Assert.Contains("label FriendName: \"Alice\"", screen);
            Assert.Contains("label FriendScore: \"900\"", screen);
            Assert.Contains("FacebookUniqueLogin {Source=Map}", game.log);
            // The invite opens the apprequests dialog and logs a Flurry invite event.
            game.Do("click InviteButton\nwait 0.5");
            Assert.Contains("[Facebook] showDialog apprequests", game.log);
            Assert.Contains("[Flurry] logEvent FacebookInviteFriends", game.log);
        });
    }

    [Fact]
    public void TheConsolesSimulatedFacebookLogInFillsTheMapBoardTheSameWay()
    {
        Isolated.Run(static () =>
        {
            using Game game = DevelopmentBuild();
            // The developer console's Tools and Sim FB buttons stand in for a login. The map board
            // then fills with the simulated friend, and the connect label is gone.
            game.Do("gui Tools\ngui Sim FB\nclick ButtonPlay\nwait 2\nclick Button1\nwait 1");
            string screen = game.Screen();
            Assert.Contains("label FriendName: \"Test Friend\"", screen);
            Assert.Contains("label FriendScore: \"400\"", screen);
            Assert.DoesNotContain("ConnectToFBLabel", screen);
        });
    }

    /// <summary>Battle n from its start to its results: won as the Console's end-of-day does, or lost
    /// with the wall broken and the revive declined.</summary>
    static void PlayBattle(Game game, int battle, bool win, int score = 0)
    {
        // The three-second wait lets the battle scene come up, so that FindObjectOfType finds its
        // BattleManager and the score is in place before the end is raised. The final sixteen
        // seconds reach the results screen.
        GameManager.instance.EnterGameScene(battle);
        game.Do("wait 3");
        UnityEngine.Object.FindObjectOfType<BattleManager>().m_battleScore = score;
        if (win)
            EventManager.RaiseOnDebugForceEndDay();
        else
            EventManager.RaiseOnPlayerTakeDamage(1000);
        game.Do(win ? "wait 16" : "wait 0.5\nclick ReviveButtonCancel\nwait 16");
    }

    [Fact]
    public void AWinThatBeatsAFriendEarnsATrophyWhoseShareAndBragOpenTheirDialogs()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // The Google sign-in comes first so that the achievement increment is sent. A score of
            // 1000 beats a friend, earns the silver trophy, and is both pushed to SimpleDB and
            // written to simpledb.txt under the data path.
            game.Do("click ButtonGoogleLogin\nwait 0.5\nclick ButtonFacebookLogin\nwait 1");
            PlayBattle(game, 1, true, 1000);
            string screen = game.Screen();
            Assert.Contains("label WonViewTitleLabel: \"You won the Silver Trophy!\"", screen);
            Assert.Contains("label FriendScore: \"1,000\"", screen);
            Assert.Contains("[SimpleDB] PutScores 1000000100 1 battles", game.log);
            Assert.Contains("1000000100 1 1000", File.ReadAllText(Path.Combine(game.dataPath, "simpledb.txt")));
            Assert.Contains("[PlayGameServices] incrementAchievement ACHIEVEMENT_ID_WIN_BATTLE_5 20", game.log);

            // Share opens the feed dialog with the trophy caption, and brag sends to one friend's
            // ID and logs the brag event.
            game.Do("click WonViewButtonFacebookShare\nwait 0.5\nclick BragButton2\nwait 0.5");
            Assert.Contains("caption=I won the Silver Trophy in battle 1!", game.log);
            Assert.Contains("[PlayHaven] ContentRequest user_fbshare", game.log);
            Assert.Contains("[Facebook] showDialog feed", game.log);
            Assert.Contains("to=1000000102", game.log);
            Assert.Contains("[Flurry] logEvent FacebookBrag {Trophy=Silver Trophy, Battle=1}", game.log);
        });
    }

    [Fact]
    public void EachWinIncrementsTheBattleAchievementsByTheProgressGainedOnly()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Two wins in a row send the WIN_BATTLE_5 increment twice and the WIN_BATTLE_15
            // increment once. After CreateDefault resets the profile, winning battle 1 again sends
            // the WIN_BATTLE_5 increment a third time.
            game.Do("click ButtonGoogleLogin\nwait 0.5");
            PlayBattle(game, 1, true);
            game.Do("click ButtonContinue\nclick ButtonBack");
            PlayBattle(game, 2, true);
            Assert.Equal(2, Count(game.log, "incrementAchievement ACHIEVEMENT_ID_WIN_BATTLE_5 20"));
            Assert.Contains("incrementAchievement ACHIEVEMENT_ID_WIN_BATTLE_15 6", game.log);
            PlayerData.CreateDefault();
            PlayBattle(game, 1, true);
            Assert.Equal(3, Count(game.log, "incrementAchievement ACHIEVEMENT_ID_WIN_BATTLE_5 20"));
        });
    }

    [Fact]
    public void PlayHavenAsksForTheLevelTenPlacementAndForNoRewardsOnALoss()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // With level 9 and total XP at the level-10 threshold, the win raises the level to 10
            // and requests the user_level10 placement.
            PlayerData.m_playerLevel = 9;
            PlayerData.m_playerTotalXp = ExperienceManager.GetXpForLevel(10);
            PlayBattle(game, 1, true);
            Assert.Equal(10, PlayerData.m_playerLevel);
            Assert.Contains("[PlayHaven] ContentRequest user_level10 ", game.log);
            game.Do("click ButtonContinue\nclick ButtonBack");
            // Three wins in the session followed by a loss: the log holds exactly one
            // crystal_reward request in all, and the loss leaves the crystals unchanged.
            AnalyticsData.m_battlesWonInSession = 3;
            int crystals = PlayerData.m_currencyCrystals;
            PlayBattle(game, 2, false);
            Assert.Equal(1, Count(game.log, "ContentRequest crystal_reward"));
            Assert.Equal(crystals, PlayerData.m_currencyCrystals);
        });
    }

    [Fact]
    public void AFacebookLogInOnTheResultsShowsTheirFriendsBoard()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // A loss without a login shows no friends board; logging in on the results screen
            // fills it and tags the login with the GameOver source.
            PlayBattle(game, 1, false);
            Assert.DoesNotContain("FriendName", game.Screen());
            game.Do("click ButtonFacebookLoginGameOver\nwait 1");
            Assert.Contains("label FriendName: \"Bruno\"", game.Screen());
            Assert.Contains("FacebookUniqueLogin {Source=GameOver}", game.log);
        });
    }

    [Fact]
    public void AFacebookLogInOnTheResultsOfABattleNoFriendPlayedOffersTheInvite()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // The planted file holds only a battle-1 score, so after a battle-3 loss no friend has
            // played it and the invite button appears.
            File.WriteAllText(Path.Combine(game.dataPath, "simpledb.txt"), "1000000101 1 1500\n");
            PlayBattle(game, 3, false);
            game.Do("click ButtonFacebookLoginGameOver\nwait 1");
            Assert.Contains("GameOverInviteButton", game.Screen());
        });
    }

    [Fact]
    public void TheScoreGoesToTheLeaderboardAtGameOverOnceSignedIn()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Without a Google sign-in no score is submitted. After signing in from the main menu,
            // the next loss submits PlayBattle's default score of 0.
            PlayBattle(game, 1, false);
            Assert.DoesNotContain("submitScore", game.log);
            game.Do("click ButtonContinue\nclick ButtonBack\nclick ButtonHome\nwait 1\nclick ButtonGoogleLogin\nwait 0.5");
            PlayBattle(game, 1, false);
            Assert.Contains("[PlayGameServices] submitScore RomansLeaderBoard 0", game.log);
        });
    }

    [Fact]
    public void ARateUsBattlesResultsAskForAReviewAndAYesOpensTheStorePage()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            bool? answer = null;
            // The handler records the answer, so a null answer means the event never fired.
            EventManager.OnReviewUs += agree => answer = agree;
            // Setting the current battle to 3 and winning battle 3 brings up the review alert. The
            // Rate now answer raises the event with true, opens the store page and logs the event.
            PlayerData.m_currentBattle = 3;
            PlayBattle(game, 3, true);
            Assert.StartsWith("Enjoying the game?", EtceteraAndroid.PendingAlert);
            game.Do("alert Rate now");
            Assert.True(answer);
            Assert.Contains("OpenURL market://details?id=com.example.game", game.log);
            Assert.Contains("[Flurry] logEvent RateusOkClicked", game.log);
        });
    }

    [Fact]
    public void TheArmoryAfterEverySecondLossShowsAVideoWhoseRewardIsCredited()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            // Session 2 and two losses in a row: the results screen itself shows no video, but
            // continuing from the second loss opens the armory, where the completed video credits
            // 5 crystals.
            PlayerData.m_currentSession = 2;
            PlayBattle(game, 1, false);
            game.Do("click ButtonContinue\nclick ButtonBack");
            int crystals = PlayerData.m_currencyCrystals;
            PlayBattle(game, 1, false);
            Assert.DoesNotContain("[UnityAds] show", game.log);
            game.Do("click ButtonContinue\nwait 0.5");
            Assert.StartsWith("ScreenArmory", game.Screen());
            Assert.Contains("[UnityAds] -> video completed crystal_5", game.log);
            Assert.Equal(crystals + 5, PlayerData.m_currencyCrystals);
        });
    }

    [Fact]
    public void TheArmorysOfferWallsOpenAndTheirBalancesAreCredited()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            int gold = PlayerData.m_currencyGold, crystals = PlayerData.m_currencyCrystals;
            // Trialpay's credit shows in the crystals label at once. After Supersonic the profile
            // holds 5 more crystals and 100 more gold, each logged with its bonus.
            game.Do("click ButtonArmory\nclick TabCrystals\nclick ButtonOfferWallTrialpay\nwait 0.5");
            Assert.Contains("label CrystalsLabel: \"" + (crystals + 5) + "\"", game.Screen());
            game.Do("click ButtonOfferWallSupersonic\nwait 0.5");
            Assert.Equal(crystals + 5, PlayerData.m_currencyCrystals);
            Assert.Equal(gold + 100, PlayerData.m_currencyGold);
            Assert.Contains("[Flurry] logEvent Free item Trialpay {BonusGold=0, BonusCrystals=5", game.log);
            Assert.Contains("[Flurry] logEvent Free item Supersonic {BonusGold=100", game.log);
        });
    }

    [Fact]
    public void TwitterLogInFromTheMenuPaysItsBonusOnceOptionsLogsOutAndAPostRaisesTheShare()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            int gold = PlayerData.m_currencyGold;
            int shares = 0;
            EventManager.OnTwitterShare += () => shares++;
            List<bool> auths = new List<bool>();
            EventManager.OnTwitterAuth += auths.Add;
            // Login is called directly. The auth event arrives only after the wait, so the empty
            // list right after the call shows that it does not report synchronously.
            GameManager.instance.m_twitter.Login();
            Assert.Empty(auths);
            game.Do("wait 0.5");
            Assert.Equal(new[] { true }, auths);
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
            Assert.Equal("local_player", PlayerData.m_twitterUsername);
            Assert.DoesNotContain("ButtonTwitterLogin", game.Screen());
            game.Do("click ButtonOptions");
            Assert.Contains("ButtonTwitterLogout", game.Screen());
            // Logging out through options brings the login button back, and logging in again pays
            // no second bonus.
            game.Do("click ButtonTwitterLogout\nclick ButtonBack");
            Assert.Contains("ButtonTwitterLogin", game.Screen());
            game.Do("click ButtonTwitterLogin\nwait 0.5");
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
            // A post raises OnTwitterShare exactly once and requests the share placement.
            GameManager.instance.m_twitter.PostMessage("A battle won", string.Empty);
            game.Do("wait 0.5");
            Assert.Equal(1, shares);
            Assert.Contains("[PlayHaven] ContentRequest user_twshare", game.log);
        });
    }

    [Fact]
    public void GooglePlayGamesSignsInShowsAchievementsUnlocksAndSignsOut()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = DevelopmentBuild(data);
            int gold = PlayerData.m_currencyGold;
            // Signing in pays 500 gold and swaps the login button for the achievements button.
            game.Do("click ButtonGoogleLogin\nwait 0.5");
            Assert.Equal(gold + 500, PlayerData.m_currencyGold);
            Assert.Contains("ButtonAchievements", game.Screen());
            Assert.DoesNotContain("ButtonGoogleLogin", game.Screen());
            // Visiting credits unlocks the credits achievement once. After a profile reset a
            // second visit unlocks it again, so the reset clears the local record of the unlock.
            game.Do("click ButtonAchievements\nclick ButtonOptions\nclick ButtonCredits\nwait 0.5\nclick ButtonBack");
            Assert.Contains("[PlayGameServices] showAchievements", game.log);
            Assert.Equal(1, Count(game.log, "unlockAchievement ACHIEVEMENT_ID_VISIT_CREDITS"));
            game.Do("click ButtonBack\nclick ButtonResetProfile\nclick ButtonOptions\nclick ButtonCredits\nwait 0.5\nclick ButtonBack");
            Assert.Equal(2, Count(game.log, "unlockAchievement ACHIEVEMENT_ID_VISIT_CREDITS"));
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // After the restart the player is still signed in, and the credits unlock appears in
            // the new log without another visit.
            Assert.Contains("ButtonAchievements", game.Screen());
            Assert.Contains("unlockAchievement ACHIEVEMENT_ID_VISIT_CREDITS", game.log);
            game.Do("click ButtonOptions\nclick ButtonGoogleLogout\nwait 0.5\nclick ButtonBack");
            Assert.Contains("ButtonGoogleLogin", game.Screen());
            Assert.DoesNotContain("ButtonAchievements", game.Screen());
        }, data);
    }

    [Fact]
    public void AnalyticsLogTheFirstSessionOnceAndTheBISets()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The first run logs the first-session events to Flurry and Apsalar, and a BI opening
            // event carrying the user ID.
            game.Do("click ButtonPlay\nwait 2");
            Assert.Contains("[Flurry] logEvent 1st Session - MainMenu", game.log);
            Assert.Contains("[Apsalar] SendEvent 1st Session - ButtonPlay", game.log);
            Assert.Contains("[BI] OPENING {UserID=" + PlayerData.m_userID, game.log);
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The second run logs the end of loading but no first-session text.
            game.Do("click ButtonPlay\nwait 2");
            Assert.Contains("[Flurry] logEvent EndLoading", game.log);
            Assert.DoesNotContain("1st Session", game.log);
        }, data);
    }

    [Fact]
    public void PlayHavenRewardsAreCreditedAndAnAdShowsAtTheFirstMainMenuOfTheThirdSession()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The fresh profile's totals at the main menu, written as the sums shown.
            Assert.Equal(10 + 5, PlayerData.m_currencyCrystals);
            Assert.Equal(300 + 50, PlayerData.m_currencyGold);
            game.Do("click ButtonMoreGames");
            Assert.Contains("[PlayHaven] ContentRequest more_games", game.log);
            Assert.DoesNotContain("ShowAd", game.log);
            // Set before the first run closes so that, as the test name puts it, the next start is
            // the third session, where the first main menu shows an interstitial.
            PlayerData.m_currentSession = 2;
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            Assert.Contains("[AdBuddiz] ShowAd: local interstitial shown", game.log);
        }, data);
    }

    [Fact]
    public void PausingSchedulesTheNotificationsAndTheOptionsToggleCancelsThem()
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // Two pause and resume cycles log 22 schedules and 11 cancels, while only 11 IDs stay
            // stored. One of the reminders is scheduled 7199 seconds out.
            game.Do("pause\nresume\npause\nresume");
            Assert.Equal(11, Count(game.log, "[Etcetera] cancelNotification"));
            Assert.Equal(22, Count(game.log, "[Etcetera] scheduleNotification"));
            Assert.Contains("scheduleNotification 12 in 7199 s: Lightning is ready!", game.log);
            Assert.Equal(11, PlayerData.m_localNotificationsIds.Count);
            // Turning notifications off cancels the stored IDs, up to 22, and empties the list.
            // Turning them on again stores 11 once more.
            game.Do("click ButtonOptions\nclick ButtonNotifications");
            Assert.Contains("[Etcetera] cancelNotification 22", game.log);
            Assert.Empty(PlayerData.m_localNotificationsIds);
            game.Do("click ButtonNotifications");
            Assert.Equal(11, PlayerData.m_localNotificationsIds.Count);
        }, data);
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data);
            // The restart loads the same 11 stored IDs from the profile.
            Assert.Equal(11, PlayerData.m_localNotificationsIds.Count);
        }, data);
    }

    static int Ads(string log)
    {
        // Both ad networks' show lines count toward one total.
        return Count(log, "[AdBuddiz] ShowAd:") + Count(log, "[UnityAds] show defaultVideoAndPictureZone");
    }

    [Fact]
    public void AdPlacementsFollowSessionsPayingPlayersAndFrequency()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            MenuManager menu = GameManager.instance.m_menu;
            // The quit screen at the starting session shows no ad.
            menu.SetScreen("ScreenQuitApplication");
            Assert.Equal(0, Ads(game.log));

            // At session 3, six main-menu entries show only two ads, so not every entry shows one.
            PlayerData.m_currentSession = 3;
            for (int i = 0; i < 6; i++)
                menu.SetScreen("ScreenMainMenu");
            Assert.Equal(2, Ads(game.log));

            // With one real-money purchase recorded, further menus and the quit screen add no ad.
            PlayerData.m_realMoneyPurchasesCount = 1;
            for (int i = 0; i < 3; i++)
                menu.SetScreen("ScreenMainMenu");
            menu.SetScreen("ScreenQuitApplication");
            Assert.Equal(2, Ads(game.log));

            // Back to no purchases, the quit screen shows one ad.
            PlayerData.m_realMoneyPurchasesCount = 0;
            menu.SetScreen("ScreenQuitApplication");
            Assert.Equal(3, Ads(game.log));
        });
    }

    [Fact]
    public void LogRouterForwardsEachErrorOnceUntilTenOthersFollow()
    {
        Isolated.Run(static () =>
        {
            // Only errors and exceptions are forwarded; the log and warning lines never reach the
            // handlers.
            new LogRouter();
            List<string> seen = new List<string>();
            LogRouter.OnErrorLogEvent += (type, condition, stack) => seen.Add(condition);
            LogRouter.OnExceptionLogEvent += (type, condition, stack) => seen.Add(type);
            Debug.Log("a log");
            Debug.LogWarning("a warning");
            Debug.LogException(new System.InvalidOperationException("broken"));
            // Trace: the exception adds "Exception", error 0 adds "same", the repeat at 1 is
            // dropped, 2 to 11 add ten others, and 12 adds "same" again after those ten. That
            // makes 1 + 1 + 10 + 1 = 13.
            for (int i = 0; i < 13; i++)
                Debug.LogError(i < 2 || i == 12 ? "same" : "other " + i);
            Assert.Equal(new[] { "Exception", "Error: same", "Error: other 2" }, seen.GetRange(0, 3));
            Assert.Equal(13, seen.Count);
            Assert.Equal("Error: same", seen[12]);
        });
    }

    [Fact]
    public void AchievementTrackerCountsKeepsBestStreaksAndMirrorsTheProfile()
    {
        Isolated.Run(static () =>
        {
            List<string> updates = new List<string>();
            List<string> completed = new List<string>();
            // Substring(15) strips the 15-character ACHIEVEMENT_ID_ prefix, leaving names such as
            // WIN_BATTLE_5.
            EventManager.OnAchievementUpdate += item => updates.Add(item.m_id.Substring(15) + " " + item.m_progress);
            EventManager.OnAchievementComplete += item => completed.Add(item.m_id.Substring(15));
            AchievementTracker tracker = PlayerData.m_achievements;

            // Six wins and a loss give exactly five WIN_BATTLE_5 updates and one completion, so
            // neither the sixth win nor the loss adds an update.
            for (int i = 0; i < 6; i++)
                EventManager.RaiseOnBattleOverStatsUpdated(null, 1, true, false);
            EventManager.RaiseOnBattleOverStatsUpdated(null, 1, false, false);
            Assert.Equal(5, updates.FindAll(u => u.StartsWith("WIN_BATTLE_5 ")).Count);
            Assert.Equal(new[] { "WIN_BATTLE_5" }, completed);

            updates.Clear();
            // A streak of 10, then 5, then 19 enemy deaths leave exactly these four updates in
            // this order.
            EventManager.RaiseOnLevelManagerKillstreak(10, 0);
            EventManager.RaiseOnLevelManagerKillstreak(5, 0);
            for (int i = 0; i < 19; i++)
                EventManager.RaiseOnEnemyDie(null);
            Assert.Equal(new[] { "KILL_STREAK_20 10", "KILL_STREAK_40 10", "KILL_STREAK_80 10", "KILLS_TOTAL_1000 10" }, updates);

            // Completing a wall purchase at wall level 4 completes WALL_UPGRADE_1 and updates
            // WALL_UPGRADE_2 to 4.
            PlayerData.m_wallHealthLevel = 4;
            EventManager.RaiseOnStoreItemTransactionComplete("WALL", "150", "GOLD", "0", false, "4");
            Assert.Contains("WALL_UPGRADE_1", completed);
            Assert.Contains("WALL_UPGRADE_2 4", updates);

            // The tracker is saved, reset and loaded as version 8 from memory. Authentication then
            // reports the progress of exactly these two items.
            MemoryStream stream = new MemoryStream();
            tracker.Save(new BinaryWriter(stream));
            tracker.Reset();
            stream.Position = 0;
            tracker.Load(new BinaryReader(stream), 8);
            updates.Clear();
            EventManager.RaiseOnAchievementsAuthenticated();
            Assert.Equal(new[] { "WIN_BATTLE_5 5", "WALL_UPGRADE_1 4" }, updates);
        });
    }
}
