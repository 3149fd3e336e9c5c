using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>A map node as the player sees it: its art, then its glow, battle number or best score.</summary>
    static string Node(int battle)
    {
        // Map children are in battle order, so battle n is child n - 1.
        Transform node = GameObject.Find("MapManager/Map").transform.GetChild(battle - 1);
        // A node whose button is hidden reports only "invisible"; its other parts are not read.
        if (!node.FindChild("Button" + battle).gameObject.activeSelf)
            return "invisible";
        string text = node.FindChild("Sprite").GetComponent<UISprite>().spriteName;
        if (node.FindChild("Glow").gameObject.activeSelf)
            text += " glow";
        if (node.FindChild("BattleNumber").gameObject.activeSelf)
            text += " " + node.FindChild("BattleNumber").GetComponent<UILabel>().text;
        // For example, "battle_won 11 1,500": art, battle number, then best score.
        if (node.FindChild("BestScore").gameObject.activeSelf)
            text += " " + node.FindChild("BestScore").GetComponent<UILabel>().text;
        return text;
    }

    static Game ToMap(string dataPath = null)
    {
        Game game = Game.ToMainMenu(dataPath);
        game.Do("click ButtonPlay\nwait 2");
        return game;
    }

    [Fact]
    public void MapShowsTheNodesAndTopBarAndItsButtonsLeaveIt()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            string screen = game.Screen();
            Assert.StartsWith("ScreenMap", screen);
            Assert.Contains("label TopBarLevelLabel: \"Lv. 1\"", screen);
            Assert.Contains("label TopBarXPLabel: \"0/100\"", screen);
            // The fresh profile starts with 350 gold, 15 crystals and 5 lives.
            Assert.Contains("label TopBarGoldLabel: \"350\"", screen);
            Assert.Contains("label TopBarCrystalsLabel: \"15\"", screen);
            Assert.Contains("label TopBarLivesLabel: \"5\"", screen);
            Assert.Contains("button Button10", screen);
            // With battle 1 current, nodes up to 10 show. A later test expects node 20 to show
            // with battle 12 current.
            Assert.DoesNotContain("button Button11", screen);
            Assert.Equal(PlayerData.BATTLES_SIZE, GameObject.Find("MapManager/Map").transform.childCount);
            Assert.Equal("battle_current glow", Node(1));
            Assert.Equal("battle_locked", Node(2));

            // Each way back must leave the map destroyed; Play re-enters it before the next try.
            foreach (string leave in new[] { "click ButtonBack", "click ButtonHome", "key Escape" })
            {
                game.Do(leave + "\nwait 0.5");
                Assert.StartsWith("ScreenMainMenu", game.Screen());
                Assert.Null(GameObject.Find("MapManager/Map"));
                game.Do("click ButtonPlay\nwait 2");
            }
            foreach (string armory in new[] { "TopBarGoldButton", "TopBarCrystalsButton", "ButtonArmory" })
            {
                game.Do("click " + armory);
                Assert.StartsWith("ScreenArmory", game.Screen());
                // The map is restored directly through the menu instead of a button, so every
                // armory entry starts from the map.
                GameManager.instance.m_menu.SetScreen("ScreenMap", null, true);
                game.Do("wait 1");
            }
        });
    }

    [Fact]
    public void AnUnlockedNodeOpensTheBattlePopupAndFightEntersTheBattle()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            game.Do("click Button2");
            // A locked node opens no popup.
            Assert.DoesNotContain("ButtonFight", game.Screen());
            game.Do("click Button1");
            string screen = game.Screen();
            Assert.Contains("label BattleNumberLabel: \"Battle 1\"", screen);
            Assert.Contains("label UpgradeMessageLabel: \"Upgrade your ballista before the battle!\"", screen);
            Assert.Contains("button+sprite ButtonPreSaleElemental: upgrades_button_ice", screen);
            game.Do("click TopBarGoldButton\nclick ButtonBack");
            // Visiting the armory and coming back must return to the popup, not to the bare map.
            Assert.Contains("ButtonFight", game.Screen());
            Assert.DoesNotContain("Exception", game.log);
            game.Do("click ButtonPreSaleElemental");
            Assert.StartsWith("ScreenArmory", game.Screen());
            GameManager.instance.m_menu.Back();
            game.Do("wait 1\nclick Button1\nclick ButtonFight\nwait 0.3");
            // Fight stays on the map for a moment before the game screen appears.
            Assert.StartsWith("ScreenMap", game.Screen());
            game.Do("wait 1");
            Assert.StartsWith("ScreenGame", game.Screen());
            Assert.Contains("label BattleIndexFrontLabel: \"Battle 1\"", game.Screen());
        });
    }

    [Fact]
    public void ThePreSaleOfferIsTheDefaultOneWhenItsFileCannotBeRead()
    {
        Isolated.Run(static () =>
        {
            using Game game = Game.ToMainMenu();
            FileManager files = FileManager.m_instance;
            // FileManager is absent only while AddComponent runs the new component's Awake, then
            // restored so the rest of the game keeps its file access.
            FileManager.m_instance = null;
            BattlePreSaleManager presale = new GameObject("PreSale").AddComponent<BattlePreSaleManager>();
            FileManager.m_instance = files;
            // Without readable data, battle 1's offer falls back to the fire icon, unlike the ice
            // icon the map popup shows.
            Assert.Equal("upgrades_button_fire", presale.GetProperties(1).elementalIcon);
        });
    }

    [Theory]
    [InlineData("ButtonClose", "ScreenMap")]
    [InlineData("ButtonFight", "ScreenGame")]
    public void CloseOrFightDuringThePopupsFacebookLogInHoldsWhenTheFriendsArrive(string button, string screen)
    {
        Isolated.Run(static args =>
        {
            using Game game = ToMap();
            // Close or Fight is clicked before the friends' scores arrive. After two seconds they
            // have arrived, and they must not bring the popup back.
            game.Do("click Button1\nclick ButtonFacebookLogin\nclick " + args.Item1 + "\nwait 2");
            Assert.Contains("[SimpleDB] -> scores of 3 players", game.log);
            Assert.StartsWith(args.Item2, game.Screen());
            Assert.DoesNotContain("ButtonFight", game.Screen());
        }, (button, screen));
    }

    [Fact]
    public void WithoutLivesANodeShowsTheNoLivesPopupWhoseRechargePaysCrystals()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            PlayerData.m_currentLives = 0;
            game.Do("click Button1");
            string screen = game.Screen();
            Assert.Matches("label NoLivesTimer: \"[0-3][0-9]:[0-5][0-9]\"", screen);
            Assert.Matches("label TopBarLivesTimerLabel: \"[0-3][0-9]:[0-5][0-9]\"", screen);
            Assert.Contains("label PurchaseLivesPrice: \"5\"", screen);
            Assert.DoesNotContain("ButtonFight", screen);
            game.Do("click RechargeButton");
            Assert.Equal(5, PlayerData.m_currentLives);
            // The recharge costs 5 crystals: 15 - 5 = 10.
            Assert.Equal(10, PlayerData.m_currencyCrystals);
            Assert.DoesNotContain("NoLivesTimer", game.Screen());
            Assert.Contains("label TopBarCrystalsLabel: \"10\"", game.Screen());

            PlayerData.m_currentLives = 0;
            // 4 crystals is below the price of 5, so recharge sends the player to the armory and
            // gives no lives.
            PlayerData.m_currencyCrystals = 4;
            game.Do("click Button1\nclick RechargeButton");
            Assert.StartsWith("ScreenArmory", game.Screen());
            Assert.Equal(0, PlayerData.m_currentLives);

            GameManager.instance.m_storeManager.ManualStart(new List<string> { GameSettings.m_rechargeItemIdAndroid });
            // Recharge becomes a store purchase of the Android item. A purchase that is only
            // started leaves the lives at 0.
            GameSettings.m_rechargeInCrystals = false;
            GameManager.instance.m_menu.Back();
            game.Do("wait 1\nclick Button1");
            Assert.Contains("label PurchaseLivesCurrency", game.Screen());
            game.Do("click RechargeButton\nwait 0.5");
            Assert.Contains("[GoogleIAB] purchaseProduct lives_refill", game.log);
            Assert.Equal(0, PlayerData.m_currentLives);
        });
    }

    static BattleManager Battle { get { return (BattleManager)UnityEngine.Object.FindObjectOfType(typeof(BattleManager)); } }

    [Fact]
    public void PauseFreezesTheBattleAndQuitAbortsItForALife()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            GameObject.Find("Tutorials").SetActive(false); // the lessons of the first battles (TutorialTests) would stop this one
            game.Do("click Button1\nclick ButtonFight\nwait 10\nclick PauseButton");
            Assert.StartsWith("ScreenPause", game.Screen());
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Battle.m_player.m_input_active);
            Assert.False(GameManager.instance.m_music.IsPlaying());
            game.Do("click ButtonResume");
            Assert.StartsWith("ScreenGame", game.Screen());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Battle.m_player.m_input_active);
            Assert.Contains("Playing: music_game", game.Screen());

            game.Do("key Escape\nclick ButtonOptions\nclick ButtonBack");
            Assert.StartsWith("ScreenPause", game.Screen());
            // One ButtonQuit does not leave: Resume after it stays on the pause screen. Only two
            // Quit clicks in a row leave.
            game.Do("click ButtonResume\npause\nresume\nclick ButtonQuit\nclick ButtonResume");
            Assert.StartsWith("ScreenPause", game.Screen());

            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(EnemyEntity)));
            Battle.m_score = 50;
            game.Do("click ButtonQuit\nclick ButtonQuit");
            Assert.StartsWith("ScreenMainMenu", game.Screen());
            Assert.Equal(4, PlayerData.m_currentLives);
            // An aborted battle costs one life (5 to 4) and adds none of its 50 points to the
            // total.
            Assert.Equal(0, PlayerData.m_totalScore);
            Assert.Equal(BattleManager.BattleState.IDLE, Battle.State);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(EnemyEntity)));
            Assert.DoesNotContain("Exception", game.log);
        });
    }

    [Fact]
    public void NodeStatesFollowTheCurrentBattleBestScoresAndVisibleIndex()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            PlayerData.m_currentBattle = 12;
            // History is zero-based: entry 10 is battle 11.
            PlayerData.m_battlesHistory[10].bestScore = 1500;
            MapManager map = UnityEngine.Object.FindObjectOfType(typeof(MapManager)) as MapManager;
            map.Show();
            // A won battle with no best score shows "-".
            Assert.Equal("battle_won 10 -", Node(10));
            Assert.Equal("battle_won 11 1,500", Node(11));
            Assert.Equal("battle_current glow", Node(12));
            Assert.Equal("battle_locked", Node(20));
            Assert.Equal("invisible", Node(21));

            PlayerData.m_battlesHistory[11].bestScore = 700;
            map.Show();
            // A best score for the current battle shows it as won.
            Assert.Equal("battle_won 12 700", Node(12));
            game.Do("click Button13");
            Assert.DoesNotContain("ButtonFight", game.Screen());
        });
    }

    [Fact]
    public void ALifeComesEachRechargeDurationWhileBelowTheMaximum()
    {
        Isolated.Run(static () =>
        {
            using Game game = ToMap();
            // The recharge setting is in minutes; the timer counts seconds.
            int duration = GameSettings.m_rechargeDuration * 60;
            PlayerData.m_currentLives = 0;
            game.Do("click Button1");
            // One second short: half a second adds no life, another 0.6 gives one and restarts the
            // count.
            LivesManager.m_timer = duration - 1;
            game.Do("wait 0.5");
            Assert.Equal(0, PlayerData.m_currentLives);
            game.Do("wait 0.6");
            Assert.Equal(1, PlayerData.m_currentLives);
            Assert.DoesNotContain("NoLivesTimer", game.Screen());
            Assert.True(LivesManager.m_timer < 60);

            PlayerData.m_currentLives = GameSettings.m_maxLives;
            // At the maximum, a full timer adds nothing and the top bar shows no timer.
            LivesManager.m_timer = duration;
            game.Do("wait 1");
            Assert.Equal(GameSettings.m_maxLives, PlayerData.m_currentLives);
            Assert.DoesNotContain("TopBarLivesTimerLabel", game.Screen());

            PlayerData.m_currentLives = 1;
            // Two full durations plus 100 seconds: two lives (1 to 3) at once, with about 100
            // seconds carried over.
            LivesManager.m_timer = 2 * duration + 100;
            game.Do("wait 0.5");
            Assert.Equal(3, PlayerData.m_currentLives);
            Assert.InRange(LivesManager.m_timer, 100, 221);
        });
    }

    [Theory]
    [InlineData(31, 4)]
    [InlineData(10, 3)]
    public void TheRechargeClockIsKeptAcrossARestart(int minutesAgo, int lives)
    {
        string data = Game.NewDataPath();
        Isolated.Run(static data =>
        {
            using Game game = Game.ToMainMenu(data.Item1);
            PlayerData.m_currentLives = 3;
            // The date is stored as text in this format, and a restart reads it back.
            PlayerData.m_lastRechargeDate = DateTime.UtcNow.AddMinutes(-data.Item2).ToString("yyyy-MM-d HH:mm");
        }, (data, minutesAgo));
        Isolated.Run(static expected =>
        {
            using Game game = ToMap(expected.Item1);
            Assert.Equal(expected.Item2, PlayerData.m_currentLives);
            // 31 minutes ago with 3 lives gives one life and 29 minutes left. 10 minutes ago gives
            // none and 20 left. The alternatives allow for minutes rounding or passing during the
            // run.
            Assert.Matches(expected.Item2 == 4 ? "TopBarLivesTimerLabel: \"(29|28|27):" : "TopBarLivesTimerLabel: \"(20|19|18):", game.Screen());
        }, (data, lives));
    }
}
